/*
 * Holds one loaded plugin assembly and the instances PluginsLoader created from it for each plugin
 * interface.
 */
using System.Collections.Generic;
using System.Reflection;

namespace WMonNet.Controller
{

    class Plugin
    {
        internal Assembly Assembly;
        internal ICollection<IPluginContent> Contents;
        internal IPluginEvent Events;
        internal IPluginVariables Variables;
        internal IPluginFileFormatter FileFormatter;
    }
}
