using System;
using System.Windows;

namespace S_Report
{
    /// <summary>
    /// Starts S-Report: the one optional command-line argument is the licence file path.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string path_license = e.Args.Length == 1 ? e.Args[0] : "";
            FrmSReport wnd = new FrmSReport(path_license);
            try
            {
                wnd.Show();
            }
            catch (InvalidOperationException)
            {
                // The window closed itself while starting (the user left to download a newer version).
                Shutdown();
            }
        }
    }
}
