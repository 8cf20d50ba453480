using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using RalleTro;
using Microsoft.Win32;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public FrmSGen wnd;

        //Raised when an unhandled exception is thrown in the application.
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // This is just here so you can see exceptions thrown by the app during debugging,
            // it is better not to have this code in your production app as it's much better to
            // show a friendly error message than it is to crash like this.
            if (System.Diagnostics.Debugger.IsAttached) return;

            // Ignore clipboard open failure.
            if (e.Exception is System.Runtime.InteropServices.COMException comException)
            {
                // Only this HRESULT is swallowed. Any other COM error falls through to the checks
                // below.
                if (comException.ErrorCode == -2147221040)
                {
                    e.Handled = true;
                    return;
                }
            }

            // This is a case-sensitive substring test on the message text, so any exception
            // mentioning "memory" shuts the application down, not only OutOfMemoryException.
            if (e.Exception.Message.Contains("memory"))
            {
                MessageBox.Show(
                    "Sorry, an unhandled exception just occurred: " + 
                    "\r\nStudy is in progress to address this error." +
                    "\r\nPlease re-launch the software.", 
                    "Exception",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                // e.Handled stays false on this path.
                Application.Current.Shutdown();
            }
            else
            {
                MessageBox.Show(
                    "An unhandled exception just occurred: " + e.Exception.Message,
                    "Exception",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                // Marking the exception handled keeps the application running after the dialog is
                // closed.
                e.Handled = true;
            }
        }

        //When application launched, FrmSGen object is created and the argument will be supplied as its parameter.
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string p = "";            
            // Only a single argument is passed on. With none or several, the window gets an empty
            // path.
            if (e.Args.Length == 1)
                p = e.Args[0];

            FrmSGen wnd = new FrmSGen(p);
            wnd.Show();           
        }


        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // The timers are stopped on suspend, and nothing restarts them on resume.
            if (e.Mode == PowerModes.Suspend)
            {
                wnd.frmSGenPlot.timer.Stop();
                wnd.frmSGenPlot.timerforNodePointer.Stop();
            }       
            else if (e.Mode == PowerModes.Resume)
            {
            }
        }
    }
}
