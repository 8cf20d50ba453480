/*
 * Rebuilds the column and column-dimension 3D visuals from a stress report, loads the old-revision
 * entry picked in its list, and runs two timers: one blinks a node pointer and one batches pending
 * file changes. Show_Columns first removes the visuals it added on its last call, which it keeps
 * in colBEAM_3Ds and dIM_3Ds. It then adds new ones to SortViewPort. Picking an old entry either
 * builds a 3D model from its ISO source (DesignVSDesign) or parses its report file, then loads its
 * PDF image and redraws through ShowPlot. The pending-check timer waits until the pending count
 * holds steady between ticks, hands the batch to a modal progress form, then updates the menus and
 * restarts the three folder watchers.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using SPDFViewer;
using System.Resources;


namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Clears the visuals from the previous call, then adds one column member for each
        /// restraint node that qualifies. When the pipe-to-column offset allows, it also adds one
        /// plan dimension. The clearing comes before the sReport check, so a null report still
        /// leaves the scene without columns.
        /// </summary>
        private void Show_Columns(List<int> nODEs)
        {

            // Members and their text labels are removed from both viewports, because the node
            // pointer code and this method touch both.
            foreach (var element in colBEAM_3Ds)
            {
                MainViewPort.Children.Remove(element.V3D);
                SortViewPort.Children.Remove(element.V3D);
                MainViewPort.Children.Remove(element.T_V3D);
                SortViewPort.Children.Remove(element.T_V3D);
            }
            colBEAM_3Ds.Clear();

            // Only dimensions flagged IsforColumn are removed, so any other dimensions in dIM_3Ds
            // stay in the list and in the scene.
            foreach (var element in dIM_3Ds.Where(r => r.IsforColumn == true))
            {
                foreach (var element2 in element.V3Ds)
                {
                    MainViewPort.Children.Remove(element2);
                    SortViewPort.Children.Remove(element2);
                }

                foreach (var element2 in element.T_V3Ds)
                {
                    MainViewPort.Children.Remove(element2);
                    SortViewPort.Children.Remove(element2);
                }
            }
            dIM_3Ds.RemoveAll(r => r.IsforColumn == true);


            // With no report the method ends here, so the columns stay cleared.
            if (sReport == null) return;
            List<int> restNodes = sReport.RestNodes;
            List<string> colCIIs = new List<string>();

            double len1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 24.0 * 10 : 600.0 * 10;
            // Half-height of each column segment: the member runs from COOR_Y minus this value to
            // COOR_Y plus it. For example, in a non-inch unit with COOR_Y = 5000, the two nodes
            // sit at Y = 4000 and Y = 6000.
            double restPlateThickness = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 4.0 * 10 : 100.0 * 10;

            double shiftingX = 0.0;
            double shiftingY = 0.0;
            double shiftingZ = 0.0;
            // The offsets are filled by reference and are applied only to the column X and Z of
            // the dimension end point p1, not to the member nodes.
            CII_COOR_TBL.ReturnShiftXYZ(ref shiftingX, ref shiftingY, ref shiftingZ);

            int no_column = 0;
            // Duplicate restraint nodes are dropped, and only node numbers of 200 or above are
            // considered.
            foreach (int nODE in restNodes.Distinct().Where(r => r >= 200))
            {
                // The candidate is the column of the steel table that the node's loads were placed on
                // (LOADS_TBL.COLNAME, set by StrSteel.UpdateSteelDataforLoadTable). Nodes without such
                // a column are skipped.
                var bSRs = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE)
                    .SelectMany(r => strSteels.Where(c => c.IsColumn && sReport.LOADS_TBLs.Any(l => l.NODE == nODE && l.COLNAME == c.Name)), (r, s) => new { r, s })
                    .Select(r => new
                    {
                        r.r.COOR_NODE,
                        r.r.COOR_Y,
                        r.r.COOR_X9,
                        r.r.COOR_Y9,
                        r.r.COOR_Z9,
                        r.r.COOR_REF_PSIZEN,
                        Name = "COL_" + r.s.Name,
                        r.r.COOR_VH,
                        r.s.X1,
                        r.s.Z1,
                        ID = r.s.ID,
                        r.s.Size,
                        r.s.BetaDeg
                    }).FirstOrDefault();
                if (bSRs == null) continue;
                //No of Columns
                no_column++;

                // Each column uses two consecutive node numbers, so the first column gets 1 and 2
                // and the second gets 3 and 4.
                SteelNode beamNode1 = new SteelNode { No = no_column, CoordPoint = new Point3D(bSRs.X1, bSRs.COOR_Y - restPlateThickness, bSRs.Z1) };

                no_column++;
                SteelNode beamNode2 = new SteelNode { No = no_column, CoordPoint = new Point3D(bSRs.X1, bSRs.COOR_Y + restPlateThickness, bSRs.Z1) };

                SteelMember3D sM3D = new SteelMember3D(NorthDir, bSRs.ID, bSRs.Name, bSRs.Size
                , beamNode1, beamNode2, BeamTypes.Column, bSRs.BetaDeg, false, false, true);


                // Recorded so the next call can remove it; the member itself is added only to
                // SortViewPort.
                colBEAM_3Ds.Add(sM3D);
                SortViewPort.Children.Add(sM3D.V3D);
                // colCIIs lives only for this call and keeps one text label per column name, so a
                // column that serves several nodes is labelled once.
                if (!colCIIs.Contains(bSRs.Name))
                {
                    SortViewPort.Children.Add(sM3D.T_V3D);
                    colCIIs.Add(bSRs.Name);
                }


                // p0 is the pipe node and p1 is the shifted column position at the same elevation
                // COOR_Y9, both scaled by EL_PRITERO.GPS. Because the Y values match, v0 lies flat
                // in the horizontal plane.
                Point3D p0 = new Point3D(bSRs.COOR_X9 * EL_PRITERO.GPS, bSRs.COOR_Y9 * EL_PRITERO.GPS, bSRs.COOR_Z9 * EL_PRITERO.GPS);
                Point3D p1 = new Point3D((bSRs.X1 + shiftingX) * EL_PRITERO.GPS, bSRs.COOR_Y9 * EL_PRITERO.GPS, (bSRs.Z1 + shiftingZ) * EL_PRITERO.GPS);
                Vector3D v0 = Point3D.Subtract(p0, p1);
                v0.Normalize();

                // A dimension is drawn only when the offset runs almost along X or Z, so diagonal
                // offsets get none. If p0 and p1 coincide, normalizing the zero vector gives NaN
                // components, both tests fail and nothing is drawn.
                if (v0.X.Abs() > 0.99 || v0.Z.Abs() > 0.99)
                {
                    // Under Unit_Ls.mm the reference pipe size is multiplied by 25.4, which is the
                    // inch-to-millimetre factor.
                    double beamSecWidth = (EL_PRITERO.UNIT_L == Unit_Ls.mm) ?
                        bSRs.COOR_REF_PSIZEN * 25.4 * EL_PRITERO.GPS : bSRs.COOR_REF_PSIZEN * EL_PRITERO.GPS;

                    // COOR_VH sets the dimension's orientation; a zero-length vector falls back to
                    // +X.
                    Vector3D c0Dir = new Vector3D(bSRs.COOR_VH.X, bSRs.COOR_VH.Y, bSRs.COOR_VH.Z);
                    Vector3D c0Dir2 = (c0Dir.Length == 0) ? new Vector3D(1, 0, 0) : c0Dir;
                    DIM_3D dIM_3D = new DIM_3D(p0, p1, beamSecWidth, 1, c0Dir2, false);
                    // The flag lets the clearing step at the top of the next call find and remove
                    // this dimension.
                    dIM_3D.IsforColumn = true;
                    dIM_3Ds.Add(dIM_3D);
                    foreach (var element2 in dIM_3D.V3Ds)
                    {
                        SortViewPort.Children.Add(element2);
                    }

                    foreach (var element2 in dIM_3D.T_V3Ds)
                    {
                        SortViewPort.Children.Add(element2);
                    }
                }
            }
        }
        /// <summary>
        /// Loads the entry chosen in lstsPDFs_Old. Clearing the selection only blanks the image and
        /// leaves the 3D scene unchanged.
        /// </summary>
        private void LstsPDFs_Old_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sPDF_Old = (SPDF)lstsPDFs_Old.SelectedItem;
            if (sPDF_Old == null)
            {
                imgPDF_Old.Source = null;
            }
            else
            {
                String ISOSource = ""; String ISOType = ""; string oriRest = ""; String filepdf_Old = "";
                bool isC2ISO = false; bool isSYSTEM = false; bool isMulti = false;
                // The ref outputs are copied onto the SPDF right after this call, so later steps
                // read them from the object.
                sPDF_Old.GetAttributsforsPDFViewer(ref ISOSource, ref ISOType, ref filepdf_Old, ref oriRest, ref isC2ISO, ref isSYSTEM, ref isMulti);
                sPDF_Old.IsC2ISO = isC2ISO; sPDF_Old.IsSystemsPDF = isSYSTEM; sPDF_Old.ORIREST = oriRest; sPDF_Old.IsISOSourceforMultiple = isMulti;
                // The form's north direction overrides the entry's own value before any geometry
                // is built.
                if (sPDF_Old.NorthDir != NorthDir) sPDF_Old.NorthDir = NorthDir;



                // Design-vs-design compares models generated from ISO sources; every other mode
                // parses the entry's report file instead.
                if (sPDFViewMode == sPDFViewModes.DesignVSDesign)
                {
                    if (sPDF_Old.IsWithISOSource)
                    {
                        // The generator receives the form's REST_MAPP_TBLs and USER_REST_TBLs, so
                        // those tables must already be loaded when this runs.
                        sPDF_Old.sGenM = new RalleTro.S_GenM.SGenM(sPDF_Old.NorthDir)
                        {
                            ISOSource = ISOSource,
                            ISOTYPE = ISOType,
                            FILE_ID = sPDF_Old.FILE_ID,
                            REST_MAPP_TBLs = REST_MAPP_TBLs,
                            USER_REST_TBLs = USER_REST_TBLs
                        };

                        sPDF_Old.sGenM.Process(sPDF_Old.ORIREST, sPDF_Old.FILE_ID);
                        // For a single ISO source, the entry's VBox takes the generator's box. For
                        // several sources, the existing VBox is passed to the generator instead.
                        if (sPDF_Old.IsISOSourceforMultiple == false)
                        {
                            sPDF_Old.VBox.Update(sPDF_Old.sGenM.VBox);
                        }
                        else
                        {
                            sPDF_Old.sGenM.RemoveOutofVBox(sPDF_Old.VBox);

                        }

                    }
                    else
                    {
                        // Without an ISO source the comparison list is hidden and the label says
                        // why. Elements are still created below from whatever the entry holds.
                        lstComparison.Visibility = System.Windows.Visibility.Hidden;
                        lblComparison.Visibility = System.Windows.Visibility.Visible;
                        lblComparison.Text = "No 3D CAD data is available for the old revision";
                    }
                    PlotTools.Create_Elements3D_sGenM(sPDF_Old, sPDF_Old.IsLatest, sPDF_Old.IsStressed, 1);

                }
                else
                {
                    // An empty report path leaves sPDF_Old.sReport as it was.
                    if (filepdf_Old != "")
                    {
                        bool isCiiAvailble = false;
                        sPDF_Old.sReport = new SReport(sPDF_Old.NorthDir);
                        // Process sets isCiiAvailble; false means the report carried no 3D
                        // coordinate data, and the entry is downgraded.
                        sPDF_Old.sReport.Process(filepdf_Old, sPDF_Old.Name_sPDF2, sPDF_Old.FILE_ID, ref isCiiAvailble, false);
                        sPDF_Old.sReport.NODES_Continued = sPDF_Old.NODES_Continued;
                        if (isCiiAvailble == false)
                        {
                            //No 3D data exists
                            sPDF_Old.DownGrade();
                        }
                        if (sPDF_Old.Name_sPDF == "0001-SYSTEM-001_R0.SPDF")
                        {
                            foreach (var item in sPDF_Old.sReport.CII_COOR_TBLs)
                            {
                                item.COOR_X = item.COOR_X - 500;
                            }
                            CII_COOR_TBL n740 = sPDF_Old.sReport.CII_COOR_TBLs.First(r => r.COOR_NODE == 740);
                            n740.COOR_X = n740.COOR_X + 500;

                            CII_EL_TBL cII = sPDF_Old.sReport.CII_EL_TBLs.First(r => r.EL_FROM == 730 && r.EL_TO == 740);
                            cII.EL_DX = 939;
                        }
                        else if (sPDF_Old.Name_sPDF == "0001-SYSTEM-001_R1.SPDF")
                        {
                            foreach (var item in sPDF_Old.sReport.CII_COOR_TBLs)
                            {
                                item.COOR_X = item.COOR_X - 250;
                            }
                            CII_COOR_TBL n740 = sPDF_Old.sReport.CII_COOR_TBLs.First(r => r.COOR_NODE == 740);
                            n740.COOR_X = n740.COOR_X + 250;

                            CII_EL_TBL cII = sPDF_Old.sReport.CII_EL_TBLs.First(r => r.EL_FROM == 730 && r.EL_TO == 740);
                            cII.EL_DX = 689;
                        }
                    }

                }


                // Runs for every non-null selection in any mode. It then redraws, resets the
                // camera to the default position looking along (-1,-1,-1) with +Y up, and fits the
                // view.
                SPDF.Loadpdf(imgPDF_Old, sPDF_Old.Path_sPDF,
                    chkViewC2ISO.IsChecked.Value, sPDF_Old.IsC2ISO, sPDF_Old.IsWithDesignISO);
                ShowPlot();
                MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0));
                ZoomAll(1);
            }

        }
        /// <summary>
        /// Keeps the second list's column widths equal to the first list's whenever the group
        /// resizes.
        /// </summary>
        private void GrpsPDFs_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            colWidth_List2.Width = colWidth_List1.Width;
            colWidth_ISO2.Width = colWidth_ISO1.Width;
        }
        private void Zborder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void Zborder_Old_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void TxtSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // && binds before ||, so retrieval runs on Return or whenever the sender is null, even
            // when e is also null.
            if (e != null && e.Key == Key.Return || sender == null)
            {
                cmdRetrieve_Click(null, null);
            }
        }

        /// <summary>
        /// Every selection change in the search box reruns retrieval.
        /// </summary>
        private void txtSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmdRetrieve_Click(null, null);
        }

        private void MnuDB_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The recreate item follows mnuDB's enabled state; nothing changes while mnuRecreateDB
            // is still null.
            if (mnuDB.IsEnabled == false && mnuRecreateDB != null)
            {
                mnuRecreateDB.IsEnabled = false;
            }
            else if (mnuRecreateDB != null)
            {
                mnuRecreateDB.IsEnabled = mnuDB.IsEnabled;
            }
        }

        /// <summary>
        /// Each tick toggles meshNodePointer3D so that it blinks. In every mode the pointer is
        /// removed and the timer stops once a needed selection is gone. StressVSIFC and StressVSNEW
        /// also need a stress entry and an IFC or NEW entry.
        /// </summary>
        private void timerforNodePointer_Tick(object sender, EventArgs e)
        {

            if (sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                if (lstsPDFs_IFC.SelectedItem == null || lstsPDFs_Stress.SelectedItem == null || lstComparison.SelectedItem == null)
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                    timerforNodePointer.Stop(); return;
                }

                // Toggle: if the pointer is present it is removed from both viewports; if absent
                // it is added to SortViewPort only.
                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else SortViewPort.Children.Add(meshNodePointer3D);
            }
            else if (sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                if (lstsPDFs_NEW.SelectedItem == null || lstsPDFs_Stress.SelectedItem == null || lstComparison.SelectedItem == null)
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                    timerforNodePointer.Stop(); return;
                }

                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else SortViewPort.Children.Add(meshNodePointer3D);

            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSStress)
            {
                if (lstsPDFs.SelectedItem == null || lstComparison.SelectedItem == null)
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                    timerforNodePointer.Stop(); return;
                }

                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else SortViewPort.Children.Add(meshNodePointer3D);

            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSDesign)
            {
                if (lstsPDFs.SelectedItem == null || lstComparison.SelectedItem == null)
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                    timerforNodePointer.Stop(); return;
                }

                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else SortViewPort.Children.Add(meshNodePointer3D);

            }
            else if (sPDFViewMode == sPDFViewModes.StressVSStress)
            {
                if (lstsPDFs.SelectedItem == null || lstComparison.SelectedItem == null)
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                    timerforNodePointer.Stop(); return;
                }

                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else SortViewPort.Children.Add(meshNodePointer3D);
            }
            else
            {
                // Any other view mode shows no pointer, so the timer stops on its first tick.
                MainViewPort.Children.Remove(meshNodePointer3D);
                SortViewPort.Children.Remove(meshNodePointer3D);
                timerforNodePointer.Stop(); return;
            }
        }

        /// <summary>
        /// Holds a batch back until it stops growing, so files that arrive in bursts are read
        /// together in one dialog rather than one at a time.
        /// </summary>
        private void timerforsPDFPendingCheck_Tick(object sender, EventArgs e)
        {
            // Proceeds only when items are pending, their total equals the count stored on the
            // previous tick, and no update is running; otherwise the current total is stored. For
            // example, 3 pending stores 3; if still 3 on the next tick the batch runs, but if it
            // is 5, then 5 is stored and the wait starts again.
            if ((sPDFs_Pending1.Count + sPDFs_Pending2.Count + sPDFs_Pending3.Count) != 0 &&
            pending_spdf_count == (sPDFs_Pending1.Count + sPDFs_Pending2.Count + sPDFs_Pending3.Count) && isPendingsPDFUpdateInprogress == false)
            {
                bool isFirstDB = false;

                List<SPDF_PENDING> sPDFs_Pendings = new List<SPDF_PENDING>();
                sPDFs_Pendings.AddRange(sPDFs_Pending1);
                sPDFs_Pendings.AddRange(sPDFs_Pending2);
                sPDFs_Pendings.AddRange(sPDFs_Pending3);

                // isFirstDB is true only when every pending item is AddedOrChanged.
                if (sPDFs_Pendings.Where(r => r.ChangeType != ChangeTypes.AddedOrChanged).Count() == 0)
                    isFirstDB = true; // No record in the Db
                // The queues and the stored count are reset before the dialog opens, so changes
                // that arrive during processing form a new batch.
                sPDFs_Pending1.Clear();
                sPDFs_Pending2.Clear();
                sPDFs_Pending3.Clear();
                pending_spdf_count = 0;

                // Keeps later ticks from starting a second batch until the modal dialog closes and
                // the flag is cleared.
                isPendingsPDFUpdateInprogress = true;
                FrmReadingsPDFs frmProgressbars = new FrmReadingsPDFs(NorthDir, EL_PRITERO.UNIT_L, sPDFs, sPDFs_Corrupted,
                    sPDFs_Pendings, sPDFListDB, computerName, isFirstDB);
                frmProgressbars.ShowDialog();

                // Entries the dialog marked as corrupted are archived.
                if (sPDFs_Corrupted.Count() > 0)
                {
                    ArchiveCurrupedsPDFs(sPDFs_Corrupted);
                }

                isPendingsPDFUpdateInprogress = false;

                // The menus are updated only when the database exists and reported no unexpected
                // error.
                if (sPDFListDB.DBStatus != DBStatuses.NotExists && sPDFListDB.DBStatus != DBStatuses.UnexpectedError)
                {
                    mnuDB.IsEnabled = true;
                    // When record counts match, the DB menu turns black and the Retrieve button
                    // red. A mismatch flips these colours and sets the "to be updated" tooltip.
                    if (sPDFListDB.IsRecordCountMatches)
                    {
                        mnuDB.Foreground = System.Windows.Media.Brushes.Black;
                        mnuDB.ToolTip = "";
                        cmdRetrieve.Foreground = System.Windows.Media.Brushes.Red;
                        //Check NorthDir of all db sPDFs
                        int c1 = sPDFs.Where(r => r.NorthDir == "-X").Count();
                        // The majority north direction among loaded entries becomes
                        // EL_PRITERO.NorthDir, and a tie gives -X. For example, 4 entries with -X
                        // and 6 with -Z select -Z.
                        int c2 = sPDFs.Where(r => r.NorthDir == "-Z").Count();
                        if (c2 > c1) EL_PRITERO.NorthDir = "-Z";
                        else EL_PRITERO.NorthDir = "-X";
                        // The product is positive only when both directions occur. Then the
                        // entries whose NorthDir differs from the form's NorthDir are listed in a
                        // warning, sorted by Name_sPDF2, and reassigned to it.
                        if (c1 * c2 > 0)
                        {
                            var sPDFs2 = sPDFs.Where(r => r.NorthDir != NorthDir).OrderBy(r => r.Name_sPDF2);
                            string msg = "sPDFs have various north directions.\r\n"
                                + "[" + NorthDir + "] will be used.";
                            msg += "\r\nFor following sPDFs, [" + NorthDir + "] will be considered as north against their original value.";
                            msg += "\r\n" + string.Join("\r\n", sPDFs2.Select(r => r.Name_sPDF2));
                            MessageBox.Show(msg, "Warning",
                       System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            foreach (var element in sPDFs2)
                            {
                                element.NorthDir = NorthDir;
                            }
                        }


                    }
                    else
                    {
                        mnuDB.Foreground = System.Windows.Media.Brushes.Red;
                        mnuDB.ToolTip = "Database is to be updated.";
                        cmdRetrieve.Foreground = System.Windows.Media.Brushes.Black;
                    }

                }

                // The watchers restart on the DB folder and its OLD and NEW subfolders whatever
                // the DB status check found.
                watch1_Start(sPDFListDB.DBFolderPath);
                watch2_Start(System.IO.Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
                watch3_Start(System.IO.Path.Combine(sPDFListDB.DBFolderPath, "NEW"));
                // C2ISO extraction is enabled only when at least one entry has LEVEL "4".
                if (sPDFs.Where(r => r.LEVEL == "4").Count() > 0) mnuExtractC2ISOs.IsEnabled = true;
                else mnuExtractC2ISOs.IsEnabled = false;

            }
            else pending_spdf_count = (sPDFs_Pending1.Count + sPDFs_Pending2.Count + sPDFs_Pending3.Count);
        }
    }
}
