/*
 * Prepares the form once sPDF objects have been loaded into sPDFs. It does this in two variants
 * that share the same frame. Both restart the folder watchers, fill the list and combo boxes of
 * this window and of the plot window, and build an SGenM for each sPDF that carries an ISO source.
 * Both also register every sPDF in sReport.REF_FILES_TBLs, set menu states and, when no element of
 * sReport refers to a file yet, try a rough shift of the stress model toward the ISO coordinates.
 * The first variant runs a fresh SReport for every sPDF and may ask the user about units, user
 * notes and existing matches. The second keeps each sPDF's existing report, pushes the ISO pipe
 * spec and continued-node strings into it, and marks changed sPDFs with IsTobeUpdated.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;

namespace S_Report
{
    /// <summary>
    /// FrmSReport.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Reloads every sPDF against the open report. unit_L_MasterSReport is compared with
        /// EL_PRITERO.UNIT_L, and both outcomes of that comparison end with EL_PRITERO.UNIT_L set
        /// to it. sPDFs must hold at least one item, and frmSReportPlotView must already exist,
        /// because both are read before any null or empty check.
        /// </summary>
        private void ProcessforOpensPDFs(Unit_Ls unit_L_MasterSReport)
        {
            // An existing watcher is disposed before a new one starts. The DWG watcher is
            // restarted only when the configured folder is non-empty and exists; otherwise it
            // stays off after this call.
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }
            
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            // The sPDF watcher follows the folder of the first sPDF only. First() throws
            // InvalidOperationException when sPDFs is empty.
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

            // A first column of zero actual width means the sPDF list in the plot window is
            // collapsed, so it is shown again when there is something to list.
            if (frmSReportPlotView.grdDivide1.ColumnDefinitions[0].ActualWidth == 0 && sPDFs.Count > 0)
            {
                ShowsPDFListforPlotWindow();
            }

            // Both list boxes are sorted by Name_sPDF, while the combo boxes below are filled in
            // Name_sPDF2 order.
            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            foreach (SPDF iSPDF in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                // NorthDir must be set here before the second loop, because the SReport built
                // there takes iSPDF.NorthDir.
                iSPDF.NorthDir = NorthDir;
                iSPDF.Company = MyLicense.Company.ToString();
                cmbsPDF.Items.Add(iSPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF.Items.Add(iSPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(iSPDF.Name_sPDF2);
                if (iSPDF.IsWithISOSource)
                {
                        // A new SGenM is built from the sPDF's ISO source and given the sPDF's
                        // identifying fields and the form's restraint tables before Process is
                        // called.
                        iSPDF.sGenM = new SGenM(NorthDir);
                        iSPDF.sGenM.ISOSource = iSPDF.ISOSource;
                        iSPDF.sGenM.ISOTYPE = iSPDF.ISOTYPE;
                        iSPDF.sGenM.LINE_AREA = iSPDF.LINE_AREA;
                        iSPDF.sGenM.LINE_NO = iSPDF.LINE_NO;
                        iSPDF.sGenM.FILE_ID = iSPDF.FILE_ID;
                        iSPDF.sGenM.REST_MAPP_TBLs = this.REST_MAPP_TBLs;
                        iSPDF.sGenM.USER_REST_TBLs = this.USER_REST_TBLs;
                        // When REST_MAPP_TBLs has rows, an empty string is passed in place of
                        // ORIREST, so the sPDF's own restraint text is used only when no mapping
                        // rows exist.
                        iSPDF.sGenM.Process(
                            REST_MAPP_TBLs.Count == 0 ? iSPDF.ORIREST : "", iSPDF.FILE_ID);
                        // When the pipe spec found in the ISO differs from LINE_CLASS, LINE_NO5 is
                        // rebuilt with the new spec and the sPDF is flagged for update.
                        if (iSPDF.LINE_CLASS != iSPDF.sGenM.LINE_PIPESPEC)
                        {
                            string strNewLINE_NO5 = iSPDF.sGenM.LINE_PIPESPEC;
                            iSPDF.LINE_NO5 = SPDF.GetLINENO5(
                                iSPDF.LINE_AREA, iSPDF.LINE_NO, strNewLINE_NO5, iSPDF.LINE_NPS);
                            iSPDF.IsTobeUpdated = true;
                        }
                }
            }

            // Second pass over all sPDFs in list order: each one gets a new SReport configured
            // from config_SReport and processed with its PCF element type attribute. Any sPDF
            // whose processing leaves isChangedMetal false is downgraded and collected for the
            // warning shown further down.
            List<SPDF> sPDFs_Error = new List<SPDF>();
            foreach (SPDF iSPDF in sPDFs)
            {
                iSPDF.sReport = new SReport(iSPDF.NorthDir);
                AssingConfigs(iSPDF.sReport, config_SReport);
                string TR_EL_TYPE = "";
                iSPDF.GetAttribute(SPDF.KeyValues.PCFElementType.ToString(), ref TR_EL_TYPE);
                bool isChangedMetal = false;
                iSPDF.sReport.Process(TR_EL_TYPE, iSPDF.Name_sPDF2, iSPDF.FILE_ID, ref isChangedMetal);
                if (!isChangedMetal)
                {
                    iSPDF.DownGrade();
                    sPDFs_Error.Add(iSPDF);
                }
            }

            // Units differ. Yes discards the stress data of every sPDF and adopts the master unit.
            // No empties sPDFs, unbinds both lists and returns before any later step runs.
            if (unit_L_MasterSReport != EL_PRITERO.UNIT_L)
            {
                string strQuestion = String.Format("Selected sPDFs have different unit system [{0}] from C2 Report unit system [{1}].", EL_PRITERO.UNIT_L, unit_L_MasterSReport);
                strQuestion += "\r\nDo you want to remove previous stress data from the sPDFs and to proceed from scratch?";
                if (System.Windows.MessageBox.Show(strQuestion, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    foreach (SPDF iSPDF in sPDFs)
                    {
                        iSPDF.sReport = new SReport(iSPDF.NorthDir);
                        iSPDF.DownGrade();
                    }
                    EL_PRITERO.UNIT_L = unit_L_MasterSReport;
                }
                else
                {
                    sPDFs.Clear();
                    lstsPDFs.ItemsSource = null;
                    frmSReportPlotView.lstsPDFs.ItemsSource = null;
                    // 2023-05-30
                    EL_PRITERO.UNIT_L = unit_L_MasterSReport;
                    return;
                }
            }

            // Collects restraint user notes from every sPDF report. All of them are non-null here,
            // since each sPDF got one in the loop above.
            var tmpSPDFForREST_NOTE_BU_TBLs_Collection = new List<REST_NOTE_BU_TBL>();
            var isSPDFWithSReportHavingAnomaly = from r in sPDFs where r.sReport != null select r;
            foreach (SPDF iSPDF in isSPDFWithSReportHavingAnomaly)
            {
                REST_NOTE_BU_TBL.AppendfromEachSReport(tmpSPDFForREST_NOTE_BU_TBLs_Collection, iSPDF.sReport.REST_NOTE_TBLs);
            }
            // Joins the distinct node numbers of the master LOADS_TBLs with the collected notes on
            // REST_NODE, ordered by node. For example, node 30 with rigid note "GUIDE" and an
            // empty spring note becomes "30: GUIDE,". A node with several note rows yields several
            // lines.
            var iREST_NOTE_BU_TBLs_Additonal_ = (from r1 in (from r in sReport.LOADS_TBLs select r.NODE).Distinct()
                                                join r2 in tmpSPDFForREST_NOTE_BU_TBLs_Collection
                                                on r1 equals r2.REST_NODE
                                                orderby r1
                                                select new { r1, r2 }).Select(a => String.Format("{0}: {1},{2}", a.r1, a.r2.REST_RIGID_USERNOTE, a.r2.REST_SPRING_USERNOTE));
            // The query is deferred, so Count() and the string.Join below each enumerate it again.
            if (iREST_NOTE_BU_TBLs_Additonal_.Count() > 0)
            {
                string strMessage = "Following nodes have User Input Notes.";
                strMessage += "\r\nAre these notes still valid?";
                strMessage += string.Format("\r\n{0}", string.Join("\r\n", iREST_NOTE_BU_TBLs_Additonal_));
                System.Windows.MessageBoxResult iMBR = (System.Windows.MessageBox.Show(strMessage, "Confirmation",
                    MessageBoxButton.YesNo, MessageBoxImage.Question));
                if (iMBR == System.Windows.MessageBoxResult.Yes)
                {
                    // Only on Yes are the collected notes written into the master report's note
                    // table; on No it is left as it was.
                    sReport.TableUpgrade_REST_NOTE_TBL_withUserNotes(tmpSPDFForREST_NOTE_BU_TBLs_Collection);
                }
            }

            // Lists the Name_sPDF2 of each sPDF that was downgraded in the processing loop. This
            // also covers sPDFs that were later reset by the unit question.
            if (sPDFs_Error.Count > 0)
            {
                string strMessage = "There are some sPDFs with errors as follows.";
                strMessage += String.Format("\r\n{0}", String.Join("\r\n", sPDFs_Error.Select(r => r.Name_sPDF2)));
                System.Windows.MessageBox.Show(strMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
            // Stores the folder of the first sPDF as the default sPDF folder and saves it to the
            // configuration.
            if (sPDFs.Count != 0) 
            {
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }

            //2024-01-20
            SPDF.UpdateIsISOforMultiple(sPDFs);
            if (sPDFs.Count > 0)
            {
                // Counts sPDFs whose ISO-derived SGenM and whose own SReport both hold coordinate
                // rows. Only when at least one exists is the user asked whether to keep the
                // matches; otherwise IsYes stays true. The answer is passed to
                // UpdateSReportFILE_ID.
                int numberofMatching = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 && r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).Count();
                bool IsYes = true;
                if (numberofMatching > 0)
                {
                    string strMessage2 = "Some sPDFs already match with C2 elements.";
                    strMessage2 += "\r\nClick 'Yes' to keep these matches.";
                    strMessage2 += "\r\nClick 'No' to reset these matches per 3D ISO.";
                    MessageBoxResult iMBR1 = MessageBox.Show(strMessage2, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (iMBR1 == MessageBoxResult.No) IsYes = false;                    
                }
                UpdateSReportFILE_ID(IsYes, true);
            }
            if (frmSReportPlotView != null)
            {
                // REF_FILES_TBLs is rebuilt from scratch, with one row per sPDF holding its
                // FILE_ID, path and the object itself.
                sReport.REF_FILES_TBLs.Clear();
                foreach (SPDF iSPDF in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                    {
                        FILE_ID = iSPDF.FILE_ID,
                        FILE_PATH = iSPDF.Path_sPDF,
                        sPDF = iSPDF,
                    });
                }
            }
            // Unlike the variant below, this one enables appending, match reset and coordinate
            // shift from the main menu.
            mnuAppendsPDFs.IsEnabled = true;
            mnuResetsPDFMatchingwithSReport.IsEnabled = true;
            mnuCoordiatesShift.IsEnabled = true;
            cmforlstsPDFs_Append.IsEnabled = true;
            cmforlstsPDFs_RemovefromList.IsEnabled = true;
            cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;
                frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            }
            // Sets the save button caption and switches the report tabs to index 2.
            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            tcReport.SelectedIndex = 2;

            Show_Changes();

            // 2024-10-11
            ShiftStressModel.IsShiftedRoughly = false;
            // The rough shift is tried only when at least one sPDF has an SGenM and no element of
            // sReport is tied to a file (every EL_REF_FID is -1). The coordinates of all SGenM
            // objects are pooled for it.
            if(sPDFs != null && sPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).Count() == 0)
                {
                    List<CII_COOR_TBL> CII_COOR_TBLs_C2ISO = new List<CII_COOR_TBL>();
                    foreach (SPDF iSPDF in sPDFs.Where(r => r.sGenM != null))
                    {
                        CII_COOR_TBLs_C2ISO.AddRange(iSPDF.sGenM.CII_COOR_TBLs);
                    }
                    ShiftStressModel.IsShiftedRoughly = ShiftStressModel.ShiftRoughly(
                        sReport.CII_COOR_TBLs, CII_COOR_TBLs_C2ISO);
                    if (ShiftStressModel.IsShiftedRoughly)
                    {
                        MessageBox.Show("Stress model has been shifted to near the 3D CAD model.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Here the graphic shift runs only after a successful rough shift, whereas
                        // the other variant runs it whenever coordinates exist.
                        CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);
                    }
                }
            }

            if (ShiftStressModel.IsShiftedRoughly && frmSReportPlotView != null)
            {
                frmSReportPlotView.ShowPlot();
            }

            // 2024-10-25
            if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);

            // The sPDF properties changed after binding, so both lists are refreshed to show them.
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            AdjustColumnWidthforsPDFName();

            // Project spec values are applied only when sReport has 3D model elements and the
            // configuration enables the spec database. The database object is created once and
            // reused by later calls, and its tables are filled only while its line spec table is
            // empty.
            if (sReport.EL_3DMs.Count() > 0)
            {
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

                    // When the database is not available, PRJ_NAME and the element values stay as
                    // they were.
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                    }
                }
                // Setting ItemsSource to null first makes the list rebind even though the same
                // collection is assigned again.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;
                UpdateElementListColumnWidth();
                // A running review is started again so that it works on the element list just
                // bound.
                if (frmSReportPlotView.IsReviewOn)
                {
                    frmSReportPlotView.mnuReview_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Variant that reuses the report each sPDF already holds instead of processing a new one.
        /// It creates the plot window when it is missing, and sPDFs must hold at least one item
        /// because First() is read near the start.
        /// </summary>
        private void ProcessforOpensPDFswithoutC2Report()
        {
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }

            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

            foreach (SPDF iSPDF in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                iSPDF.NorthDir = NorthDir;
                iSPDF.Company = MyLicense.Company.ToString();
                if (iSPDF.IsWithISOSource)
                {
                    iSPDF.sGenM = new SGenM(NorthDir);
                    iSPDF.sGenM.ISOSource = iSPDF.ISOSource;
                    iSPDF.sGenM.ISOTYPE = iSPDF.ISOTYPE;
                    iSPDF.sGenM.LINE_AREA = iSPDF.LINE_AREA;
                    iSPDF.sGenM.LINE_NO = iSPDF.LINE_NO;
                    iSPDF.sGenM.FILE_ID = iSPDF.FILE_ID;
                    iSPDF.sGenM.REST_MAPP_TBLs = this.REST_MAPP_TBLs;
                    iSPDF.sGenM.USER_REST_TBLs = this.USER_REST_TBLs;
                    // ORIREST is always passed here, whatever REST_MAPP_TBLs holds.
                    iSPDF.sGenM.Process(iSPDF.ORIREST, iSPDF.FILE_ID);
                    string strNewLINE_NO5 = iSPDF.sGenM.LINE_PIPESPEC;
                    if (iSPDF.LINE_CLASS != strNewLINE_NO5)
                    {
                        iSPDF.LINE_NO5 = SPDF.GetLINENO5(iSPDF.LINE_AREA, iSPDF.LINE_NO, strNewLINE_NO5, iSPDF.LINE_NPS);
                        iSPDF.IsTobeUpdated = true;
                    }
                    // sPDFs without a report keep only the LINE_NO5 change made above.
                    if (iSPDF.sReport != null)
                    {
                        if (iSPDF.sReport.CII_EL_TBLs.Count() > 0)
                        {
                            // If any element's spec differs from the ISO spec, every element of
                            // this sPDF gets the new spec. Every load row of this sPDF's report
                            // is overwritten with it as well.
                            if (iSPDF.sReport.CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC != strNewLINE_NO5).Count() > 0)
                            {
                                iSPDF.IsTobeUpdated = true;
                                foreach (CII_EL_TBL iCII_EL_TBL in iSPDF.sReport.CII_EL_TBLs)
                                {
                                    iCII_EL_TBL.EL_REF_PIPESPEC = strNewLINE_NO5;
                                }
                                foreach (LOADS_TBL iLOADS_TBL in iSPDF.sReport.LOADS_TBLs)
                                {
                                    iLOADS_TBL.LINEPIPESPEC = strNewLINE_NO5;
                                }
                            }
                        }
                    }
                }
            }

            // The master report returns the from/to continued node lists once, and each file's own
            // list is then derived from them. For example, nodes 10 and 250 give "10,250". An
            // empty result gives an empty string, so a previously stored value is cleared and the
            // sPDF is flagged.
            List<int> NODES_CONTINUED_FROMs = new List<int>();
            List<int> NODES_CONTINUED_TOs = new List<int>();
            sReport.Return_Nodes_Continued(ref NODES_CONTINUED_FROMs, ref NODES_CONTINUED_TOs);
            foreach (SPDF iSPDF in sPDFs.Where(r => r.sReport != null))
            {
                List<int> NODES_CONTINUED= new List<int>();
                string NODES_CONTINUED_Str = "";
                sReport.Return_Nodes_Continued_For_A_File(NODES_CONTINUED_FROMs, NODES_CONTINUED_TOs, iSPDF.FILE_ID, iSPDF.sGenM, ref NODES_CONTINUED);
                if (NODES_CONTINUED.Count > 0) NODES_CONTINUED_Str = string.Join(",", NODES_CONTINUED.ToArray());
                if (NODES_CONTINUED_Str != iSPDF.NODES_Continued_Str)
                {
                    iSPDF.NODES_Continued_Str = NODES_CONTINUED_Str;
                    iSPDF.IsTobeUpdated = true;
                }
            }

            // The plot window is created on demand here and shares this form's sReport, element
            // list and steel strings.
            if (frmSReportPlotView == null)
            {
                frmSReportPlotView = new FrmSReportPlotView(sPDFs, this)
                {
                    sReport = this.sReport,
                    LstEL = this.lstEL,
                    StrSteels = this.StrSteels,
                };
            }
            
            // Reopens the collapsed sPDF list column of the plot window when there are sPDFs to
            // show.
            if (frmSReportPlotView.grdDivide1.ColumnDefinitions[0].ActualWidth == 0 && sPDFs.Count > 0)
            {
                ShowsPDFListforPlotWindow();
            }

            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            // Combo boxes are filled in Name_sPDF2 order, while the lists above use Name_sPDF.
            foreach (SPDF iSPDF in sPDFs.OrderBy(r => r.Name_sPDF2))
            {
                cmbsPDF.Items.Add(iSPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF.Items.Add(iSPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(iSPDF.Name_sPDF2);
            }
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
            if (sPDFs.Count != 0)
            {
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }

            //2024-01-20
            SPDF.UpdateIsISOforMultiple(sPDFs);
            // An sPDF counts as matched exactly when at least one element of sReport refers to its
            // FILE_ID.
            foreach (SPDF iSPDF in sPDFs)
            {
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == iSPDF.FILE_ID).Count() > 0)
                iSPDF.IsMatchwithSReport = true;
                else iSPDF.IsMatchwithSReport = false;
            }

            if (frmSReportPlotView != null)
            {
                sReport.REF_FILES_TBLs.Clear();
                foreach (SPDF iSPDF in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                    {
                        FILE_ID = iSPDF.FILE_ID,
                        FILE_PATH = iSPDF.Path_sPDF,
                        sPDF = iSPDF,
                    });
                }
            }
            // Main-menu append, match reset and coordinate shift are disabled in this variant,
            // while the list context menu items, including editing, are enabled.
            mnuAppendsPDFs.IsEnabled = false;
            mnuResetsPDFMatchingwithSReport.IsEnabled = false;
            mnuCoordiatesShift.IsEnabled = false;
            cmforlstsPDFs_Append.IsEnabled = true;
            cmforlstsPDFs_RemovefromList.IsEnabled = true;
            cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;
                frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
            }
            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            tcReport.SelectedIndex = 2;

            cmforlstsPDFs_EditsPDF.IsEnabled = true;
            cmforlstsPDFs_EditsPDFAll.IsEnabled = true;
            frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;

            Show_Changes();

            //2024-07-06
            ShiftStressModel.IsShiftedRoughly = false;
            // Same rough-shift condition as in the first variant: at least one SGenM exists and no
            // element of sReport refers to a file yet.
            if (sPDFs != null && sPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).Count() == 0)
                {
                    List<CII_COOR_TBL> CII_COOR_TBLs_C2ISO = new List<CII_COOR_TBL>();
                    foreach (SPDF iSPDF in sPDFs.Where(r => r.sGenM != null))
                    {
                        CII_COOR_TBLs_C2ISO.AddRange(iSPDF.sGenM.CII_COOR_TBLs);
                    }
                    ShiftStressModel.IsShiftedRoughly = ShiftStressModel.ShiftRoughly(
                        sReport.CII_COOR_TBLs, CII_COOR_TBLs_C2ISO);
                    //2025-07-14
                    if (ShiftStressModel.IsShiftedRoughly)
                    {
                        MessageBox.Show("Stress model has been shifted to near the 3D CAD model.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            // The graphic shift is applied whenever the master report has coordinates, whether or
            // not the rough shift happened.
            if (sReport.CII_COOR_TBLs.Count() > 0) CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);
            // The plot is redrawn here only after a rough shift; the display check below runs
            // whenever the plot window exists.
            if (ShiftStressModel.IsShiftedRoughly && frmSReportPlotView != null)
            {
                frmSReportPlotView.ShowPlot();
            }

            // 2024-10-25
            if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);

            // Refreshes both lists so changed flags and strings on the sPDFs appear, then resizes
            // the name column.
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            AdjustColumnWidthforsPDFName();

            // 2025-04-04
            DISPLACEMENTS_TBL.UpdateShowLimits(config_SReport.SHOWLIMIT_AXIALDISPLACEMENT, config_SReport.SHOWLIMIT_LATERALDISPLACEMENT, config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT, EL_PRITERO.UNIT_L);
        }
    }
}
