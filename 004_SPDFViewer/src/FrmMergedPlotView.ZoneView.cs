/*
 * Builds the merged 3D view for structural zone review or stress system review. On first render
 * the window clears the old visuals and converts qualifying record boxes to the global length
 * unit. It then either reads boundaries and lists module definition tables, or lists stress file
 * IDs, and adds the displacement grid columns using the first report it finds. DataProcessAsync
 * prepares the selected records in SelsPDFs: it reads stress reports, applies steel data to load
 * tables and builds one SGenM per ISO source. ShowPlot_forZoneView rebuilds the scene from those
 * records, the steel members and STAAD nodes, all inside a cutting-plane group held in cutGroup.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.OpenSTAAD;
using RalleTro.S_GenM;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMergedPlotView.xaml 的交互逻辑
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            // Old visuals are cleared first so that a repeated render starts from an empty scene.
            MainViewPort.Children.Clear();
            EL_3DMs.Clear(); SUPP_3DMs.Clear();
            grdViewISO.Visibility = Visibility.Collapsed;
            

            //check whether mudule definition table has issues ~ missing or extra rows 
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone && ModuleDefineTables.Count() == 0)
            {
                lblStatus.Text = "Some error in column definition table.";
                cmbPlotGroup.ItemsSource = null;
                cmbPlotGroup.DisplayMemberPath = null;
                MessageBox.Show("There no Moudule Definition Table available.", "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Only latest records that have an ISO source and are either visually checked or not
            // stressed get their box converted.
            foreach (var r_sPDF in sPDFs.Where(r => r.IsLatest && (r.IsVisulCheck || !r.IsStressed) && r.IsWithISOSource))
            {
                // Nothing is converted when the record already uses the global unit. Only the
                // mm/inch pairs below are handled; any other mix leaves the box unchanged.
                if (!EL_PRITERO.UNIT_L.Equals(r_sPDF.Unit_L))
                {
                    // 25.4 mm per inch. For example, an EAST1 of 10 inch becomes 254 mm, and 254
                    // mm becomes 10 inch. Unit_L is reset after converting, so the same record is
                    // not scaled a second time.
                    var convF = 25.4;
                    if (EL_PRITERO.UNIT_L.Equals(Unit_Ls.mm) && r_sPDF.Unit_L.Equals(Unit_Ls.inch))
                    { r_sPDF.VBox = new VBOX(r_sPDF.NorthDir, r_sPDF.VBox.EAST1 * convF, r_sPDF.VBox.EAST2 * convF, r_sPDF.VBox.NORTH1 * convF, r_sPDF.VBox.NORTH2 * convF, r_sPDF.VBox.EL1 * convF, r_sPDF.VBox.EL2 * convF); r_sPDF.Unit_L = Unit_Ls.mm; }
                    else if (EL_PRITERO.UNIT_L.Equals(Unit_Ls.inch) && r_sPDF.Unit_L.Equals(Unit_Ls.mm))
                    { r_sPDF.VBox = new VBOX(r_sPDF.NorthDir, r_sPDF.VBox.EAST1 / convF, r_sPDF.VBox.EAST2 / convF, r_sPDF.VBox.NORTH1 / convF, r_sPDF.VBox.NORTH2 / convF, r_sPDF.VBox.EL1 / convF, r_sPDF.VBox.EL2 / convF); r_sPDF.Unit_L = Unit_Ls.inch; }
                }
            }

            //set up for structuralZoneReview mode
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
            {
                ViewOptions.TxtGPS = 1;
                ViewOptions.SupGPS = 1;
                
                grpforPlan.Visibility = Visibility.Visible;
                Title = "Structural Zone Review";

                // This static flag is set before the boundaries are read and is passed to
                // GetSelectedsPDFsAsync below.
                ModuleDefineTable.IsCoordinates = true;
                if (ModuleDefineTables.Count() == 0)
                {
                    lblStatus.Text = "Some error in module definition table.";
                    cmbPlotGroup.ItemsSource = null;
                    cmbPlotGroup.DisplayMemberPath = null;
                    return;
                }

                // Progress<T> posts ProgressChanged to the context it was created on, so
                // ReportProgress runs on the UI thread. The handler is removed after the await so
                // later renders do not stack subscriptions.
                Progress<ProgressReportModel> progress = new Progress<ProgressReportModel>();
                lblStatus.Text = "Reading ISOs for coordinates.";
                progress.ProgressChanged += ReportProgress;
                await ReadSGenMBoundary(this.sPDFs, progress);
                progress.ProgressChanged -= ReportProgress;

                pbProgress.Value = 0;
                lblStatus.Text = "Select a module per module definition table.";
                // Tables are listed by name. The first one is used to fill SelsPDFs before the
                // combo's index is set.
                cmbPlotGroup.ItemsSource = ModuleDefineTables.OrderBy(r => r.Name);
                cmbPlotGroup.DisplayMemberPath = "Name";
                if (cmbPlotGroup.Items.Count > 0)
                {
                    this.SelsPDFs = GetSelectedsPDFsAsync(ModuleBreakOption, (ModuleDefineTable)cmbPlotGroup.Items[0], ModuleDefineTable.IsCoordinates);
                    cmbPlotGroup.SelectedIndex = 0;
                }
                grpViewOption.Visibility = Visibility.Visible;
                mnuSTAADUpdate.IsEnabled = true;
            }
            else
            {
                grpforPlan.Visibility = Visibility.Collapsed;
                Title = "Stress System Review";
                // One entry per distinct StressFileID among the latest stressed records, in
                // ascending order.
                cmbPlotGroup.ItemsSource = sPDFs.Where(r => r.IsLatest && r.IsStressed).OrderBy(r => r.StressFileID).Select(r => r.StressFileID).Distinct();
                cmbPlotGroup.DisplayMemberPath = null;
                if (cmbPlotGroup.Items.Count > 0)
                {
                    // Setting -1 and then 0 makes the selection change even when index 0 was
                    // already selected, so the selection-changed event is raised in either case.
                    cmbPlotGroup.SelectedIndex = -1;
                    cmbPlotGroup.SelectedIndex = 0;
                }
                grpViewOption.Visibility = Visibility.Visible;
                // STAAD update is only offered in structural zone mode.
                mnuSTAADUpdate.IsEnabled = false;
            }

            //setup for datagrids
            SReport? ssReport = sPDFs.Where(r => r.sReport != null).Select(r => r.sReport).FirstOrDefault();
            //set datagrid column for Loading Table
            if (ssReport == null) return;
            // One decimal place for inch, whole numbers for mm. Only the |Da| and |Dl| columns
            // below get this StringFormat.
            var disformat = EL_PRITERO.UNIT_L.Equals(Unit_Ls.inch) ? "0.0" : "0";
            // Columns are cleared before they are added, so a repeated render does not duplicate
            // them. Each header puts the label and the first report's DISUNITS on separate lines
            // with "\r".
            grdDisplacements.Columns.Clear();
            var txtcol = new DataGridTextColumn() { Header = "Node", Binding = new Binding("NODE_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            // The column just added sits at Count - 1. Giving each column a star width of 1 shares
            // the grid width equally.
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "Dy__sus\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DY_SUS_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "Dx__max\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DX_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "Dy__max\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DY_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "Dz__max\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DZ_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "|Da|\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DA_MAX_S") };
            txtcol.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            txtcol = new DataGridTextColumn() { Header = "|Dl|\r[" + ssReport.DISUNITS + "]", Binding = new Binding("DL_MAX_S") };
            txtcol.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(txtcol, System.Windows.HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(txtcol);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

        }

        private async Task DataProcessAsync(IProgress<ProgressReportModel> progress)
        {
            // An empty or null selection does nothing.
            if (this.SelsPDFs == null || this.SelsPDFs.Count == 0) return;
            ProgressReportModel report = new ProgressReportModel();
            int num_sPDFs = this.SelsPDFs.Where(r => r.sGenM == null).Count();
            int ii = 0;
            // The stress reports (loads, supports, displacements) of the selected sPDFs are read
            // with the main window's own step.
            await Task.Run(() => frmSPDFViewer.ProcessStressReports(this.SelsPDFs.Where(r => r.LEVEL.ToInt32() > 2).ToList()));
            //UPDATE STEEL DATA TO SREPORT
            List<StrSteel>? strColumns = null;
            // Columns and horizontal beams are split out of strSteels. Each list stays null when
            // there is no match.
            if (strSteels != null && strSteels.Where(r => r.IsColumn).Count() > 0)
            {
                strColumns = strSteels.Where(r => r.IsColumn).ToList();
            }
            List<StrSteel>? strBeams = null;
            if (strSteels != null && strSteels.Where(r => r.IsHoriBeam).Count() > 0)
            {
                strBeams = strSteels.Where(r => r.IsHoriBeam).ToList();
            }

            // Steel data is written only when at least one column exists. The beams list may still
            // be null at this point.
            if (strColumns != null)
            {
                // This reads the sReport tables of every record without an sGenM that has a report.
                foreach (SPDF _sPDF in this.SelsPDFs.Where(r => r.sGenM == null && r.sReport != null))
                {
                    StrSteel.UpdateSteelDataforLoadTable(_sPDF.sReport.LOADS_TBLs, _sPDF.sReport.CII_COOR_TBLs, strColumns, strBeams, false);
                }
            }

            await Task.Run(() =>
            {
            });

            //READ iso
            var rs1_2s = this.SelsPDFs.Where(r => r.sGenM == null).GroupBy(r => r.ISOSource).Select(g => g.Key).ToList();
            // One entry for each distinct ISOSource among the records that have no SGenM yet.
            foreach (var rs1_2 in rs1_2s)
            {
                // Records with the same ISOSource share one ISO source. Only the first one
                // is processed, and the rest reuse its SGenM.
                var r1_2A = SelsPDFs.Where(r => r.ISOSource==rs1_2).FirstOrDefault();
                // The record picked is the first one in SelsPDFs with this source, whether or not
                // it already had an SGenM. It always receives a newly built one.
                if (r1_2A != null)
                {
                    // The SGenM uses the record's north direction and the main window's restraint
                    // mapping tables. It is processed with the record's ORIREST and FILE_ID.
                    r1_2A.sGenM = new SGenM(r1_2A.NorthDir) { ISOSource = r1_2A.ISOSource, ISOTYPE = r1_2A.ISOTYPE, FILE_ID = r1_2A.FILE_ID,
                                    REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs};
                    r1_2A.sGenM.Process(r1_2A.ORIREST, r1_2A.FILE_ID);
                    // Each other record with the same source points to the same SGenM instance and
                    // updates its own VBox from that SGenM's boxes. Each iteration writes to a
                    // different record.
                    Parallel.ForEach(SelsPDFs.Where(rs=>rs.ISOSource == rs1_2).ToList(), rs =>
                    {
                        if (!rs.Equals(r1_2A)) { rs.sGenM = r1_2A.sGenM; rs.VBox.Update(rs.sGenM.VBoxes); }
                    });
                    // The first record's own box is updated only when it has no report and the
                    // SGenM produced at least one box.
                    if(r1_2A.sReport==null && r1_2A.sGenM.VBoxes.Count() > 0)
                    {
                        r1_2A.VBox.Update(r1_2A.sGenM.VBoxes);
                    }
                    
                }
            }  
            report.PercentageComplete = 50;
        }

        public void ShowPlot_forZoneView()
        {
            // The level and section come from their combos, and the two-argument overload does the
            // drawing.
            var selectLevel = (Level)cmbPlotLevel.SelectedItem;
            var selectSection = (VSection)cmbPlotSection.SelectedItem;
            var cutGroup = GetCuttingPlangeGroup(moduleDefineTable, selectLevel, selectSection);
            ShowPlot_forZoneView(selectLevel, selectSection);
        }

        public void ShowPlot_forZoneView(Level level, VSection vSection)
        {
            ((System.Windows.Media.Media3D.ModelVisual3D)SortViewPort).Children.Clear();
            PlotTools.ViewPortReset(MainViewPort);
            EL_3DMs.Clear(); SUPP_3DMs.Clear(); SteelMember3Ds.Clear();

            var ratio = EL_PRITERO.UNIT_L.Equals(Unit_Ls.inch) ? 25.4 : 1;  //for specify the STAAD google sketchup model view shifting
            var count = 0;
            // The view mode flags are read once here and decide how supports and labels are drawn
            // below.
            bool OptISOView = (bool)optISOView.IsChecked;
            bool OptPlanView = (bool)optPlanView.IsChecked;
            bool OptSectionView = (bool)optSectionView.IsChecked;
            var num_sPDFs = SelsPDFs.Count();
            ProgressReportModel report = new ProgressReportModel();
            foreach (var spdf in SelsPDFs)
            {
                count++;
                // A record with a report draws its elements and supports from that report. Plan
                // view passes the level only. Section and ISO views pass the level and section
                // with the plan flag false.
                if (spdf.sReport != null)
                {
                    PlotTools.Create_Elements3D_sReport(null, spdf, spdf.IsLatest, false);
                    this.EL_3DMs.AddRange(spdf.sReport.EL_3DMs);
                    if(OptPlanView) {PlotTools.Create_Supports3D_sReport(spdf, spdf.IsLatest, OptPlanView, level);}
                    else if(OptSectionView) {PlotTools.Create_Supports3D_sReport(spdf, spdf.IsLatest, OptPlanView, level, vSection);}
                    else { PlotTools.Create_Supports3D_sReport(spdf, spdf.IsLatest, false, level, vSection); }                  
                    this.SUPP_3DMs.AddRange(spdf.sReport.SUPP_3DMs);
                }
                else
                {
                    // A record without a report is drawn from its SGenM, but only if it has an ISO
                    // source.
                    if (spdf.IsWithISOSource)
                    {
                        PlotTools.Create_Elements3D_sGenM(spdf, spdf.IsLatest, spdf.IsStressed, 1);
                        this.EL_3DMs.AddRange(spdf.sGenM.EL_3DMs);
                    }
                }
            }

            // A PerSTAAD table keeps only the steels whose Module equals the table name. Any other
            // origin keeps every steel whose Module does not end with "(STAAD)".
            var strSteelsx = moduleDefineTable.ModuleOrgin.Equals(ModuleOrigins.PerSTAAD) ? strSteels.Where(r => r.Module == moduleDefineTable.Name).ToList() : strSteels.Where(r => !r.Module.EndsWith("(STAAD)")).ToList();
            MemberStandards memberStandard = default;
            // STAAD members build their own visuals and keep the member standard they produce. A
            // PerSTAAD table with no STAAD loaded falls through to PlotTools, which builds beams
            // from the filtered steels.
            if (moduleDefineTable.ModuleOrgin.Equals(ModuleOrigins.PerSTAAD) && this.STAAD != null)
            {
                SteelMember3Ds.Clear();
                foreach (var rSM in this.STAAD.Members)
                {
                    rSM.CreateVisual3D(out memberStandard);
                    rSM.MemberStandard = memberStandard;
                }
                SteelMember3Ds.AddRange(STAAD.Members);
            }
            else
            {
                PlotTools.Create_Beam3Ds(moduleDefineTable, strSteelsx, false, chkBeamTransparency.IsChecked.GetValueOrDefault(), SteelMember3Ds);
            }

            // The table's work box is updated for this level and section before the cutting group
            // is built from it.
            moduleDefineTable.Update_WorkVBox(level, vSection);
            
            //cut
            if (this.cutGroup != null) this.cutGroup.Children.Remove(SortViewPort);
            this.cutGroup = GetCuttingPlangeGroup(moduleDefineTable, level, vSection);
            cutGroup.Children.Add(SortViewPort);

            //add GenM
            foreach (var e in EL_3DMs)
            {
                // Each element takes the current transparency from ViewOptions before it is added.
                e.Transparency = ViewOptions.Transparency;
                SortViewPort.Children.Add(e.V3D);
            }

            //support
            foreach (SUPP_PRITERO su in SUPP_3DMs)
            {
                foreach (var V3D in su.V3Ds)
                {
                    SortViewPort.Children.Add(V3D);
                }
            }

            //steel
            foreach (SteelMember3D sMember3D in SteelMember3Ds.Where(r=>r.BeamType.Equals(BeamTypes.Column)))
            {
                // Column labels are added in every view except plan view.
                SortViewPort.Children.Add(sMember3D.V3D);
                if(!OptPlanView)
                {
                    SortViewPort.Children.Add(sMember3D.T_V3D);
                }             
            }
            foreach (SteelMember3D sMember3D in SteelMember3Ds.Where(r => r.BeamType.Equals(BeamTypes.Bracing)))
            {
                // Bracing members always get their label.
                SortViewPort.Children.Add(sMember3D.V3D);
                SortViewPort.Children.Add(sMember3D.T_V3D);             
            }
            //beam
            foreach (SteelMember3D sMember3D in SteelMember3Ds.Where(r => r.BeamType.Equals(BeamTypes.LongiBeam)))
            {
                SortViewPort.Children.Add(sMember3D.V3D);
                // A longitudinal beam is labelled only when its text direction is almost parallel
                // to X or Z (component magnitude above 0.99).
                if (Math.Abs(sMember3D.T_V3D.TextDirection.X) > 0.99 || Math.Abs(sMember3D.T_V3D.TextDirection.Z) > 0.99)
                {
                    SortViewPort.Children.Add(sMember3D.T_V3D);
                }
            }
            //joist
            foreach (SteelMember3D sMember3D in SteelMember3Ds.Where(r => r.BeamType.Equals(BeamTypes.TransBeam)))
            {
                // Transverse beams are drawn without labels.
                SortViewPort.Children.Add(sMember3D.V3D);
            }

            //add nodes
            if (moduleDefineTable.ModuleOrgin.Equals(ModuleOrigins.PerSTAAD))
            {
                // Nodes are drawn only for a PerSTAAD table with STAAD loaded. The reference node,
                // if there is one, is filled red.
                if(this.STAAD!=null)
                {
                    this.STAAD.CreateNodeVisual3D();
                    foreach (SteelNode sn in this.STAAD.Nodes)
                    {
                        SortViewPort.Children.Add(sn.V3D);
                    }
                    if(this.STAAD.RefNode!=null)
                    {
                        this.STAAD.RefNode.V3D.Fill = Brushes.Red;
                    }                  
                }             
            }


            // The group is added to the main viewport only after all its children are in place.
            MainViewPort.Children.Add(this.cutGroup);
            Show_Displ_Plot(this.sPDFReviewMode);
            ShowText_forPlanView(moduleDefineTable, level, vSection);
            // The handlers are called with null arguments so the current checkbox states for cut
            // planes and beam IDs are applied to the new scene.
            chkShowCutPlanes_Click(null, null);
            chkViewBeamID_Click(null, null);
        }
    } //END CLASS


} //END PROJEC
