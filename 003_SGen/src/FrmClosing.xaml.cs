/*
 * Closes the user database connection if there is one, then saves the custom configuration on a
 * background worker. When the save finishes, it shuts down the application and ends the process.
 * Progress reports from the worker drive the progress bar.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmClosing.xaml
    /// </summary>
    public partial class FrmClosing : Window
    {
        private BackgroundWorker bworker = new BackgroundWorker();

        SGen sGen;

        public FrmClosing(SGen _sGen)
        {
            InitializeComponent();

            // Without this flag, calls to ReportProgress throw instead of reaching
            // bworker_ProgressChanged.
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;

            this.sGen = _sGen;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sGen.ConnDB_User != null)
                {
                    sGen.ConnDB_User.Close();
                }
            }
            catch { }
            finally
            {
                // Placed in finally, with the connection error swallowed above, so the save and
                // shutdown still run if closing fails.
                bworker.RunWorkerAsync();
            }
        }

        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            sGen.config_SGen.ConfigsSave(sender, sGen.config_SGen.CUSTOMCONFIG);
        }

        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.pbProgress.Value = e.ProgressPercentage;

            if (e.UserState != null)
            {
            }
        }

        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Shutdown();
            // Ends the process at once rather than waiting for the requested shutdown to complete.
            Process.GetCurrentProcess().Kill();
        }
    }
}
