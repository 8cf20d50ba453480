/*
 * Saves the configuration on a BackgroundWorker, which is started when the window loads. The
 * worker thread calls ConfigsSave with the worker as sender and the CUSTOMCONFIG value. Progress
 * reports move the bar, and on completion any error is shown in a message box before the window
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Tools;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Bibliography;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Dsafa.WpfColorPicker;
using System.Windows.Threading;
using System.IO.Packaging;
using System.Security.AccessControl;
using System.ComponentModel;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSavingConfigs.xaml
    /// </summary>
    public partial class FrmSavingConfigs : Window
    {
        Config_SReport config_SReport;
		BackgroundWorker bworker = new BackgroundWorker();

		public FrmSavingConfigs(Config_SReport _config_SReport)
        {
            InitializeComponent();

            // BackgroundWorker.ReportProgress throws unless this is true; the worker itself is
            // what DoWork passes to ConfigsSave as sender.
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += new DoWorkEventHandler(bworker_DoWork);
            bworker.ProgressChanged += new ProgressChangedEventHandler(bworker_ProgressChanged);
            bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bworker_RunWorkerCompleted);

            config_SReport = _config_SReport;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The save starts on Loaded; the ContentRendered handler does nothing.
            bworker.RunWorkerAsync();
        }

		private void bworker_DoWork(object sender, DoWorkEventArgs e)
		{
            // Runs on a thread-pool thread, so any UI update has to go through progress reports.
            config_SReport.ConfigsSave(sender, config_SReport.CUSTOMCONFIG);
		}
		private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// ProgressChanged is raised on the thread that started the worker, here the UI thread,
			// so the bar can be set directly.
			pbProgress.Value = Convert.ToDouble(e.ProgressPercentage);
		}
		private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An exception thrown by ConfigsSave arrives here as e.Error; the window closes after
			// the message whether or not the save failed.
			if (e.Error != null)
				MessageBox.Show(this, e.Error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			this.Close();
		}
    }
}
