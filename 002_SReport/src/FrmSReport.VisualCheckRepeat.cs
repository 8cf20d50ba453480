/*
 * Prepares the visual check view for a set of loaded sPDFs and handles two related chores:
 * removing a 3D ISO source from one sPDF and installing spreadsheet templates for the user.
 * ProcessforOpensPDFVisulCheck first restarts the folder watchers. It then rebuilds each sPDF's
 * model from its ISO source and merges every model's tables into the shared sReport, offsetting
 * ids and node numbers per file so they do not collide. Next it computes continued nodes per file,
 * creates or refreshes the plot window, fills the lists and combo boxes in both windows, and
 * switches menu states. cmforlstsPDFs_Clear_ISOSource_Click undoes the 3D part for a single sPDF,
 * and CopyDummyCalcTemplate sets static template paths used elsewhere.
 */
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using Colors = System.Windows.Media.Colors;
using Point = System.Windows.Point;

namespace S_Report {
    /// <summary>
    /// FrmSReport.xaml の相互作用ロジック
    /// </summary>
    public partial class FrmSReport : Window {

        /// <summary>
        /// Watchers Started when Visualization Windows is invoked
        /// </summary>
        private void ProcessforOpensPDFVisulCheck() {
            // An existing watcher is disposed before a new one starts, so repeated calls never
            // leave two watchers on the drawing folder; the new one starts only when a non-empty
            // folder path exists on disk.
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (this.config_SReport.DFOLDER_DWG != "" && Directory.Exists(this.config_SReport.DFOLDER_DWG)) {
                Watcher_C2ISO_Start(this.config_SReport.DFOLDER_DWG);
            }

            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            // First() throws on an empty sequence, so sPDFs must hold at least one entry when this
            // method runs.
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

            //register the pdf
            int MaxNode = 0;
            // Ordering by Name_sPDF2 fixes the order in which models are processed, and MaxNode
            // collects the highest COOR_NODE over all files so a common offset block can be sized
            // below.
            foreach (SPDF sPDF_temp in sPDFs.OrderBy(r => r.Name_sPDF2)) {
                sPDF_temp.NorthDir = NorthDir;
                sPDF_temp.Company = MyLicense.Company.ToString();
                sPDF_temp.LEVEL = "2";
                sPDF_temp.IsStressed = true;
                sPDF_temp.IsVisulCheck = true;
                if (sPDF_temp.IsWithISOSource == false) {
                } else {
                    // A fresh model is built for each sPDF that has an ISO source, carrying over
                    // its line identification and the form's restraint mapping tables; entries
                    // without a source keep whatever sGenM they already had.
                    sPDF_temp.sGenM = new SGenM(sPDF_temp.NorthDir) {
                        ISOSource = sPDF_temp.ISOSource,
                        ISOTYPE = sPDF_temp.ISOTYPE,
                        LINE_AREA = sPDF_temp.LINE_AREA,
                        LINE_NO = sPDF_temp.LINE_NO,
                        FILE_ID = sPDF_temp.FILE_ID,
                        REST_MAPP_TBLs=this.REST_MAPP_TBLs,
                        USER_REST_TBLs=this.USER_REST_TBLs
                    };
                    sPDF_temp.sGenM.Process(sPDF_temp.ORIREST, sPDF_temp.FILE_ID);
                    string _LINE_PIPESPEC = sPDF_temp.sGenM.LINE_PIPESPEC;
                    // When the pipe spec found by the model differs from the stored line class,
                    // the combined line number is rebuilt from the new spec and the sPDF is
                    // flagged for saving.
                    if (sPDF_temp.LINE_CLASS != _LINE_PIPESPEC) {
                        sPDF_temp.LINE_NO5 = SPDF.GetLINENO5(sPDF_temp.LINE_AREA, sPDF_temp.LINE_NO, _LINE_PIPESPEC, sPDF_temp.LINE_NPS);
                        sPDF_temp.IsTobeUpdated = true;
                    }
                    if (sPDF_temp.sGenM.CII_COOR_TBLs.Count() > 0) {
                           MaxNode = Math.Max(MaxNode, sPDF_temp.sGenM.CII_COOR_TBLs.Max(r => r.COOR_NODE));
                    }
                }
            }
            // Integer division rounds the highest node up to the next whole thousand, e.g. MaxNode
            // 2350 gives (2 + 1) * 1000 = 3000; MaxNode 0 still gives 1000, so the block is always
            // larger than any node number.
            int Extent = (MaxNode / 1000 + 1) * 1000;

            // Each merged row is a clone whose ids and node references are shifted by FILE_ID *
            // Extent, e.g. FILE_ID 2 with Extent 3000 turns node 10 into 6010, so rows from
            // different files stay distinct inside sReport.
            foreach (SPDF sPDF_temp in sPDFs.Where(r => r.sGenM != null)) {
                foreach (CII_EL_TBL el in sPDF_temp.sGenM.CII_EL_TBLs) {
                    sReport.CII_EL_TBLs.Add(el.Clone());
                    sReport.CII_EL_TBLs.Last().EL_REF_FID = sPDF_temp.FILE_ID;
                    sReport.CII_EL_TBLs.Last().EL_REF_LINENO = sPDF_temp.LINE_NO;
                    sReport.CII_EL_TBLs.Last().EL_REF_SORT += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_EL_TBLs.Last().EL_ID += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_EL_TBLs.Last().EL_FROM += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_EL_TBLs.Last().EL_TO += sPDF_temp.FILE_ID * Extent;
                    // Zero in these auxiliary fields means no reference, so they are only shifted
                    // when non-zero, keeping the zero marker intact after the merge.
                    if(sReport.CII_EL_TBLs.Last().EL_BENDAUX!=0) sReport.CII_EL_TBLs.Last().EL_BENDAUX += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_EL_TBLs.Last().EL_INTERSAUX != 0) sReport.CII_EL_TBLs.Last().EL_INTERSAUX += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_EL_TBLs.Last().EL_RBAUX != 0) sReport.CII_EL_TBLs.Last().EL_RBAUX += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_EL_TBLs.Last().EL_REDAUX != 0) sReport.CII_EL_TBLs.Last().EL_REDAUX += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_EL_TBLs.Last().EL_RESAUX != 0) sReport.CII_EL_TBLs.Last().EL_RESAUX += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_EL_TBLs.Last().EL_REF_SEGNO += sPDF_temp.FILE_ID * Extent;
                }

                foreach (CII_BEND_TBL bend in sPDF_temp.sGenM.CII_BEND_TBLs) {
                    sReport.CII_BEND_TBLs.Add(bend.Clone());
                    sReport.CII_BEND_TBLs.Last().BEND_FID = sPDF_temp.FILE_ID;
                    sReport.CII_BEND_TBLs.Last().BEND_ID += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_BEND_TBLs.Last().BEND_REF_NODE += sPDF_temp.FILE_ID * Extent;
                    // As with the element auxiliaries, a zero bend node stays zero because it
                    // marks an unused slot.
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE1 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE1 += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE2 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE2 += sPDF_temp.FILE_ID * Extent;
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE3 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE3 += sPDF_temp.FILE_ID * Extent;
                }

                foreach (CII_SIFS_TBL sif in sPDF_temp.sGenM.CII_SIFS_TBLs) {
                    sReport.CII_SIFS_TBLs.Add(sif.Clone());
                    sReport.CII_SIFS_TBLs.Last().SIFS_FID = sPDF_temp.FILE_ID;
                    sReport.CII_SIFS_TBLs.Last().SIFS_ID += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_SIFS_TBLs.Last().SIFS_REF_NODE += sPDF_temp.FILE_ID * Extent;
                }

                foreach (CII_RIGID_TBL rigi in sPDF_temp.sGenM.CII_RIGID_TBLs) {
                    sReport.CII_RIGID_TBLs.Add(rigi.Clone());
                    sReport.CII_RIGID_TBLs.Last().RIGI_FID = sPDF_temp.FILE_ID;
                    sReport.CII_RIGID_TBLs.Last().RIGI_ID += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_RIGID_TBLs.Last().RIGI_REF_NODE += sPDF_temp.FILE_ID * Extent;
                }

                foreach (CII_REDU_TBL redu in sPDF_temp.sGenM.CII_REDU_TBLs) {
                    sReport.CII_REDU_TBLs.Add(redu.Clone());
                    sReport.CII_REDU_TBLs.Last().REDU_FID = sPDF_temp.FILE_ID;
                    sReport.CII_REDU_TBLs.Last().REDU_ID += sPDF_temp.FILE_ID * Extent;
                }

                foreach (CII_REST_TBL r1 in sPDF_temp.sGenM.CII_REST_TBLs) {
                    sReport.CII_REST_TBLs.Add(r1.Clone());
                    sReport.CII_REST_TBLs.Last().REST_FID = sPDF_temp.FILE_ID;
                    sReport.CII_REST_TBLs.Last().REST_ID += sPDF_temp.FILE_ID * Extent;
                    sReport.CII_REST_TBLs.Last().REST_NODE += sPDF_temp.FILE_ID * Extent;
                    // The connected node is shifted only when set, so a restraint with no
                    // connected node keeps zero.
                    if (sReport.CII_REST_TBLs.Last().REST_CNODE != 0) sReport.CII_REST_TBLs.Last().REST_CNODE += sPDF_temp.FILE_ID * Extent;

                    // update REST_TAG by REF_REST_TBLs
                    if (sReport.CII_REST_TBLs.Last().REST_ID_SUB == 1) {
                        IEnumerable<string> tagnames = sPDF_temp.sGenM.REF_REST_TBLs.Where(r => r.REST_NODE == r1.REST_NODE).Select(r => r.REST_TAG);
                        if (tagnames.Count() > 0) {
                            sReport.CII_REST_TBLs.Last().REST_TAG = string.Join(",", tagnames);
                        }
                    }
                }

                foreach (CII_COOR_TBL coord in sPDF_temp.sGenM.CII_COOR_TBLs) {
                    sReport.CII_COOR_TBLs.Add(coord.Clone());
                    sReport.CII_COOR_TBLs.Last().COOR_FID = sPDF_temp.FILE_ID;
                    sReport.CII_COOR_TBLs.Last().COOR_NODE += sPDF_temp.FILE_ID * Extent;
                }

                foreach (REF_SEGM_TBL pcf_sm in sPDF_temp.sGenM.REF_SEGM_TBLs) {
                    sReport.PCF_SEGM_TBLs.Add(pcf_sm.Clone());
                    sReport.PCF_SEGM_TBLs.Last().SEGM_FID = sPDF_temp.FILE_ID;
                    sReport.PCF_SEGM_TBLs.Last().SEGM_ID += sPDF_temp.FILE_ID * Extent;
                    // Segment rows also carry node numbers inside, which IncreaseNodeNumbers
                    // shifts by the same per-file offset.
                    sReport.PCF_SEGM_TBLs.Last().IncreaseNodeNumbers(sPDF_temp.FILE_ID * Extent);
                }
            }


            //return nodenumbers in sReport.CII_EL_TBLs sorted by Line ID
            List<int> from_nodes = new List<int>(), to_nodes = new List<int>();
            // The from and to node lists come from the merged sReport, so they hold shifted
            // numbers; they are then passed into the per-file lookup below.
            sReport.Return_Nodes_Continued(ref from_nodes, ref to_nodes);

            // For each sPDF, the continued node list is rebuilt as a comma-separated string and
            // compared with the stored one; only a change marks the sPDF for saving, and an empty
            // result is stored as an empty string.
            foreach (SPDF sPDF_temp in sPDFs.Where(r=>r.sReport!=null)) {
                List<int> nodenumbers_Return = new List<int>();
                string nodenumbers_str = "";
                sReport.Return_Nodes_Continued_For_A_File(from_nodes,to_nodes,sPDF_temp.FILE_ID,sPDF_temp.sGenM,ref nodenumbers_Return);
                if (nodenumbers_Return.Count > 0) nodenumbers_str = string.Join(",", nodenumbers_Return.ToArray());
                if (nodenumbers_str != sPDF_temp.NODES_Continued_Str) {
                    sPDF_temp.NODES_Continued_Str = nodenumbers_str;
                    sPDF_temp.IsTobeUpdated = true;
                }
            }

            // The plot window is created once and reused on later calls, sharing the same sPDF
            // list, sReport and steel data with this form.
            if (frmSReportPlotView == null) {
                frmSReportPlotView = new FrmSReportPlotView(sPDFs, this) {
                    sReport = sReport,
                    LstEL = lstEL,
                    StrSteels = StrSteels
                };
            }

            // A zero-width first column in the plot window's divider means its sPDF list is
            // collapsed, so it is opened whenever there are sPDFs to show.
            if (frmSReportPlotView.grdDivide1.ColumnDefinitions[0].ActualWidth == 0d && sPDFs.Count > 0) {
                this.ShowsPDFListforPlotWindow();
            }

            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);

            // Items are appended without clearing, so the three combo boxes get one more name per
            // sPDF on each call; UpdateComboBoxforsPDFs then runs on all three.
            foreach (SPDF sPDF_temp in sPDFs.OrderBy(r => r.Name_sPDF2)) {
                this.cmbsPDF.Items.Add(sPDF_temp.Name_sPDF2);
                frmSReportPlotView.cmbsPDF.Items.Add(sPDF_temp.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(sPDF_temp.Name_sPDF2);
            }

            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);

            // The folder of the first sPDF is remembered and saved to the configuration as the
            // default sPDF folder.
            if (sPDFs.Count != 0) {
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }

            SPDF.UpdateIsISOforMultiple(this.sPDFs);
            // An sPDF counts as matched with the report when at least one merged element row
            // carries its FILE_ID.
            foreach (SPDF r in sPDFs) {
                if (sReport.CII_EL_TBLs.Where(r2 => r2.EL_REF_FID == r.FILE_ID).Count() > 0) r.IsMatchwithSReport = true;
                else r.IsMatchwithSReport = false;
            }

            if (frmSReportPlotView != null) {
                // The file reference table is rebuilt from scratch, so it lists exactly the
                // current sPDFs with their ids and paths.
                sReport.REF_FILES_TBLs.Clear();
                foreach (var v in sPDFs) {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL {
                        FILE_ID = v.FILE_ID,
                        FILE_PATH = v.Path_sPDF,
                        sPDF = v
                    });
                }
            }

            // Appending, resetting the matching and shifting coordinates from the menu are
            // disabled from here, while list and plot window context actions for appending,
            // removing, clearing references and editing are enabled.
            mnuAppendsPDFs.IsEnabled = false;
            mnuResetsPDFMatchingwithSReport.IsEnabled = false;
            mnuCoordiatesShift.IsEnabled = false;
            cmforlstsPDFs_Append.IsEnabled = true;
            this.cmforlstsPDFs_RemovefromList.IsEnabled = true;
            this.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            if (frmSReportPlotView != null) {
                frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;
                frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            }
            this.cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data"; // Upgraded with CAESAR II Model (*.C2)
            tcReport.SelectedIndex = 2;
            cmforlstsPDFs_EditsPDF.IsEnabled =true;
            this.cmforlstsPDFs_EditsPDFAll.IsEnabled = true;
            frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;

            // Coordinates are shifted for display only when the merged report holds any, since the
            // shift works on the whole coordinate table.
            if (sReport.CII_COOR_TBLs.Count() > 0) CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);

            //Reset Plotting after coordinates shifted by Shifter
            if (ShiftStressModel.IsShiftedRoughly && frmSReportPlotView != null) {
                // The plot is redrawn only when the shifter has already moved the model roughly;
                // otherwise the display toggle below refreshes the view.
                frmSReportPlotView.ShowPlot();
            }
            if (this.frmSReportPlotView != null)
                this.frmSReportPlotView.chkViewSDisplay_Click(null, null);
            this.lstsPDFs.Items.Refresh();
            if (this.frmSReportPlotView != null)
                this.frmSReportPlotView.lstsPDFs.Items.Refresh();

            //Adjust Column Width of sPDF Name
            AdjustColumnWidthforsPDFName();

            // Display limits for axial, lateral and lift-off displacement come from the
            // configuration in the element length unit, so they follow any change made there.
            DISPLACEMENTS_TBL.UpdateShowLimits(this.config_SReport.SHOWLIMIT_AXIALDISPLACEMENT, this.config_SReport.SHOWLIMIT_LATERALDISPLACEMENT, this.config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT, EL_PRITERO.UNIT_L);
        }

        /// <summary>
        /// Acts only on a selected sPDF that has an ISO source, and only after the user confirms
        /// with OK.
        /// </summary>
        public void cmforlstsPDFs_Clear_ISOSource_Click(object sender, RoutedEventArgs e) {
            if (lstsPDFs.SelectedItem == null) return;
            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;
            if (sPDF.IsWithISOSource == false) return;

            string message_Text = $"Do you want to clear 3D CAD ISO Source (*.pcf/*.idf) from {sPDF.Name_sPDF}?";
            if (MessageBox.Show(message_Text, "Confirmation", System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                sPDF.ClearISOSource();
                // The model's pipe lines and support lines are removed from both the main and the
                // sorted viewport before sGenM is set to null, since no reference to them would
                // remain afterwards to remove them later.
                if (sPDF.sGenM != null && frmSReportPlotView != null) {
                    foreach (EL_PRITERO el_pritero in sPDF.sGenM.EL_3DMs) {
                        frmSReportPlotView.MainViewPort.Children.Remove(el_pritero.L3D);
                        frmSReportPlotView.SortViewPort.Children.Remove(el_pritero.L3D);
                    }
                    foreach (SUPP_PRITERO supp_pritero in sPDF.sGenM.SUPP_3DMs) {
                        foreach (LinesVisual3D lvisual in supp_pritero.L3Ds) {
                            frmSReportPlotView.MainViewPort.Children.Remove(lvisual);
                            frmSReportPlotView.SortViewPort.Children.Remove(lvisual);
                        }
                    }
                    sPDF.sGenM = null;
                }
                // Both lists are refreshed so the cleared source shows in this form and in the
                // plot window.
                lstsPDFs.Items.Refresh();
                if (this.frmSReportPlotView != null) this.frmSReportPlotView.lstsPDFs.Items.Refresh();
            }
        }

        /// <summary>
        /// Copies the metric and imperial templates from the application folder into a folder under
        /// the user's Documents and points the static template paths at the copies. The two are
        /// handled independently, so one can be copied while the other is already present.
        /// </summary>
        private void CopyDummyCalcTemplate() {
            List<string> available_filenames = new List<string>() { "TRUNNION SHEET-PIP-METRIC_2026-06-30.xlsx", "TRUNNION SHEET-PIP-IMPERIAL_2026-06-30.xlsx" };
            List<string> original_Paths = new List<string>() { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, available_filenames[0])
                , Path.Combine(AppDomain.CurrentDomain.BaseDirectory, available_filenames[1])};
            List<string> destination_Paths = new List<string> {
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"ExoStressR",available_filenames[0])
                , Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"ExoStressR",available_filenames[1])
            };
            string destination_Dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "ExoStressR");
            // CreateDirectory does nothing when the folder already exists, so the copies below
            // always have a target folder.
            Directory.CreateDirectory(destination_Dir);

            //Both DummyCalc files can be updatable one by one
            if (System.IO.File.Exists(original_Paths[0]) && !System.IO.File.Exists(destination_Paths[0])) {
                try {
                    System.IO.File.Copy(original_Paths[0], destination_Paths[0]);
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_METRIC = destination_Paths[0];
                } catch (Exception exc) {
                    MessageBox.Show(exc.Message);
                }
            } else {
                // When a copy already exists, or the source is missing, the path is set only if
                // the destination file is actually there.
                if (System.IO.File.Exists(destination_Paths[0])) {
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_METRIC = destination_Paths[0];
                }
            }
            // The imperial template follows the same rules as the metric one, and a failure here
            // does not affect the metric path already set.
            if (System.IO.File.Exists(original_Paths[1]) && !System.IO.File.Exists(destination_Paths[1])) {
                try {
                    System.IO.File.Copy(original_Paths[1], destination_Paths[1]);
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_IMPERIAL = destination_Paths[1];
                } catch (Exception exc) {
                    MessageBox.Show(exc.Message);
                }
            } else {
                if (System.IO.File.Exists(destination_Paths[1])) {
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_IMPERIAL = destination_Paths[1];
                }
            }
        }
    }
}
