/*
 * Contracts a plugin assembly implements. PluginsLoader creates every IPluginContent type as a
 * dockable page ordered by Order, but keeps only the first implementation of each other interface,
 * for events, file formatting and model/version variables.
 */
using PcProtLibrary;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WeifenLuo.WinFormsUI.Docking;

namespace WMonNet.Controller
{

    public interface IPluginContent
    {
        DockContent Page { get; }
        DockState Position { get; }
        DockAlignment? Align { get; }
        int Order { get; }

        void Init(TBoard dscBoard, Board board);
        int MinimumUserLevel { get; } // default 0, visible level base
        int CurrentUserLevel { set; }
    }

    public interface IPluginEvent
    {
        void BeforeUpdateParameter(TBoard dscBoard, Board board, IList<GesVar> parameters);
        void BeforeWriteParameter(TBoard dscBoard, Board board, GesVar parameter);
    }

    public interface IPluginFileFormatter
    {
        StringBuilder FormatFile(Stream stream);
    }

    public interface IPluginVariables
    {
        GesVar Model { get; }
        GesVar Version { get; }
    }
}
