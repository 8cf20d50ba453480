/*
 * Aligns a stress model with a general model by matching one stress node to one elbow. The
 * constructor fills the node combo from sReport's bent elements, numbers the general model's bends
 * as Elbow-1, Elbow-2 and so on in dicElbows, and draws solid elbows in the shared plot view.
 * Picking an elbow highlights its solid and, with a chosen node, builds an origin string from the
 * general model's coordinates. On a confirmed OK, every sReport coordinate is translated so the
 * chosen node lands on the elbow's reference node. OK and Cancel both remove the added solids
 * before closing.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmCoordShiftPersPDF.xaml
    /// </summary>
    public partial class FrmCoordShiftPersPDF : Window
    {
        SPDF sPDF;
        SReport sReport;
        FrmSReportPlotView frmSReportPlotView;
        /// <summary>
        /// Maps each list label to the BEND_REF_NODE of that bend; the elbow list and the handlers
        /// use the same position in this dictionary.
        /// </summary>
        Dictionary<string, int> dicElbows = new Dictionary<string, int>();
        /// <summary>
        /// Set to true only after a confirmed shift; Cancel leaves it false.
        /// </summary>
        public bool IsDataChanged { get; set; } = false;
        /// <summary>
        /// Holds the 3D elbow elements created for this window, so the same objects can be
        /// highlighted and later removed from the viewport.
        /// </summary>
        List<EL_PRITERO> eL_3DMs_Elbow = new List<EL_PRITERO>();
        public FrmCoordShiftPersPDF(FrmSReportPlotView _frmSReportPlotView, SReport _sReport, SPDF _sPDF)
        {     
            InitializeComponent();
            
            //Assignments
            sPDF = _sPDF;
            sReport = _sReport;
            frmSReportPlotView = _frmSReportPlotView;

            // Offers the EL_TO node of every sReport element that has a bend (EL_BENDAUX > 0).
            cmbNode.ItemsSource = sReport
                .CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                .Select(r => r.EL_TO)
                .ToList();
            // With no node selected, the origin text stays empty until the user picks one.
            cmbNode.SelectedIndex = -1;

            //Dictionary loaders.
            int i = 0;
            // Joins bent elements to the bend table on EL_BENDAUX = BEND_ID, ordered by
            // EL_BENDAUX. For example, bends 3 and 7 become Elbow-1 and Elbow-2, mapped to their
            // reference nodes.
            foreach (var item in
            sPDF.sGenM.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
            .Join(sPDF.sGenM.CII_BEND_TBLs, r1 => r1.EL_BENDAUX, r2 => r2.BEND_ID, (r1, r2) => new { r1, r2 })
            .OrderBy(a => a.r1.EL_BENDAUX)
            .Select(a => new { a.r2.BEND_REF_NODE })
             )
            {
                i++;
                // Keys come from the running counter, so they stay unique even when two bends
                // share a reference node.
                dicElbows.Add(string.Format("Elbow-{0}", i), item.BEND_REF_NODE);
            }
            lstElbow.ItemsSource = dicElbows;
            lstElbow.DisplayMemberPath = "Key";

            // The solids are added at open; the OK and Cancel handlers remove them before closing.
            ShowPlot_SGenM_SolidElbows(_sPDF);
        }

        private void CmdOK_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg_Result = MessageBox.Show("Do you want to shift stress model as per your inputs?", "Confirmation", MessageBoxButton.YesNo,
                                                               MessageBoxImage.Question);
            // Answering No changes nothing and keeps the window open.
            if (msg_Result == MessageBoxResult.Yes)
            {
                double DI_East = 0;
                double DJ_North = 0;
                double DK_Elev = 0;

                int nODE1 = this.cmbNode.Text.ToInt32();
                int elbowSelectedIndex = this.lstElbow.SelectedIndex;
                int nODE2 = dicElbows.ElementAt(elbowSelectedIndex).Value;

                var aa = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE1).First();
                var bb = sPDF.sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE2).First();
                // The offset runs from the stress node in sReport to the elbow node in the general
                // model. For example, node at (10,0,5) and elbow at (110,20,5) give an offset of
                // (100,20,0).
                DI_East = bb.COOR_X - aa.COOR_X;
                DJ_North = bb.COOR_Y - aa.COOR_Y;
                DK_Elev = bb.COOR_Z - aa.COOR_Z;

                // Every sReport node moves by the same offset, so the model shape is kept and only
                // its position changes.
                foreach (var item in sReport.CII_COOR_TBLs)
                {
                    item.COOR_X += DI_East;
                    item.COOR_Y += DJ_North;
                    item.COOR_Z += DK_Elev;
                }

                // Read after the shift, so this node now holds the elbow node's coordinates.
                CII_COOR_TBL node_Reset = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE1).FirstOrDefault();
                if (node_Reset != null)
                {
                    // Runs on the already shifted coordinates.
                    sReport.CreateVBoxes();

                    ShiftStressModel.C2_Orgins_Update
                          (sReport.JOBNAME2, node_Reset.COOR_NODE, node_Reset.COOR_X, node_Reset.COOR_Y, node_Reset.COOR_Z);

                    // Called only when the table has rows.
                    if (sReport.CII_COOR_TBLs.Count() > 0)
                        CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);
                }

                IsDataChanged = true;
                ShowPlot_SGenM_SolidElbows_Delete();
                this.Close();
            }
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            ShowPlot_SGenM_SolidElbows_Delete();
            this.Close();
        }

        private void CmbNode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also reached from the elbow list handler with null arguments; with no node chosen,
            // nothing is updated.
            if (this.cmbNode.SelectedItem == null) return;
            int x = (int)this.cmbNode.SelectedItem;

            int Index = this.lstElbow.SelectedIndex;
            if (Index < 0)
            {
                this.cmdOK.IsEnabled = false;
                return;
            }
            // Coordinates come from the general model (sGenM), not from sReport.
            int nODE2 = dicElbows.ElementAt(Index).Value;

            var cII_COOR_TBL_To = sPDF.sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE2).First();

            this.grpOrigin.Header = string.Format("Coord. of {0} (Please Copy & Paste This to CAESARII's Title Block)", x);

            // With north on -X, E is -Z and N is -X; otherwise E is X and N is -Z. Elevation is
            // always Y.
            if (sReport.NorthDir == "-X")
            {
                txtOrigin.Text = string.Format("NORTH=-X;NODE={0}", x);
            }
            else
            {
                txtOrigin.Text = string.Format("NORTH=-Z;NODE={0}", x);
            }

            // Inch models are shown in feet and inches; other units are rounded to whole numbers.
            if (sReport.COOR_UNIT_L == Unit_Ls.inch)
            {
                if (sReport.NorthDir == "-X")
                {
                    txtOrigin.Text += ";E=" +
                        (-cII_COOR_TBL_To.COOR_Z).ToShowFtInch(2) +
                        ";N=" +
                        (-cII_COOR_TBL_To.COOR_X).ToShowFtInch(2) +
                        //Elevation
                        ";EL=" + cII_COOR_TBL_To.COOR_Y.ToShowFtInch(2);
                }
                else
                {
                    txtOrigin.Text += ";E=" +
                        (cII_COOR_TBL_To.COOR_X).ToShowFtInch(2) +
                        ";N=" +
                        (-cII_COOR_TBL_To.COOR_Z).ToShowFtInch(2) +
                        //Elevation
                        ";EL=" + cII_COOR_TBL_To.COOR_Y.ToShowFtInch(2);
                }

            }
            else
            {
                if (sReport.NorthDir == "-X")
                {
                    // For example, with north -X, node 10 and elbow coordinates X=120, Y=36,
                    // Z=-240, the text becomes NORTH=-X;NODE=10;E=240;N=-120;EL=36.
                    txtOrigin.Text += ";E=" +
                        (-cII_COOR_TBL_To.COOR_Z).ToString("0") +
                        ";N=" +
                        (-cII_COOR_TBL_To.COOR_X).ToString("0") +
                        //Elevation
                        ";EL=" + cII_COOR_TBL_To.COOR_Y.ToString("0");
                }
                else
                {
                    txtOrigin.Text += ";E=" +
                        (cII_COOR_TBL_To.COOR_X).ToString("0") +
                        ";N=" +
                        (-cII_COOR_TBL_To.COOR_Z).ToString("0") +
                        //Elevation
                        ";EL=" + cII_COOR_TBL_To.COOR_Y.ToString("0");
                }
            }

            // This point is reached only with a node chosen, so OK is enabled only when both a
            // node and an elbow are selected.
            if (this.lstElbow.SelectedIndex >= 0)
                this.cmdOK.IsEnabled = true;
            else
                this.cmdOK.IsEnabled = false;
        }

        void ShowPlot_SGenM_SolidElbows(SPDF _sPDF)
        {
            PlotTools.Create_Elements3D_sGenM_SolidElbows(_sPDF, sReport.COOR_UNIT_L, sReport.REF_FILES_TBLs, eL_3DMs_Elbow);

            // The solids are built in every case but added to the viewport only when
            // IsWithISOSource is set.
            if (_sPDF.IsWithISOSource)
            {
                foreach (var item in eL_3DMs_Elbow)
                {
                    frmSReportPlotView.MainViewPort.Children.Add(item.V3D);
                }
            }
        }

        /// <summary>
        /// Removes every solid listed in eL_3DMs_Elbow from the shared viewport.
        /// </summary>
        void ShowPlot_SGenM_SolidElbows_Delete()
        {
            foreach (var item in eL_3DMs_Elbow)
            {
                frmSReportPlotView.MainViewPort.Children.Remove(item.V3D);
            }
        }

        private void lstElbow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int Index = this.lstElbow.SelectedIndex;
            int cCNode = dicElbows.ElementAt(Index).Value;

            foreach (var item in eL_3DMs_Elbow)
            {
                // Highlights only the solids whose EL_TO equals the chosen elbow's reference node
                // and clears the highlight on all others.
                if (item.EL_TO == cCNode) item.IsSelected = true;
                else item.IsSelected = false;
            }

            // Refreshes the origin text and the OK state for the newly chosen elbow.
            CmbNode_SelectionChanged(null, null);
        }
    }
}
