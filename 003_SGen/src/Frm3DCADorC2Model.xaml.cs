/*
 * Modal picker for the source of a stress model: 3D CAD, a split report, or a stored C2 input echo
 * chosen from the SPDF list. The result goes back through static fields set by cmdOK_Click or
 * cmdCancel_Click before closing, with IsFrom3DCAD null on cancel. Window_ContentRendered shows or
 * hides options by selection mode.
 */
using RalleTro;
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace S_Gen
{
    public partial class Frm3DCADorC2Model : Window
    {
        public static bool? IsFrom3DCAD = true; // or Input Echo
        public static bool IsFromEachsPDFSReport = false;
        public static SPDF sPDFforInputEcho { get; set; }
        private List<SPDF> sPDFs;
        private ModelSelectionModes ModelSelectionMode;

        public Frm3DCADorC2Model(List<SPDF> _sPDFs, ModelSelectionModes modelSelectionMode = ModelSelectionModes.NewModel)
        {
            InitializeComponent();
            sPDFs = _sPDFs;
            ModelSelectionMode = modelSelectionMode;

            // Distinct pairs of STRESSFILE and echo date, newest first. The text built here must
            // match the string rebuilt in cmdOK_Click exactly, because the chosen SPDF is found
            // again by comparing the two.
            var q = sPDFs.OrderByDescending(r => r.Date_C2Input_Echo).Select(r => new { r.STRESSFILE, r.Date_C2Input_Echo }).Distinct().ToList();
            foreach (var item in q)
            {
                cmbInputEchos.Items.Add("[" + item.STRESSFILE + ".OUT] Dated " + item.Date_C2Input_Echo.ToString("yyyy-MM-dd hh:mm:ss tt"));
            }
            // Preselects the newest echo.
            cmbInputEchos.SelectedIndex = 0;
        }
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Reset first so a split-report choice from an earlier opening does not linger in this
            // static field.
            IsFromEachsPDFSReport = false;
            if (opt3DCAD.IsChecked == true)
            {
                IsFrom3DCAD = true;
                sPDFforInputEcho = null;
            }
            else if (optSplittedSReport.IsChecked == true)
            {
                // The split-report option still counts as a 3D CAD source; IsFromEachsPDFSReport
                // tells it apart.
                IsFrom3DCAD = true;
                IsFromEachsPDFSReport = true;
                sPDFforInputEcho = null;
            }
            else
            {
                IsFrom3DCAD = false;
                // First() takes the first match when several SPDFs share the same file name and
                // date.
                sPDFforInputEcho = sPDFs.Where(r => "[" + r.STRESSFILE + ".OUT] Dated " + r.Date_C2Input_Echo.ToString("yyyy-MM-dd hh:mm:ss tt") == cmbInputEchos.SelectedItem.ToString()).First();
            }

            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Null marks cancellation, distinct from the true or false that OK leaves.
            IsFrom3DCAD = null;
            sPDFforInputEcho = null;
            Close();
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            if (ModelSelectionMode == RalleTro.Tools.ModelSelectionModes.NewModel)
            {
                opt3DCAD.Visibility = Visibility.Visible;
                opt3DCAD.IsChecked = true;
                optSplittedSReport.Visibility = Visibility.Hidden;
                optSplittedSReport.IsChecked = false;
                optInputEcho.IsChecked = false;
                lblSelectionGuide.Text = "Select Source for New Stress Model";
                optInputEcho.Content = "From Previous Stress Model(C2 Input Echo)";
                cmdCancel.Visibility = Visibility.Visible;
            }
            else
            {
                // Reference mode: the 3D CAD option is hidden, the input echo is preselected and
                // Cancel is hidden.
                opt3DCAD.Visibility = Visibility.Hidden;
                opt3DCAD.IsChecked = false;
                optSplittedSReport.Visibility = Visibility.Visible;
                optSplittedSReport.IsChecked = false;
                optInputEcho.IsChecked = true;
                lblSelectionGuide.Text = "Select Source for Reference Model";
                optInputEcho.Content = "From Previous Stress Model(C2 Input Echo) - Recommended";
                cmdCancel.Visibility = Visibility.Hidden;
            }
        }

    }
}
