/*
 * Builds the combined visual-check model from the loaded sPDF list and refreshes both this window
 * and the plot window to show it. Each sPDF that has an ISO source is run through its own SGenM.
 * Its CII tables are then cloned into the shared sReport, with every node and ID shifted into a
 * numbering block reserved for its FILE_ID. Continued-node strings, match flags and file
 * references are then derived from the merged tables. The plot view, lists, combo boxes and menu
 * states are updated last. A separate handler clears a sheet's ISO source, and a helper places the
 * dummy-calc spreadsheet templates under the user's Documents folder.
 */
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static RalleTro.Tools.DISPLACEMENTS_TBL;

using Microsoft.WindowsAPICodePack.Dialogs;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Controls.Primitives;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Expects sPDFs to be loaded already, and expects sReport's CII tables not to hold this
        /// set yet, since rows are only appended here and never cleared first.
        /// </summary>
        private void ProcessforOpensPDFVisulCheck()
        {
            // Any existing drawing-folder watcher is disposed first, so repeated calls keep a
            // single watcher; a new one starts only when the configured folder is set and exists.
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (config_SReport.DFOLDER_DWG != "" && System.IO.Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            // The sPDF watcher follows the folder of the first sheet in the list, so it assumes
            // all sheets share that folder.
            if (sPDFs.Count > 0) Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

            int maxNODE = 0;
            // Each sheet gets the display flags, but only sheets with an ISO source get an SGenM.
            // Those sheets also add to maxNODE, the largest coordinate node number across all
            // generated models.
            foreach (SPDF r in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                r.NorthDir = NorthDir;  //右側地域と合わせるゆえ
                r.Company = MyLicense.Company.ToString();
                r.LEVEL = "2";
                r.IsStressed = true;
                r.IsVisulCheck = true;                

                if (!r.IsWithISOSource) continue; //*.pcfもしくは*.idfの入力がなければ、

                // The restraint mapping and user restraint tables are passed as the same instances
                // to every SGenM.
                r.sGenM = new RalleTro.S_GenM.SGenM(r.NorthDir) { ISOSource = r.ISOSource, ISOTYPE = r.ISOTYPE, LINE_AREA = r.LINE_AREA, LINE_NO = r.LINE_NO, FILE_ID = r.FILE_ID, REST_MAPP_TBLs = REST_MAPP_TBLs, USER_REST_TBLs = USER_REST_TBLs };
                r.sGenM.Process(r.ORIREST, r.FILE_ID);
                string LINE_PIPESPEC = r.sGenM.LINE_PIPESPEC;
                // When the pipe spec read from the ISO source differs from the sheet's LINE_CLASS,
                // the line number is rebuilt from it and the sheet is flagged for saving.
                if (r.LINE_CLASS != LINE_PIPESPEC)
                {
                    r.LINE_NO5 = SPDF.GetLINENO5(r.LINE_AREA, r.LINE_NO, LINE_PIPESPEC, r.LINE_NPS);

                    r.IsTobeUpdated = true;
                }

                if (r.sGenM.CII_COOR_TBLs.Count() > 0) maxNODE = Math.Max(maxNODE, r.sGenM.CII_COOR_TBLs.Max(r1 => r1.COOR_NODE));
            }
            // fid is maxNODE rounded up to the next multiple of 1000 and is always larger than it.
            // For example, maxNODE 2350 gives fid 3000, and 3000 gives 4000. A sheet's numbers are
            // shifted by FILE_ID * fid, so with fid 3000, node 150 of FILE_ID 2 becomes 6150 and
            // cannot collide with another file's nodes.
            int fid = ((maxNODE / 1000) + 1) * 1000;

            // Rows are cloned before shifting so the per-sheet SGenM tables keep their local
            // numbering for later lookups.
            foreach (var t in sPDFs.Where(r => r.sGenM != null))
            {
                foreach (var r in t.sGenM.CII_EL_TBLs)
                {
                    sReport.CII_EL_TBLs.Add(r.Clone());
                    sReport.CII_EL_TBLs.Last().EL_REF_FID = t.FILE_ID;
                    sReport.CII_EL_TBLs.Last().EL_REF_LINENO = t.LINE_NO;
                    // Every node-like field is offset by the same amount, so links between
                    // elements, bends, SIFs, restraints and coordinates stay consistent after the
                    // merge.
                    sReport.CII_EL_TBLs.Last().EL_REF_SORT += t.FILE_ID * fid;
                    sReport.CII_EL_TBLs.Last().EL_ID += t.FILE_ID * fid;
                    sReport.CII_EL_TBLs.Last().EL_FROM += t.FILE_ID * fid;
                    sReport.CII_EL_TBLs.Last().EL_TO += t.FILE_ID * fid;
                    // The auxiliary references are shifted only when non-zero, because 0 here
                    // means no reference and must stay 0.
                    if (sReport.CII_EL_TBLs.Last().EL_BENDAUX != 0) sReport.CII_EL_TBLs.Last().EL_BENDAUX += t.FILE_ID * fid;
                    if (sReport.CII_EL_TBLs.Last().EL_INTERSAUX != 0) sReport.CII_EL_TBLs.Last().EL_INTERSAUX += t.FILE_ID * fid;
                    if (sReport.CII_EL_TBLs.Last().EL_RBAUX != 0) sReport.CII_EL_TBLs.Last().EL_RBAUX += t.FILE_ID * fid;
                    if (sReport.CII_EL_TBLs.Last().EL_REDAUX != 0) sReport.CII_EL_TBLs.Last().EL_REDAUX += t.FILE_ID * fid;
                    if (sReport.CII_EL_TBLs.Last().EL_RESAUX != 0) sReport.CII_EL_TBLs.Last().EL_RESAUX += t.FILE_ID * fid;
                    sReport.CII_EL_TBLs.Last().EL_REF_SEGNO += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.CII_BEND_TBLs)
                {
                    sReport.CII_BEND_TBLs.Add(r.Clone());
                    sReport.CII_BEND_TBLs.Last().BEND_FID = t.FILE_ID;
                    sReport.CII_BEND_TBLs.Last().BEND_ID += t.FILE_ID * fid;
                    sReport.CII_BEND_TBLs.Last().BEND_REF_NODE += t.FILE_ID * fid;
                    // A bend node of 0 is left alone for the same reason, so unused bend node
                    // slots do not turn into real node numbers.
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE1 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE1 += t.FILE_ID * fid;
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE2 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE2 += t.FILE_ID * fid;
                    if (sReport.CII_BEND_TBLs.Last().BEND_NODE3 != 0) sReport.CII_BEND_TBLs.Last().BEND_NODE3 += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.CII_SIFS_TBLs)
                {
                    sReport.CII_SIFS_TBLs.Add(r.Clone());
                    sReport.CII_SIFS_TBLs.Last().SIFS_FID = t.FILE_ID;
                    sReport.CII_SIFS_TBLs.Last().SIFS_ID += t.FILE_ID * fid;
                    sReport.CII_SIFS_TBLs.Last().SIFS_REF_NODE += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.CII_RIGID_TBLs)
                {
                    sReport.CII_RIGID_TBLs.Add(r.Clone());
                    sReport.CII_RIGID_TBLs.Last().RIGI_FID = t.FILE_ID;
                    sReport.CII_RIGID_TBLs.Last().RIGI_ID += t.FILE_ID * fid;
                    sReport.CII_RIGID_TBLs.Last().RIGI_REF_NODE += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.CII_REDU_TBLs)
                {
                    sReport.CII_REDU_TBLs.Add(r.Clone());
                    sReport.CII_REDU_TBLs.Last().REDU_FID = t.FILE_ID;
                    sReport.CII_REDU_TBLs.Last().REDU_ID += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.CII_REST_TBLs)
                {
                    sReport.CII_REST_TBLs.Add(r.Clone());
                    sReport.CII_REST_TBLs.Last().REST_FID = t.FILE_ID;
                    sReport.CII_REST_TBLs.Last().REST_ID += t.FILE_ID * fid;
                    sReport.CII_REST_TBLs.Last().REST_NODE += t.FILE_ID * fid;
                    if (sReport.CII_REST_TBLs.Last().REST_CNODE != 0) sReport.CII_REST_TBLs.Last().REST_CNODE += t.FILE_ID * fid;
                    // Only the restraint row with sub-ID 1 at a node receives the joined tags. The
                    // lookup uses the loop variable's unshifted REST_NODE, which matches the
                    // numbering of this sheet's REF_REST_TBLs.
                    if (sReport.CII_REST_TBLs.Last().REST_ID_SUB == 1)
                    {
                        var TAGs = t.sGenM.REF_REST_TBLs.Where(r1 => r1.REST_NODE == r.REST_NODE).Select(r1 => r1.REST_TAG);
                        if (TAGs.Count() > 0)
                        {
                            sReport.CII_REST_TBLs.Last().REST_TAG = String.Join(",", TAGs);
                        }
                    }
                }
                foreach (var r in t.sGenM.CII_COOR_TBLs)
                {
                    sReport.CII_COOR_TBLs.Add(r.Clone());
                    sReport.CII_COOR_TBLs.Last().COOR_FID = t.FILE_ID;
                    sReport.CII_COOR_TBLs.Last().COOR_NODE += t.FILE_ID * fid;
                }
                foreach (var r in t.sGenM.REF_SEGM_TBLs)
                {
                    sReport.PCF_SEGM_TBLs.Add(r.Clone());
                    sReport.PCF_SEGM_TBLs.Last().SEGM_FID = t.FILE_ID;
                    sReport.PCF_SEGM_TBLs.Last().SEGM_ID += t.FILE_ID * fid;
                    // Segment node numbers are shifted by the segment's own method with the same
                    // offset used for the CII tables.
                    sReport.PCF_SEGM_TBLs.Last().IncreaseNodeNumbers(t.FILE_ID * fid);
                }
            }


            //違うfidの間で配管が繋がっているシートは、NODES_Continuedに表示、編集しても表示は0となる。PCF出力後、編集し直せば、0をクリアする仕様。
            List<int> nodes1 = new List<int>();
            List<int> nodes2 = new List<int>();
            // The node lists are filled once from the merged sReport and then filtered per file
            // below.
            sReport.Return_Nodes_Continued(ref nodes1, ref nodes2);
            // A sheet is flagged for update only when its comma-joined continued-node string
            // changes; an empty list gives an empty string.
            foreach (var t in sPDFs.Where(r=>r.sReport!=null))
            {
                List<int> LIST_NODES = new List<int>();
                string LIST_NODES_str = "";
                sReport.Return_Nodes_Continued_For_A_File(nodes1, nodes2, t.FILE_ID, t.sGenM, ref LIST_NODES);
                if (LIST_NODES.Count > 0) LIST_NODES_str = String.Join(",", LIST_NODES.ToArray());
                if(t.NODES_Continued_Str!=LIST_NODES_str)
                {
                    t.NODES_Continued_Str=LIST_NODES_str;
                    t.IsTobeUpdated = true;
                }
            }

            //frmSReportPlotViewを作成、引数「sPDFs」はここで作り終わったSPDFのリスト。
            if (frmSReportPlotView == null)
            {
                // The plot window is created once and reused on later calls, sharing this window's
                // sReport, element list and steel data.
                frmSReportPlotView = new FrmSReportPlotView(sPDFs, this) { sReport = sReport, LstEL = lstEL, StrSteels = StrSteels };
            }

            // A zero-width first column is taken as the list pane in the plot window not being
            // shown, so the list is brought up when there are sheets to show.
            if (frmSReportPlotView.grdDivide1.ColumnDefinitions[0].ActualWidth == 0 && sPDFs.Count > 0)
            {
                ShowsPDFListforPlotWindow();
            }

            // Both list views are sorted by Name_sPDF, while the combo boxes use Name_sPDF2 order.
            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);

            foreach (var t in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                cmbsPDF.Items.Add(t.Name_sPDF2);
                frmSReportPlotView.cmbsPDF.Items.Add(t.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(t.Name_sPDF2);
            }
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
            // The sheet folder is stored in the config and saved, so it can be reused as the
            // default folder.
            if (sPDFs.Count != 0)
            {
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }
            SPDF.UpdateIsISOforMultiple(sPDFs);

            // A sheet counts as matched only when at least one merged element row carries its
            // FILE_ID. Sheets without an ISO source, or whose model produced no elements, are
            // marked unmatched.
            foreach (var r in sPDFs)
            {
                if (sReport.CII_EL_TBLs.Where(r1 => r1.EL_REF_FID == r.FILE_ID).Count() > 0) r.IsMatchwithSReport = true;
                else r.IsMatchwithSReport = false;
            }

            if (frmSReportPlotView != null)
            {
                //相手方の処理へ、伝える
                sReport.REF_FILES_TBLs.Clear();
                foreach (var r in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL() { FILE_ID = r.FILE_ID, FILE_PATH = r.Path_sPDF, sPDF = r });
                }
            }

            // Menus that change the sheet set or shift coordinates are disabled once the combined
            // model exists; the list context actions and shift buttons are enabled instead.
            mnuAppendsPDFs.IsEnabled = false;//2.8.2.1
            mnuResetsPDFMatchingwithSReport.IsEnabled = false;
            mnuCoordiatesShift.IsEnabled = false;
            cmforlstsPDFs_Append.IsEnabled = true;
            cmforlstsPDFs_RemovefromList.IsEnabled = true;
            cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;//2.8.2.3
                frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;//2.8.2.3

                frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            }

            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            tcReport.SelectedIndex = 2;

            cmforlstsPDFs_EditsPDF.IsEnabled = true;//2.8.4.3
            cmforlstsPDFs_EditsPDFAll.IsEnabled = true;//2.8.4.3

            frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;//2.8.4.3

            // The merged coordinates are repositioned for drawing only after all files have been
            // added, so every sheet gets the same shift.
            if (sReport.CII_COOR_TBLs.Count() > 0) CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);

            // The plot is redrawn here only when the stress model has already been roughly
            // shifted; the display checkbox handler is then invoked directly with null arguments
            // to apply its current state.
            if (ShiftStressModel.IsShiftedRoughly && frmSReportPlotView !=null)
            {
                frmSReportPlotView.ShowPlot();
            }
            if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);//6.2.2.0

            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();

            //Columnの幅をサポートやSHOWLIMITに合わすゆえ、2.7.2.0
            AdjustColumnWidthforsPDFName();

            // Display limits are refreshed from the configured axial, lateral and lift-off values
            // in the element length unit.
            DISPLACEMENTS_TBL.UpdateShowLimits(config_SReport.SHOWLIMIT_AXIALDISPLACEMENT, config_SReport.SHOWLIMIT_LATERALDISPLACEMENT, config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT,EL_PRITERO.UNIT_L);
            
        }
        /// <summary>
        /// Context-menu handler that removes the ISO source from the sheet selected in the main
        /// list, after the user confirms. Nothing happens when no sheet is selected or the sheet
        /// has no ISO source.
        /// </summary>
        public void cmforlstsPDFs_Clear_ISOSource_Click(object sender, RoutedEventArgs e)
        {
            if (lstsPDFs.SelectedItem == null) return;
            SPDF r = (SPDF)lstsPDFs.SelectedItem;
            if (!r.IsWithISOSource) return;
            string msg = "Do you want to clear 3D CAD ISO Source (*.pcf/*.idf) from " + r.Name_sPDF + "?";
            if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                r.ClearISOSource();
                if (r.sGenM != null && frmSReportPlotView != null)
                {
                    // The sheet's element and support lines are removed from both viewports before
                    // its SGenM is dropped. If this step were skipped, the drawings would stay on
                    // screen with nothing left to reach them.
                    foreach (var r1 in r.sGenM.EL_3DMs)
                    {
                        frmSReportPlotView.MainViewPort.Children.Remove(r1.L3D);
                        frmSReportPlotView.SortViewPort.Children.Remove(r1.L3D);
                    }

                    foreach (SUPP_PRITERO r1 in r.sGenM.SUPP_3DMs)
                    {
                        foreach (LinesVisual3D r2 in r1.L3Ds)
                        {
                            frmSReportPlotView.MainViewPort.Children.Remove(r2);
                            frmSReportPlotView.SortViewPort.Children.Remove(r2);
                        }
                    }

                    // The SGenM is cleared only when the plot window exists; without it, the model
                    // stays attached to the sheet.
                    r.sGenM = null;
                }

                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            }
        }

        /// <summary>
        /// Copies the metric and imperial dummy-calc templates from the application folder into a
        /// folder under the user's Documents, then points DUMMY_CALC_TBL at the copies.
        /// </summary>
        private void CopyDummyCalcTemplate()
        {
            // Index 0 is the metric template and index 1 the imperial one; the three lists below
            // rely on that order.
            List<string> DUMMYCALC_TEMPLATE_NAMEs = new List<string>() { "TRUNNION SHEET-PIP-METRIC_2026-06-30.xlsx", "TRUNNION SHEET-PIP-IMPERIAL_2026-06-30.xlsx" };

            List<string> DUMMYCALC_TEMPLATE_PATHs = new List<string>() { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DUMMYCALC_TEMPLATE_NAMEs[0]),
                                                                     Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DUMMYCALC_TEMPLATE_NAMEs[1])};

            List<string> newDUMMYCALC_TEMPLATE_PATHs = new List<string>() { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExoStressR", DUMMYCALC_TEMPLATE_NAMEs[0]),
                                                                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExoStressR", DUMMYCALC_TEMPLATE_NAMEs[1])};
            string exoStressFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExoStressR");
            // CreateDirectory does nothing when the folder already exists, so this is safe on
            // every call.
            System.IO.Directory.CreateDirectory(exoStressFolderPath);

            // A copy is made only when the bundled file exists and no copy is there yet. An
            // existing copy is never overwritten, so changes made to it are kept.
            if (File.Exists(DUMMYCALC_TEMPLATE_PATHs[0]) && !File.Exists(newDUMMYCALC_TEMPLATE_PATHs[0]))
            {
                try
                {
                    File.Copy(DUMMYCALC_TEMPLATE_PATHs[0], newDUMMYCALC_TEMPLATE_PATHs[0]);
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_METRIC = newDUMMYCALC_TEMPLATE_PATHs[0];
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // When a copy already exists it is used even if the bundled template is missing.
                // When neither exists, the path is left unchanged.
                if (File.Exists(newDUMMYCALC_TEMPLATE_PATHs[0]))
                {
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_METRIC = newDUMMYCALC_TEMPLATE_PATHs[0];
                }
            }

            // The imperial template follows the same rules as the metric one, setting the imperial
            // path.
            if (File.Exists(DUMMYCALC_TEMPLATE_PATHs[1]) && !File.Exists(newDUMMYCALC_TEMPLATE_PATHs[1]))
            {
                try
                {
                    File.Copy(DUMMYCALC_TEMPLATE_PATHs[1], newDUMMYCALC_TEMPLATE_PATHs[1]);
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_IMPERIAL  = newDUMMYCALC_TEMPLATE_PATHs[1];
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                if (File.Exists(newDUMMYCALC_TEMPLATE_PATHs[1]))
                {
                    DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_IMPERIAL = newDUMMYCALC_TEMPLATE_PATHs[1];
                }
            }
        }
    }
}
