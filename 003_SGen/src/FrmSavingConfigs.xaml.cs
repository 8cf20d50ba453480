/*
 * Closes the user database connection and then saves the custom configuration on a background
 * thread while a progress bar is shown. The window closes when the save finishes.
 */
using System;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace S_Gen
{
    public partial class FrmSavingConfigs : Window
    {
        SGen sGen;
        private System.ComponentModel.BackgroundWorker bworker = new System.ComponentModel.BackgroundWorker();
        public FrmSavingConfigs(SGen _sGen)
        {
            InitializeComponent();

            bworker.WorkerReportsProgress = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;

            sGen = _sGen;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any error while closing the connection is ignored.
                if (sGen.ConnDB_User != null) { sGen.ConnDB_User.Close(); };
            }
            catch
            {
            }
            finally
            {
                // Sits in finally, so the save starts whether or not the connection closed
                // cleanly.
                bworker.RunWorkerAsync();
            }
        }

        private void bworker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
          
            // Passes the BackgroundWorker itself as sender along with the CUSTOMCONFIG settings.
            sGen.config_SGen.ConfigsSave(sender,sGen.config_SGen.CUSTOMCONFIG);    
        }

        private void bworker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this event on the UI thread, so the progress bar can be set
            // directly.
            pbProgress.Value = e.ProgressPercentage;
            if (e.UserState == null) { return; }

        }

        private void bworker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {          
            // The worker catches errors thrown by the save and passes them here; only the message
            // is shown, and the window closes either way.
            if (e.Error != null) { MessageBox.Show(e.Error.Message); }
            Close();

        }

    }
}
