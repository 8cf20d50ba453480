/*
 * Loads a set of sPDF files, refreshes each one's derived line and spec data against the shared
 * sReport, and rebuilds the main window and plot view around the result; a second path applies a
 * typed line number to one sPDF. ProcessforOpensPDFswithoutC2Report restarts the folder watchers,
 * builds an SGenM for each sPDF with an ISO source, flags sPDFs whose spec or continued nodes
 * changed, then rebinds lists, combos, menus and plots. The SGenM objects built first feed the
 * later continued-node and rough-shift steps, so that order has to stay. cmdUpdateDesignData_Click
 * pushes the typed line number into the selected sPDF and the report's loads and elements, and can
 * also pull design data from the project spec DB. txtsPDF_FULL_LINE_ID_TextChanged turns the text
 * blue and enables that button only while the typed text differs from the stored line numbers.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;


namespace S_Report
{
    public partial class FrmSReport : Window
    {


        #region Common

        #region Methods
        /// <summary>
        /// sPDFs must hold at least one entry, because the sPDF watcher setup below calls First()
        /// on it, which throws on an empty sequence.
        /// </summary>
        private void ProcessforOpensPDFswithoutC2Report()
        {
            #region WatcherCall
            // An existing C2ISO watcher is disposed before a new one is started, so a repeated
            // call replaces the watcher instead of adding another one.
            if (Watcher_C2ISO != null)
                Watcher_C2ISO_Dispose();

            // The C2ISO watcher starts again only when DFOLDER_DWG is non-empty and the folder
            // exists. Otherwise the old watcher stays disposed and no new one is started.
            if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }

            if (Watcher_sPDF != null)
                Watcher_sPDF_Dispose();

            // Only the folder of the first sPDF in the list is watched, even when other sPDFs come
            // from other folders.
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));
            #endregion


            #region Initial Update sPDFs
            // ToList takes a snapshot in Name_sPDF2 order, so the files are processed
            // alphabetically by that name.
            foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_sPDF2).ToList())
            {
                #region Tuning sPDF Info
                // North direction and company are stamped on every sPDF, including those skipped
                // just below.
                sPDF.NorthDir = NorthDir;
                sPDF.Company = MyLicense.Company.ToString();

                // sPDFs without an ISO source keep whatever sGenM they already had. The later
                // steps filter on sGenM != null, so those sPDFs drop out of the rough shift when
                // their sGenM is null.
                if (!sPDF.IsWithISOSource)
                    continue;

                // A fresh SGenM is built on each call from the sPDF's own line fields and the
                // form's two mapping tables.
                sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir)
                {
                    ISOSource = sPDF.ISOSource,
                    ISOTYPE = sPDF.ISOTYPE,

                    LINE_AREA = sPDF.LINE_AREA,
                    LINE_NO = sPDF.LINE_NO,
                    FILE_ID = sPDF.FILE_ID,

                    REST_MAPP_TBLs = this.REST_MAPP_TBLs,
                    USER_REST_TBLs = this.USER_REST_TBLs
                };

                // LINE_PIPESPEC, read next, and CII_COOR_TBLs, read in the rough-shift step, are
                // taken from this object after Process has run.
                sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);

                #region LINE_CLASS
                string LINE_PIPESPEC = sPDF.sGenM.LINE_PIPESPEC;
                // When the spec found by SGenM differs from the sPDF's LINE_CLASS, LINE_NO5 is
                // rebuilt with the new spec. For example, LINE_CLASS "A" and spec "B" give a
                // LINE_NO5 built from the area, number, "B" and the NPS.
                if (sPDF.LINE_CLASS != LINE_PIPESPEC)
                {
                    sPDF.LINE_NO5 = SPDF.GetLINENO5(sPDF.LINE_AREA, sPDF.LINE_NO, LINE_PIPESPEC, sPDF.LINE_NPS);

                    sPDF.IsTobeUpdated = true;
                }
                #endregion

                // Elements and loads share one pipe spec per file, so any element of this file's
                // report whose spec differs from this file's spec forces a rewrite of every element
                // and load row of that report, not just the mismatched ones.
                if (sPDF.sReport != null && sPDF.sReport.CII_EL_TBLs.Count > 0 && sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC != LINE_PIPESPEC).Count() > 0)
                {
                    sPDF.IsTobeUpdated = true;
                    foreach (CII_EL_TBL dr in sPDF.sReport.CII_EL_TBLs)
                    {
                        dr.EL_REF_PIPESPEC = LINE_PIPESPEC;
                    }

                    foreach (LOADS_TBL loadtbl in sPDF.sReport.LOADS_TBLs)
                    {
                        loadtbl.LINEPIPESPEC = LINE_PIPESPEC;
                    }
                }
                #endregion
            }
            #endregion

            #region Continued Nodes
            // Main and continued nodes are worked out once for the whole report; the per-file
            // lookup below then filters them by FILE_ID.
            List<int> Ori_MainNodes = new List<int>(), Ori_ContinuedNodes = new List<int>();
            sReport.Return_Nodes_Continued(ref Ori_MainNodes, ref Ori_ContinuedNodes);

            List<DISPLACEMENTS_TBL> dRs = sReport.DISPLACEMENTS_TBLs;
            foreach (SPDF sPDF in sPDFs.Where(r => r.sReport != null))
            {
                List<int> rs = new List<int>();
                string Rs_Str = "";

                // The file's continued nodes are joined with commas, so [12, 30] becomes "12,30"
                // and an empty result becomes "". The sPDF is flagged only when this string
                // differs from the stored one.
                sReport.Return_Nodes_Continued_For_A_File(Ori_MainNodes, Ori_ContinuedNodes, sPDF.FILE_ID, sPDF.sGenM, ref rs);
                if (rs.Count > 0)
                    Rs_Str = string.Join(",", rs.ToArray());

                if (Rs_Str != sPDF.NODES_Continued_Str)
                {
                    sPDF.NODES_Continued_Str = Rs_Str;
                    sPDF.IsTobeUpdated = true;
                }
            }
            #endregion


            #region Update UI
            #region frmSReportPlotView
            // The plot view is created only on the first call and reused afterwards, keeping the
            // sReport, element list and steel data given here.
            if (frmSReportPlotView == null)
            {
                frmSReportPlotView = new FrmSReportPlotView(sPDFs, this)
                {
                    sReport = sReport,
                    LstEL = lstEL,
                    StrSteels = StrSteels
                };
            }
            // When the first column of grdDivide1 has a rendered width of zero and there are
            // sPDFs, the sPDF list pane of the plot window is shown.
            if (frmSReportPlotView.grdDivide1.ColumnDefinitions[0].ActualWidth == 0
                && sPDFs.Count > 0)
            {
                ShowsPDFListforPlotWindow();
            }
            #endregion

            #region RefUpdate
            // Each list gets its own sorted copy, in Name_sPDF order, while the combo boxes below
            // use Name_sPDF2 order.
            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF).ToList();
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF).ToList();

            foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_sPDF2).ToList())
            {
                cmbsPDF.Items.Add(sPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF.Items.Add(sPDF.Name_sPDF2);
                frmSReportPlotView.cmbsPDF2.Items.Add(sPDF.Name_sPDF2);
            }

            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);


            // The folder of the first sPDF is saved to the config and persisted, so it becomes the
            // default sPDF folder.
            if (sPDFs.Count() != 0)
            {
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }

            // if sPDF w/ ISO is multiple
            SPDF.UpdateIsISOforMultiple(sPDFs);

            // if sPDF is matched with sReport
            foreach (SPDF sPDF in sPDFs)
            {
                // An sPDF counts as matched when at least one report element references its
                // FILE_ID through EL_REF_FID.
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Count() > 0)
                    sPDF.IsMatchwithSReport = true;
                else
                    sPDF.IsMatchwithSReport = false;
            }

            if (frmSReportPlotView != null)
            {
                // REF_FILES_TBLs is cleared and rebuilt with exactly one row per sPDF, linking its
                // FILE_ID, path and object.
                sReport.REF_FILES_TBLs.Clear();
                foreach (SPDF sPDF in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                    {
                        FILE_ID = sPDF.FILE_ID,
                        FILE_PATH = sPDF.Path_sPDF,
                        sPDF = sPDF
                    }
                    );
                }
            }
            #endregion

            #region MENU
            // Appending, resetting the matching and shifting coordinates are disabled in the main
            // menu, while the list context-menu actions are enabled in both windows.
            mnuAppendsPDFs.IsEnabled = false;
            mnuResetsPDFMatchingwithSReport.IsEnabled = false;

            // sPDF cooridate shift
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

            #endregion

            #region Etc.

            // The save button is relabelled and the view switches to the tab at index 2.
            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            tcReport.SelectedIndex = 2;

            cmforlstsPDFs_EditsPDF.IsEnabled = true;
            cmforlstsPDFs_EditsPDFAll.IsEnabled = true;
            frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;
            #endregion



            // Show_Changes runs after every IsTobeUpdated flag above has been set.
            Show_Changes();

            #region Rough Shift Stess model to near Facilitie (Spatial also) Graphic
            // The rough-shift flag is reset on each call, so the replot below happens only when
            // this call performs a shift.
            ShiftStressModel.IsShiftedRoughly = false;
            if (sPDFs != null && sPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                // The stress model is shifted only when no element references any file, that is,
                // when every EL_REF_FID is -1 or there are no elements. In that case the
                // coordinates from all sPDFs with an SGenM are pooled as the target.
                if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).Count() == 0)
                {
                    List<CII_COOR_TBL> EXT_CII_COOR_TBLs = new List<CII_COOR_TBL>();
                    foreach (SPDF sPDF in sPDFs.Where(r => r.sGenM != null))
                    {
                        EXT_CII_COOR_TBLs.AddRange(sPDF.sGenM.CII_COOR_TBLs);
                    }

                    ShiftStressModel.IsShiftedRoughly = ShiftStressModel.ShiftRoughly(sReport.CII_COOR_TBLs, EXT_CII_COOR_TBLs);

                    if (ShiftStressModel.IsShiftedRoughly)
                    {
                        MessageBox.Show("Stress model has been shifted to near the 3D CAD model.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            // This graphic shift runs whenever the report has coordinates, whether or not the
            // rough shift ran.
            if (sReport.CII_COOR_TBLs.Count > 0)
                CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);

            #endregion

            if (ShiftStressModel.IsShiftedRoughly && frmSReportPlotView != null)
            {
                frmSReportPlotView.ShowPlot();
            }

            #region Display Track
            // The click handler is called directly with null arguments to reapply the current
            // display setting.
            if (frmSReportPlotView != null)
                frmSReportPlotView.chkViewSDisplay_Click(null, null);
            #endregion

            #region Display Refresh
            // Items.Refresh re-reads the sPDF properties changed above, such as
            // IsMatchwithSReport, for both lists.
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null)
                frmSReportPlotView.lstsPDFs.Items.Refresh();


            AdjustColumnWidthforsPDFName();

            #region UPDATE DISPLACEMENT
            // Displacement display limits are reapplied from the config in the element length
            // unit.
            DISPLACEMENTS_TBL.UpdateShowLimits(config_SReport.SHOWLIMIT_AXIALDISPLACEMENT, config_SReport.SHOWLIMIT_LATERALDISPLACEMENT, config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT, EL_PRITERO.UNIT_L);
            #endregion
            #endregion

            #endregion
        }

        /// <summary>
        /// Applies the line number typed for the selected sPDF to that sPDF and to the report's
        /// loads and elements, after the user confirms. It can also update design data from the
        /// project spec DB.
        /// </summary>
        private void cmdUpdateDesignData_Click(object sender, RoutedEventArgs e)
        {
            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;

            if (sPDF == null)
                return;

            string Msg = "Do you want to update line number for [" + sPDF.Name_sPDF2 + "] per your entry?";

            bool IsSPECDBavilable = false;
            bool IsUpdatedwithSPEC = false;

            if (config_SReport.ISPRJSPECDB.ToBool())
            {
                // A new spec DB object is opened from the configured path on each click.
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                if (prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    IsSPECDBavilable = true;
                    // Replace removes every question mark from the message, so the combined prompt
                    // ends with the spec DB question only.
                    Msg = Msg.Replace("?", "");
                    Msg += "\r\n\r\nAnd want to update Design Data per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";
                }
            }

            MessageBoxResult result = MessageBox.Show(Msg, "Confirmation",
                                                      MessageBoxButton.OKCancel,
                                                      MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                // The typed text is trimmed and uppercased before it is parsed. The area and
                // pipe-spec config flags control how it is split into LINE_NO5.
                sPDF.LINE_NO5 = SPDF.GetLINENO5(txtsPDF_FULL_LINE_NO.Text.Trim().ToUpper(), config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                sPDF.IsTobeUpdated = true;

                // The text box is rewritten from the sPDF's stored fields with duplicates removed,
                // so "X,Y,X" becomes "X,Y". The text now equals what the TextChanged handler
                // compares against, which leaves it black and the button disabled.
                string LINE_NO5_NPS_OLE = string.Join(",", SPDF.GetFullLineNos(sPDF.LINE_NO, sPDF.LINE_AREA, sPDF.LINE_CLASS,
                                                                            config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool()).Split(',').Distinct());

                txtsPDF_FULL_LINE_NO.Text = LINE_NO5_NPS_OLE;
                txtsPDF_FULL_LINE_NO.ToolTip = txtsPDF_FULL_LINE_NO.Text.Replace(",", "\r\n");
                txtsPDF_FULL_LINE_NO.Foreground = Brushes.Black;
                cmdUpdateDesignData.IsEnabled = false;

                bool IsUpdated = false;
                // With one line number, loads matched by ISONAME and elements matched by FILE_ID
                // get the area, number and spec. With several, they get only the area and number,
                // and only when IsUpdateElementswithMulitpleLineNos is set.
                if (sPDF.LINE_NOs.Count <= 1)
                {
                    // update loads
                    foreach (LOADS_TBL tbl in sReport.LOADS_TBLs.Where(r => r.ISONAME == sPDF.Name_sPDF2))
                    {
                        tbl.LINEAREA = sPDF.LINE_AREA;
                        tbl.LINENO = sPDF.LINE_NO;
                        tbl.LINEPIPESPEC = sPDF.LINE_CLASS;
                    }
                    grdLoads.Items.Refresh();

                    // update els
                    foreach (CII_EL_TBL tbl in sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID))
                    {
                        tbl.EL_REF_AREA = sPDF.LINE_AREA;
                        tbl.EL_REF_LINENO = sPDF.LINE_NO;
                        tbl.EL_REF_PIPESPEC = sPDF.LINE_CLASS;
                    }

                    // Setting ItemsSource to null before reassigning it makes the list rebind to
                    // the same collection, so the edited element values are shown.
                    lstEL.ItemsSource = null;
                    lstEL.ItemsSource = sReport.EL_3DMs;

                    IsUpdated = true;

                    if (IsSPECDBavilable)
                    {
                        // The spec tables are filled before PRJ_NAME is read and before
                        // UpdateDesignData uses them. UpdateDesignData's boolean result decides
                        // the extra line in the final message.
                        prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();

                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        sPDF.PRJ_NAME = sReport.PRJ_NAME;

                        IsUpdatedwithSPEC = sPDF.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                                                                  prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D,
                                                                  config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), false);
                    }
                }
                // loads and elements are common with multiple line nos
                else if (sPDF.LINE_NOs.Count > 1)
                {
                    // update loads
                    if (IsUpdateElementswithMulitpleLineNos)
                    {
                        foreach (LOADS_TBL tbl in sReport.LOADS_TBLs.Where(r => r.ISONAME == sPDF.Name_sPDF2))
                        {
                            tbl.LINEAREA = sPDF.LINE_AREA;
                            tbl.LINENO = sPDF.LINE_NO;
                        }
                        grdLoads.Items.Refresh();

                        // update els
                        foreach (CII_EL_TBL tbl in sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID))
                        {
                            tbl.EL_REF_AREA = sPDF.LINE_AREA;
                            tbl.EL_REF_LINENO = sPDF.LINE_NO;
                        }

                        lstEL.ItemsSource = null;
                        lstEL.ItemsSource = sReport.EL_3DMs;

                        IsUpdated = true;
                    }

                    if (IsSPECDBavilable)
                    {
                        prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();

                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        sPDF.PRJ_NAME = sReport.PRJ_NAME;

                        IsUpdatedwithSPEC = sPDF.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                                                                  prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D,
                                                                  config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), false);
                    }
                }


                Msg = "Line number, [" + sPDF.SHOW_LINE_NO + "] has been applied to [" + sPDF.Name_sPDF2 + "]";
                if (IsUpdated) Msg += " and its elements.";
                // The non-short-circuit & evaluates both flags, and the spec line is added only
                // when both are true.
                if (IsSPECDBavilable & IsUpdatedwithSPEC)
                {
                    Msg += "\r\nDesign data have been updated per Prj Sepc DB.";
                }
                MessageBox.Show(Msg, "Information",
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Information);

                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null)
                    frmSReportPlotView.lstsPDFs.Items.Refresh();

                // The selection handler is called again to reload the detail fields from the
                // updated sPDF, and then the report view is refreshed.
                LstsPDFs_SelectionChanged(null, null);


                MnuShowReport_Click(sender, null);

            }
        }

        /// <summary>
        /// Colours the line-number text box and enables the update button only while the typed text
        /// differs from the selected sPDF's stored line numbers.
        /// </summary>
        private void txtsPDF_FULL_LINE_ID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler can fire before both controls have been assigned, so it returns until
            // they exist.
            if ((txtsPDF_FULL_LINE_NO == null) || (cmdUpdateDesignData == null)) return;

            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;

            if (sPDF == null)
            {
                txtsPDF_FULL_LINE_NO.Foreground = Brushes.Black;
                cmdUpdateDesignData.IsEnabled = false;
                return;
            }

            string LINE_NO5_NPS_OLE = string.Join(",", SPDF.GetFullLineNos(sPDF.LINE_NO, sPDF.LINE_AREA, sPDF.LINE_CLASS,
                                                                        config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool()).Split(',').Distinct());

            // The comparison is made after trimming and uppercasing, so " a-100" matches a stored
            // "A-100" and leaves the button disabled.
            if (txtsPDF_FULL_LINE_NO.Text.Trim().ToUpper() == LINE_NO5_NPS_OLE)
            {
                txtsPDF_FULL_LINE_NO.Foreground = Brushes.Black;
                cmdUpdateDesignData.IsEnabled = false;
            }
            else
            {
                txtsPDF_FULL_LINE_NO.Foreground = Brushes.Blue;
                cmdUpdateDesignData.IsEnabled = true;
            }
        }

        #endregion

        #endregion
    }
}
