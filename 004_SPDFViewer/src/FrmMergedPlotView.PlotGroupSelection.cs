/*
 * Handles a change of plot group by choosing a set of sPDFs, rebuilding the plot for them and
 * syncing the main viewer. In structural zone mode the chosen ModuleDefineTable and any STAAD
 * model whose name matches it pick the sPDFs and the steel to draw. Otherwise the sPDFs are picked
 * by stress file ID. Steel load data is then updated, DataProcessAsync runs with progress, all
 * coordinates are shifted together, and either cut-plane levels and sections or a system view are
 * built. The handler writes shared form state such as SelsPDFs, STAAD, SteelMember3Ds, levels and
 * vSections, and sets IsChangefromThis while it edits the main viewer's list.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.OpenSTAAD;
using RalleTro.Steel;
using RalleTro.Tools;
using Microsoft.Win32;
using HelixToolkit.Wpf;
using SPDFViewer.Properties;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        private async void cmbPlotGroup_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Awaiting the delay hands control back to the UI message loop before any work starts.
            await System.Threading.Tasks.Task.Delay(100);
            string SPDFInfo = "";

            if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
            {
                //---------------------------------------------------------------------------------------------
                // Set Current Structure Modules
                moduleDefineTable = cmbPlotGroup.SelectedItem as ModuleDefineTable;
                // With no zone selected, the cut-plane button is disabled, the level list is
                // cleared and nothing else runs.
                if (moduleDefineTable == null)
                {
                    cmdApplyCutPlances.IsEnabled = false;
                    cmbPlotLevel.ItemsSource = null;
                    return;
                };
                // The STAAD model is matched by file name plus the " (STAAD)" suffix, ignoring
                // case, so FileName2 "A1" matches the zone name "a1 (staad)". With no match STAAD
                // is null and the else branch below runs.
                STAAD = STAADs.FirstOrDefault(r => (r.FileName2 + " (STAAD)").Equals(moduleDefineTable.Name, StringComparison.OrdinalIgnoreCase));

                SelsPDFs = GetSelectedsPDFsAsync(ModuleBreakOption, moduleDefineTable, ModuleDefineTable.IsCoordinates);

                // SPDFInfo, for example "STRUCTUREZONE:Zone1", is later compared with the main
                // viewer's search text.
                SPDFInfo = "STRUCTUREZONE:";
                SPDFInfo += moduleDefineTable.Name;

                // With a STAAD model, the beam node fields and translate buttons are shown and the
                // copy-coordinate buttons are hidden. Without one, the reverse applies.
                if (STAAD != null)
                {
                    lblSTAADBeamStartNode.Visibility = Visibility.Visible;
                    brdSTAADBeamStartNode.Visibility = Visibility.Visible;
                    txtSTAADBeamStartNode.Visibility = Visibility.Visible;
                    lblSTAADBeamEndNode.Visibility = Visibility.Visible;
                    brdSTAADBeamEndNode.Visibility = Visibility.Visible;
                    txtSTAADBeamEndNode.Visibility = Visibility.Visible;
                    cmdCopyBeamStartCoord.Visibility = Visibility.Collapsed;
                    cmdCopyBeamEndCoord.Visibility = Visibility.Collapsed;
                    cmdTranslateBeamStart.Visibility = Visibility.Visible;
                    cmdTranslateBeamEnd.Visibility = Visibility.Visible;
                }
                else
                {
                    lblSTAADBeamStartNode.Visibility = Visibility.Collapsed;
                    brdSTAADBeamStartNode.Visibility = Visibility.Collapsed;
                    txtSTAADBeamStartNode.Visibility = Visibility.Collapsed;
                    lblSTAADBeamEndNode.Visibility = Visibility.Collapsed;
                    brdSTAADBeamEndNode.Visibility = Visibility.Collapsed;
                    txtSTAADBeamEndNode.Visibility = Visibility.Collapsed;
                    cmdCopyBeamStartCoord.Visibility = Visibility.Visible;
                    cmdCopyBeamEndCoord.Visibility = Visibility.Visible;
                    cmdTranslateBeamStart.Visibility = Visibility.Collapsed;
                    cmdTranslateBeamEnd.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                //---------------------------------------------------------------------------------------------
                // Set Current STRESSFILE sPDFs
                SelsPDFs = sPDFs.Where(r => r.IsLatest && ((r.StressFileID == cmbPlotGroup.SelectedItem as string))).ToList();

                // Only latest sPDFs whose StressFileID equals the selected string are kept, and
                // SPDFInfo becomes "STRESSFILE:" plus that ID.
                SPDFInfo = "STRESSFILE:";
                SPDFInfo += cmbPlotGroup.SelectedItem as string;

                // moduleDefineTable is not reset in this branch, so the checks below that read it
                // see the last zone selected.
                STAAD = null;
            }
            // Reached in both modes, so the cut-plane button is enabled whenever a zone or stress
            // file is selected.
            cmdApplyCutPlances.IsEnabled = true;

            grpDisplacements.Visibility = System.Windows.Visibility.Collapsed;
            grpSupports.Visibility = System.Windows.Visibility.Collapsed;

            //---------------------------------------------------------------------------------------------
            List<SPDF> pipes = SelsPDFs.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2 && r.sReport != null).ToList();
            // Steel is updated only for latest sPDFs with LEVEL above 2 and an sReport, and only
            // when at least one column exists. Columns and horizontal beams are passed separately,
            // with a flag for a PerSTAAD zone origin.
            if (pipes.Count > 0 && strSteels.Where(r => r.IsColumn).Count() > 0)
            {
                foreach (var sPDF in pipes)
                {
                    StrSteel.UpdateSteelDataforLoadTable(sPDF.sReport.LOADS_TBLs, sPDF.sReport.CII_COOR_TBLs,
                                                         strSteels.Where(r => r.IsColumn).ToList(), strSteels.Where(r => r.IsHoriBeam).ToList(),
                                                         moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSTAAD);
                };
            };

            //---------------------------------------------------------------------------------------------
            lblStatus.Text = "Data processing...";

            // The handler is detached after processing so that repeated selections do not stack
            // subscriptions to ReportProgress.
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            await DataProcessAsync(progress);

            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Data processing completed.";

            //---------------------------------------------------------------------------------------------
            // Move to Facilitete Coordinates...
            List<CII_COOR_TBL> SelCII = new List<CII_COOR_TBL>();
            // sReport tables are used in preference to sGenM ones, and sPDFs with neither are
            // skipped. All tables are shifted in one call, so they share one shift.
            foreach (var sPDF in SelsPDFs.Where(r => r.sGenM != null || r.sReport != null))
            {
                if (sPDF.sReport != null) SelCII.AddRange(sPDF.sReport.CII_COOR_TBLs); else SelCII.AddRange(sPDF.sGenM.CII_COOR_TBLs);
            };

            CII_COOR_TBL.ShiftToFaciliteteGraphic(SelCII);

            // ----------------------------------------------------------------------------
            // Create CutPlance Data
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
            {
                List<StrSteel> strSel = new List<StrSteel>();

                // For a PerSTAAD zone only steel of that module is used. Otherwise all steel whose
                // module does not end with "(STAAD)" is used.
                if (moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSTAAD) strSel = strSteels.Where(r => (r.Module == moduleDefineTable.Name)).ToList();
                else strSel = strSteels.Where(r => (!r.Module.EndsWith("(STAAD)"))).ToList();

                if (moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSTAAD && STAAD != null)
                {
                    // The list is cleared only here. In the other branch Create_Beam3Ds receives
                    // the list as it stands.
                    SteelMember3Ds.Clear();
                    MemberStandards strSection = default;
                    foreach (var strMem in STAAD.Members)
                    {
                        // The section found while building each visual is kept on that member.
                        strMem.CreateVisual3D(out strSection);
                        // The section found while the visual is built is stored on the member.
                        strMem.MemberStandard = strSection;
                    };

                    SteelMember3Ds.AddRange(STAAD.Members);
                }
                else
                {
                    PlotTools.Create_Beam3Ds(moduleDefineTable, strSel, false, chkBeamTransparency.IsChecked == true, SteelMember3Ds);
                };

                //-------------------------------------------------------------
                // Create Levels and Sections: elevations from the zone's sPDFs, section lines
                // between the zone's columns.
                moduleDefineTable.Create_LevelsnSections(levels, vSections, SelsPDFs, strSel.Where(r => r.IsColumn).ToList(), null);

                // Levels are sorted by lower elevation ascending, with ties broken by upper
                // elevation descending.
                cmbPlotLevel.ItemsSource = levels.OrderBy(r => r.LowerEL).ThenByDescending(r => r.UpperEL);
                cmbPlotLevel.Items.Refresh();
                cmbPlotLevel.DisplayMemberPath = "Desc";
                // The handler is detached while index 0 is set, so choosing the first level does
                // not fire cmbPlotLevel_SelectionChanged. The ISO view is drawn explicitly below.
                cmbPlotLevel.SelectionChanged -= cmbPlotLevel_SelectionChanged;
                cmbPlotLevel.SelectedIndex = 0;
                cmbPlotLevel.SelectionChanged += cmbPlotLevel_SelectionChanged;

                // When north is "-X" and the zone's main direction lies almost along X (absolute X
                // above 0.99), sections are ordered by distance from the box's point B. Otherwise
                // they are ordered by distance from point A, with the distance of the other end
                // descending as the tie-break.
                if (NorthDir == "-X" && moduleDefineTable.MainVDir.X.Abs() > 0.99)
                {
                    cmbPlotSection.ItemsSource = vSections.OrderBy(r => (moduleDefineTable.VBox.CoordPointB.DistanceTo(r.CoordPointB))).ThenByDescending(r => (moduleDefineTable.VBox.CoordPointB.DistanceTo(r.CoordPointA)));
                }
                else
                {
                    cmbPlotSection.ItemsSource = vSections.OrderBy(r => (moduleDefineTable.VBox.CoordPointA.DistanceTo(r.CoordPointA))).ThenByDescending(r => (moduleDefineTable.VBox.CoordPointA.DistanceTo(r.CoordPointB)));
                }
                cmbPlotSection.Items.Refresh();
                cmbPlotSection.DisplayMemberPath = "Desc";
                cmbPlotSection.SelectionChanged -= cmbPlotSection_SelectionChanged;
                cmbPlotSection.SelectedIndex = 0;
                cmbPlotSection.SelectionChanged += cmbPlotSection_SelectionChanged;
                cmdApplyCutPlances.IsEnabled = true;

                // Predefine ISO drawing as input for system
                optISOView.Tag = "";
                // These view options are set before optISOView_Click is called directly with null
                // arguments, so the ISO drawing uses them.
                viewOptions.IsShowNode = true;
                viewOptions.IsShowLoad = true;
                viewOptions.IsShowDispl = true;
                viewOptions.IsShowAnnotation = true;
                viewOptions.IsShowDim = false;

                // Iso drawing as predefine
                optISOView_Click(null, null);
            }
            else
            {
                // In stress-file mode, boundary data is read for the selected sPDFs before the
                // system view is drawn and zoomed to fit.
                await ReadSReportBoundaryforSelectedsPDFs(SelsPDFs, progress);

                ShowPlot_forSystemView();

                ZoomAll();
            };

            // The PDF image is cleared and the info panels are refilled for the new selection.
            imgPDF.Source = null;

            Show_ISO_Info();
            Show_Beam_Info();
            Show_Support_Info();
            Show_Loads_Data();
            Show_Displacements_Data();
            pbProgress.Value = 0;

            // Calling the transparency handler once makes it act on the newly built plot.
            sldTransparency_ValueChanged(null, null);

            sPDFViewModes? CurrentMode = frmSPDFViewer.sPDFViewMode;
            // The main viewer is synced only in DesignVSStress mode and only when its search text
            // differs, so reselecting the same group leaves it untouched.
            if (CurrentMode == sPDFViewModes.DesignVSStress && frmSPDFViewer.txtSearch.Text != SPDFInfo)
            {
                frmSPDFViewer.txtSearch.Text = SPDFInfo;
                frmSPDFViewer.lblgrpsPDFsHeader.Text = "Latest sPDFs";
                var Nlatest = sPDFs.Where(r => r.IsLatest && r.IsStressed).Count();

                // The header shows selected over all latest stressed sPDFs, for example "Latest
                // sPDFs (12/340)".
                frmSPDFViewer.lblgrpsPDFsHeader.Text += string.Format(" ({0}/{1})", SelsPDFs.Count(), Nlatest);

                // Grouping per node is possible only when every selected sPDF shares one
                // StressFileID.
                if (SelsPDFs.Select(r => r.StressFileID).Distinct().Count() == 1) frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                else frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled = false;

                // The flag stays true only while this code replaces the viewer's list and
                // selection.
                IsChangefromThis = true;
                if (frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled && frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsChecked == true)
                {
                    frmSPDFViewer.lstsPDFs.ItemsSource = SelsPDFs.OrderBy(r => r.StressFileID).ThenBy(r => r.MinNodeNo);
                }
                else
                {
                    frmSPDFViewer.lstsPDFs.ItemsSource = SelsPDFs.OrderBy(r => r.Name_sPDF2);
                };

                // The viewer's current sPDF is reselected only if it is still in the new list.
                if (frmSPDFViewer.sPDF != null && frmSPDFViewer.lstsPDFs.Items.Contains(frmSPDFViewer.sPDF))
                {
                    frmSPDFViewer.lstsPDFs.SelectedItem = frmSPDFViewer.sPDF;
                };

                IsChangefromThis = false;
            };

            // The null-conditional check covers a missing zone. A PerSTAAD zone marks the combo
            // beige, and anything else resets it to the system colour.
            if (moduleDefineTable?.ModuleOrgin == ModuleOrigins.PerSTAAD) SetComboBoxBackground(cmbPlotGroup, Brushes.Beige);
            else SetComboBoxBackground(cmbPlotGroup, SystemColors.ControlBrush);
        }
    }
}
