using System;

namespace Updater
{
    public class ProgressEventArgs : EventArgs
    {
        public string FileName { get; private set; }
        public float Percent { get; private set; }

        public ProgressEventArgs(string fileName, float percent)
        {
            FileName = fileName;
            Percent = percent;
        }
    }
}
