using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PcProtLibrary;

namespace WMonNet
{
    /// <summary>
    /// Records the polled values in a CSV file of the configuration folder, one file per run:
    /// SaveHeader starts the file with the variable names, Save appends a time-stamped row of
    /// values, Close ends the file.
    /// </summary>
    class Recorder
    {
        private StreamWriter writer;

        internal void SaveHeader(IList<GesVar> vars)
        {
            Close();
            writer = new StreamWriter(PathUtils.Configuration(String.Format("record_{0:yyyyMMdd_HHmmss}.csv", DateTime.Now)));
            writer.AutoFlush = true;
            writer.WriteLine("time;" + String.Join(";", vars.Select(v => v.Descriptor)));
        }

        internal void Save(IList<GesVar> vars)
        {
            if (writer != null)
                writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + ";" + String.Join(";", vars.Select(v => v.isNumber() ? v.getValue() : v.getString())));
        }

        internal void Close()
        {
            if (writer != null)
                writer.Close();
            writer = null;
        }
    }
}
