/*
 * Shows one SPDF document in imgPDF as a separate window linked to a FrmMergedPlotView. The
 * document is drawn in Window_Loaded, and Reloadpdf redraws it only when the path or the view mode
 * changes. On closing, the window unchecks the owner's full-screen box, shows its grdViewISO,
 * hands back the current sPDF and runs the owner's full-screen handler. Mouse clicks on the image
 * toggle the owner's mnuSmartISO and call its handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleTro;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmViewISO.xaml
    /// </summary>
    public partial class FrmViewISO : Window
    {
        FrmMergedPlotView frmMergedPlotView;

        
        /// <summary>
        /// This holds the path last drawn, and is null until the first load, so the first Reloadpdf
        /// call always draws.
        /// </summary>
        private string path_sPDF;
        private SPDF sPDF;
        private bool isViewC2ISO;
        public FrmViewISO(FrmMergedPlotView _frmMergedPlotView, SPDF _sPDF,bool _isViewC2ISO)
        {
            this.InitializeComponent();
            frmMergedPlotView = _frmMergedPlotView;
            sPDF = _sPDF;
            isViewC2ISO = _isViewC2ISO;
        }

        private void chkeFullScreen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (sPDF != null)
            {
                SPDF.Loadpdf(this.imgPDF, sPDF.Path_sPDF,isViewC2ISO, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                path_sPDF = sPDF.Path_sPDF;
            }
        }
        public void Reloadpdf(SPDF _sPDF, bool _isViewerc2ISO)
        {
            sPDF = _sPDF;
            // When the path and the view mode both match what is already drawn, the image is kept
            // and no load is done.
            if (sPDF != null && (path_sPDF != sPDF.Path_sPDF || isViewC2ISO != _isViewerc2ISO))
            {
                SPDF.Loadpdf(this.imgPDF, sPDF.Path_sPDF, _isViewerc2ISO, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                path_sPDF = sPDF.Path_sPDF;
                isViewC2ISO = _isViewerc2ISO;
            }
            else if (sPDF == null)
            {
                // Clearing the path means any later sPDF whose path is not empty counts as changed
                // and is drawn.
                path_sPDF = "";
                this.imgPDF.Source = null;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The owner's controls and sPDF are set before its handler is called, so that handler
            // sees full-screen unchecked and the latest document.
            frmMergedPlotView.chkFullScreen.IsChecked = false;
            frmMergedPlotView.grdViewISO.Visibility=Visibility.Visible;
            frmMergedPlotView.sPDF = sPDF;
            frmMergedPlotView.chkFullScreen_Click(null, null);
        }

        private void imgPDF_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                frmMergedPlotView.mnuSmartISO.IsChecked = !frmMergedPlotView.mnuSmartISO.IsChecked;
                frmMergedPlotView.mnuSmartISO_Click(null, null);
            }
        }

        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            frmMergedPlotView.mnuSmartISO.IsChecked = !frmMergedPlotView.mnuSmartISO.IsChecked;
            frmMergedPlotView.mnuSmartISO_Click(null, null);
        }
    }
}
