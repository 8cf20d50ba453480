/*
 * A progress window that starts ModelComparison.ReturnLayoutChangedsPDFDesignvsDesign on a
 * BackgroundWorker as soon as it loads. The result is stored in sPDFs_Changed for the caller to
 * read once the window has closed. The constructor only stores the inputs and wires the worker
 * events. Progress reports move the bar, and completion closes the window. The stop button asks
 * for confirmation, then signals both the worker and the shared CancellationTokenSource.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using RalleTro.Tools;
using RalleTro;
using System.ComponentModel;
using System.Windows.Threading;

namespace SPDFViewer {
    /// <summary>
    /// Interaction logic for FrmCompareDesignvsDesign.xaml
    /// </summary>
    public partial class FrmCompareDesignvsDesign : Window {
        private BackgroundWorker bworker = new BackgroundWorker();
        CancellationTokenSource cts = new CancellationTokenSource();

        private static DateTime startTime;
        private DispatcherTimer timerforDBStatusCheck;

        List<SPDF> sPDFs;
        public List<SPDF> sPDFs_Changed;
        List<REST_MAPP_TBL> rEST_MAPP_TBLs;
        List<USER_REST_TBL> uSER_REST_TBLs;
        bool isIncludingMissingsPDF = false;

        public FrmCompareDesignvsDesign(List<SPDF> _sPDFs, List<RalleTro.Tools.REST_MAPP_TBL> _rEST_MAPP_TBLs, List<RalleTro.Tools.USER_REST_TBL> _uSER_REST_TBLs, bool _isIncludingMissingsPDF) {

            InitializeComponent();

            bworker.WorkerReportsProgress = true;
            bworker.WorkerSupportsCancellation = true;
            bworker.DoWork += new DoWorkEventHandler(bworker_DoWork);
            bworker.ProgressChanged += new ProgressChangedEventHandler(bworker_ProgressChanged);
            bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bworker_RunWorkerCompleted);

            sPDFs = _sPDFs;
            rEST_MAPP_TBLs = _rEST_MAPP_TBLs;
            uSER_REST_TBLs = _uSER_REST_TBLs;
            isIncludingMissingsPDF = _isIncludingMissingsPDF;
        }

        /// <summary>
        /// This runs on the worker thread. It passes the worker itself as sender, along with cts,
        /// the two channels the stop button signals.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e) {
            sPDFs_Changed = ModelComparison.ReturnLayoutChangedsPDFDesignvsDesign(sPDFs, rEST_MAPP_TBLs, uSER_REST_TBLs, isIncludingMissingsPDF, sender, cts);
        }
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Reports above 100 are ignored.
            if (e.ProgressPercentage <= 100) {
                this.Title = $"Reading sPDFs... ";
                pbProgress.Value = e.ProgressPercentage;
            }
        }
        /// <summary>
        /// The window closes on every completion, including after cancellation or an exception.
        /// e.Error is not read, and sPDFs_Changed keeps its previous value if the comparison did
        /// not return.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            Close();
        }

        private void timerforDBStatusCheck_Tick(object sender, EventArgs e) {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            pbProgress.IsIndeterminate = false;
            startTime = DateTime.Now;

            // The work starts only after the window has loaded, so the progress bar exists when
            // the first report arrives.
            bworker.RunWorkerAsync();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            MessageBoxResult r = MessageBox.Show("Do you wnat to stop reading sPDFs?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (r == MessageBoxResult.OK) {
                // Both signals are sent because the comparison receives the worker and cts
                // separately.
                bworker.CancelAsync();
                cts.Cancel();
            }
        }
    }
}
