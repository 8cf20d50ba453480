/*
 * Loads a freshly opened set of sPDFs into the report window, links each one to the current stress
 * report, and sets up both the main window and the plot view for working with them. The one method
 * starts by restarting the folder watchers and filling the lists and combo boxes. It then builds
 * an SGenM for each sPDF that has an ISO source, and an SReport for every sPDF from its stored
 * SREPORT attribute. Next it resolves a unit mismatch with the C2 report, carries user restraint
 * notes forward, and re-matches FILE_IDs. It ends by roughly shifting the stress model toward the
 * 3D coordinates, when nothing is linked yet, and refreshing the element list against the optional
 * project spec database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using RalleTro.Extensions;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Tools;
using RalleTro.S_GenM;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace S_Report
{
    public partial class FrmSReport : System.Windows.Window
    {
        #region SPDFs
        /// <summary>
        /// The unit argument is the unit system of the C2 report; it is compared with
        /// EL_PRITERO.UNIT_L, and the master unit is adopted in every path through the unit check
        /// further down.
        /// </summary>
        private void ProcessforOpensPDFs(Unit_Ls unit_L_MasterSReport)
        {
            // Any running watcher is disposed before a new one starts, so reopening sPDFs never
            // leaves two watchers on the same folder.
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();


            // The C2ISO watcher starts only when the drawing folder is set and exists; otherwise
            // it stays disposed.
            if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }

            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            // The sPDF watcher follows the folder of the first sPDF in the list, so every opened
            // sPDF is expected to share that folder.
            Watcher_sPDF_Start(System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF));


            // A zero ActualWidth on the first column means the sPDF list pane in the plot view is
            // collapsed, so it is opened only when there is something to show.
            if ((frmSReportPlotView.grdDivide1.ColumnDefinitions[0]).ActualWidth == 0 && sPDFs.Count > 0)
            {
                ShowsPDFListforPlotWindow();
            }
            // Both lists are sorted by Name_sPDF, while the combo boxes below are filled in
            // Name_sPDF2 order.
            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            //
            foreach (SPDF sPDF_ in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                // The window's north direction and the licensed company are stamped on each sPDF
                // before its SGenM is built from NorthDir.
                sPDF_.NorthDir = NorthDir;
                sPDF_.Company = MyLicense.Company.ToString();
                cmbsPDF.Items.Add(sPDF_.Name_sPDF2);
                //
                frmSReportPlotView.cmbsPDF.Items.Add(sPDF_.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(sPDF_.Name_sPDF2);
                //
                if (!sPDF_.IsWithISOSource) continue;
                //
                sPDF_.sGenM = new SGenM(sPDF_.NorthDir)
                {
                    ISOSource = sPDF_.ISOSource,
                    ISOTYPE = sPDF_.ISOTYPE,
                    LINE_AREA = sPDF_.LINE_AREA,
                    LINE_NO = sPDF_.LINE_NO,
                    FILE_ID = sPDF_.FILE_ID,
                    REST_MAPP_TBLs = REST_MAPP_TBLs,
                    USER_REST_TBLs = USER_REST_TBLs
                };
                // The stored ORIREST text is passed only when no restraint mapping table is
                // loaded; with mappings present an empty string is passed instead.
                sPDF_.sGenM.Process(REST_MAPP_TBLs.Count == 0 ? sPDF_.ORIREST : "", sPDF_.FILE_ID);
                // When the pipe spec that SGenM works out differs from the line class stored in
                // the sPDF, the five-part line number is rebuilt with the new spec and the sPDF is
                // flagged for an update.
                if (sPDF_.LINE_CLASS != sPDF_.sGenM.LINE_PIPESPEC)
                {
                    string LINE_PIPESPEC = sPDF_.sGenM.LINE_PIPESPEC;
                    sPDF_.LINE_NO5 = SPDF.GetLINENO5(sPDF_.LINE_AREA, sPDF_.LINE_NO, LINE_PIPESPEC, sPDF_.LINE_NPS);
                    sPDF_.IsTobeUpdated = true;
                }
            }
            // Collects sPDFs whose report processing leaves isRemoved false; these are downgraded
            // and named in the warning shown after the note check.
            List<SPDF> SPDFsTobeRemoved = new List<SPDF>();
            foreach (SPDF sPDF_ in sPDFs)
            {
                // Every sPDF gets a new SReport here, rebuilt from the SREPORT attribute text read
                // into RSTRLINE, so nothing from an earlier load carries over.
                sPDF_.sReport = new SReport(sPDF_.NorthDir);
                AssingConfigs(sPDF_.sReport, config_SReport);
                string RSTRLINE = "";
                sPDF_.GetAttribute(SPDF.KeyValues.SREPORT.ToString(), ref RSTRLINE);
                bool isRemoved = false;
                sPDF_.sReport.Process(RSTRLINE, sPDF_.Name_sPDF2, sPDF_.FILE_ID, ref isRemoved, false);
                if (!isRemoved)
                {
                    sPDF_.DownGrade();
                    SPDFsTobeRemoved.Add(sPDF_);
                }
            }
            //
            if (unit_L_MasterSReport != EL_PRITERO.UNIT_L)
            {
                // On Yes, every sPDF's report is replaced and the sPDF downgraded, which drops its
                // stored stress data; on No, the whole load is undone and the method returns
                // early.
                string mss = string.Format("Selected sPDFs have different unit system [{0}] from C2 Report unit system [{1}].", EL_PRITERO.UNIT_L, unit_L_MasterSReport);
                mss += "\r\nDo you want to remove previous stress data from the sPDFs and to proceed from scratch?";
                MessageBoxResult result = MessageBox.Show(mss, "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    foreach (SPDF sPDF_ in sPDFs)
                    {
                        sPDF_.sReport = new SReport(sPDF_.NorthDir);
                        sPDF_.DownGrade();
                    }
                    // The master unit is adopted in both branches, so EL_PRITERO.UNIT_L always matches
                    // the C2 report after this block.
                    EL_PRITERO.UNIT_L = unit_L_MasterSReport;
                }
                else
                {
                    sPDFs.Clear();
                    cmbsPDF.Items.Clear();
                    frmSReportPlotView.cmbsPDF.Items.Clear();
                    frmSReportPlotView.cmbsPDF2.Items.Clear();
                    if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
                    lstsPDFs.ItemsSource = null;
                    frmSReportPlotView.lstsPDFs.ItemsSource = null;
                    EL_PRITERO.UNIT_L = unit_L_MasterSReport;
                    return;
                }
            }
            //
            List<REST_NOTE_BU_TBL> REST_NOTE_BU_TBLs = new List<REST_NOTE_BU_TBL>();
            // Restraint notes from every sPDF report are merged into one backup table before the
            // user is asked about them.
            IEnumerable<SPDF> SPDFs_ = sPDFs.Where(r => r.sReport != null);
            foreach (SPDF sPDF_ in SPDFs_)
            {
                REST_NOTE_BU_TBL.AppendfromEachSReport(REST_NOTE_BU_TBLs, sPDF_.sReport.REST_NOTE_TBLs);
            }
            // Each distinct load node with a matching backup note yields one line. For example,
            // node 30 with rigid note "A" and spring note "B" gives "30: A,B". A node with several
            // backup rows gives several lines.
            IEnumerable<string> USER_NOTEStrs = from nd in sReport.LOADS_TBLs.Select(r => r.NODE).Distinct()
                                                join REST_NOTE_TBLs_ in REST_NOTE_BU_TBLs
                                                on nd equals REST_NOTE_TBLs_.REST_NODE
                                                orderby nd
                                                select string.Format("{0}: {1},{2}", nd, REST_NOTE_TBLs_.REST_RIGID_USERNOTE, REST_NOTE_TBLs_.REST_SPRING_USERNOTE);
            // The query is deferred, so it runs once here for the count and again for the join in
            // the message.
            if (USER_NOTEStrs.Count() > 0)
            {
                string mss = "Following nodes have User Input Notes.";
                mss += "\r\nAre these notes still valid?";
                mss += "\r\n";
                mss += string.Join("\r\n", USER_NOTEStrs);
                MessageBoxResult result = MessageBox.Show(mss, "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    // The backed-up user notes are written into the master report only when the
                    // user confirms they are still valid.
                    sReport.TableUpgrade_REST_NOTE_TBL_withUserNotes(REST_NOTE_BU_TBLs);
                }
            }
            //
            if (SPDFsTobeRemoved.Count > 0)
            {
                string mss = "There are some sPDFs with errors as follows.";
                mss += "\r\n";
                mss += string.Join("\r\n", SPDFsTobeRemoved.Select(r => r.Name_sPDF2));
                MessageBoxResult messageBoxResult = MessageBox.Show(mss, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
            //
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
            //
            if (sPDFs.Count != 0)
            {
                // The folder of the first sPDF is saved to the configuration as the default sPDF
                // folder.
                config_SReport.DFOLDER_SPDF = System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }
            //
            SPDF.UpdateIsISOforMultiple(sPDFs);
            //
            if (sPDFs.Count > 0)
            {
                // An sPDF counts as already matched when both its SGenM and its SReport hold
                // coordinate rows.
                int isMatched_ = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 && r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).Count();
                bool IsRedo4Match = true;
                if (isMatched_ > 0)
                {
                    string mss_Matched_ = "Some sPDFs already match with C2 elements.";
                    mss_Matched_ += "\r\nClick 'Yes' to keep these matches.";
                    mss_Matched_ += "\r\nClick 'No' to reset these matches per 3D ISO.";
                    MessageBoxResult MR = MessageBox.Show(mss_Matched_, "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    // Yes keeps IsRedo4Match true; only No sets it to false before the FILE_ID
                    // update runs.
                    if (MR == System.Windows.MessageBoxResult.No) IsRedo4Match = false;
                }
                UpdateSReportFILE_ID(IsRedo4Match, true);
            }
            //
            if (frmSReportPlotView != null)
            {
                // The reference file table is rebuilt from scratch, with one row per sPDF carrying
                // its FILE_ID, path and the sPDF object.
                sReport.REF_FILES_TBLs.Clear();
                foreach (SPDF sPDF_ in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL() { FILE_ID = sPDF_.FILE_ID, FILE_PATH = sPDF_.Path_sPDF, sPDF = sPDF_ });
                }
            }
            //
            mnuAppendsPDFs.IsEnabled = true;
            mnuResetsPDFMatchingwithSReport.IsEnabled = true;
            mnuCoordiatesShift.IsEnabled = true;
            cmforlstsPDFs_Append.IsEnabled = true;
            cmforlstsPDFs_RemovefromList.IsEnabled = true;
            cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            //
            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;
                frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            }
            //
            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            //
            tcReport.SelectedIndex = 2;
            //
            cmforlstsPDFs_EditsPDF.IsEnabled = true;
            cmforlstsPDFs_EditsPDFAll.IsEnabled = true;
            frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;
            //
            Show_Changes();
            //
            ShiftStressModel.IsShiftedRoughly = false;
            if (sPDFs != null && sPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                // The rough shift is tried only when no C2 element carries a reference FID other
                // than -1, meaning no element is linked to an sPDF yet.
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).Count() == 0)
                {
                    List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
                    foreach (SPDF sPDF in sPDFs.Where(r => r.sGenM != null))
                    {
                        // Coordinates from all SGenM objects are pooled, so the shift is measured
                        // against the whole 3D set rather than one sPDF.
                        CII_COOR_TBLs.AddRange(sPDF.sGenM.CII_COOR_TBLs);
                    }
                    ShiftStressModel.IsShiftedRoughly = ShiftStressModel.ShiftRoughly(sReport.CII_COOR_TBLs, CII_COOR_TBLs);
                    if (ShiftStressModel.IsShiftedRoughly)
                    {
                        MessageBox.Show("Stress model has been shifted to near the 3D CAD model.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        // After a successful shift the report coordinates are adjusted once more
                        // for display.
                        CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);
                    }
                }
            }
            if (ShiftStressModel.IsShiftedRoughly)
            {
                if (frmSReportPlotView != null)
                {
                    frmSReportPlotView.ShowPlot();
                }
            }
            // Calling the checkbox handler directly reapplies the current display setting to the
            // newly loaded data.
            if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);
            //
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            AdjustColumnWidthforsPDFName();
            //
            if (sReport.EL_3DMs.Count() > 0)
            {
                // The spec database is created on first use and its tables are filled only when
                // the line spec table is empty, so later loads reuse the cached tables.
                if (config_SReport.ISPRJSPECDB.ToBool())
                {
                    if (prjSpecDB_SReport == null)
                    {
                        prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                    }
                    if (prjSpecDB_SReport.S_LINE_SPEC_TBLs.Count() == 0)
                    {
                        prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                    }
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        // Element values are updated from the line and pipe spec tables, with the
                        // area and pipe spec checkboxes choosing which parts are applied.
                        EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                    }
                }
                // Setting ItemsSource to null first makes the list take the collection again, even
                // when the same instance is assigned.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;
                UpdateElementListColumnWidth();
                // An active review is rerun so that it reflects the updated elements.
                if (frmSReportPlotView.IsReviewOn)
                {
                    frmSReportPlotView.mnuReview_Click(null, null);
                }
            }
        }

        #endregion SPDF
    }
}
