using System;

namespace WMonNet
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // FormWMon and TDP log through log4net: the basic configuration writes to the console.
            log4net.Config.BasicConfigurator.Configure();
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new FormWMon());
        }
    }
}
