/*
 * Finishes a background read of a C2 report on the UI thread. It handles a user stop, a worker
 * error or a successful read. On success it works on the shared sReport object: it selects hanger
 * load cases and upgrades the spring tables, shows consistency warnings, enables the menus, loads
 * optional project spec data, picks valid T labels, shows the report and processes the attached
 * sPDFs. After any of these outcomes it checks for unnamed load cases, duplicate elements, missing
 * SUS displacements and rigids with negative weight, then disposes the spreadsheet report. The
 * ErrMsg field carries error text from the worker into this handler and between its steps, and the
 * modal dialogs run in a fixed order whose results feed later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;

using HelixToolkit.Wpf;

using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// The cancel, success and failure branches exclude each other, but the trailing checks run
        /// after all three and read whatever sReport holds at that point, including after a
        /// cancelled or failed read.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run with empty ErrMsg is treated as a user stop, while a non-empty
            // ErrMsg means the worker cancelled after recording an error.
            if (e.Cancelled)
            {
                if (ErrMsg == "")
                    lblStatus.Content = "Data Reading Stopped by User";
                else
                {
                    lblStatus.Content = ErrMsg;
                    MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Clearing ErrMsg here lets the unnamed load case check further down write its
                    // own message instead of repeating this one.
                    ErrMsg = "";
                }
            }
            else
            {
                // Both conditions must hold. Error text or data that is not ready falls through to
                // the failure branch, which supplies a generic message when ErrMsg is empty.
                if (ErrMsg == "" && sReport.IsDataReady)
                {
                    #region Rigid Hanger and Spring Hangers

                    List<CII_REST_TBL> tbl = sReport.CII_REST_TBLs;

                    #region Add HANG Cases if Exist

                    // Hanger case selection and the spring table upgrade run only when hanger rows
                    // were read.
                    if (sReport.L_HANGERS_TBLs.Count > 0)
                    {
                        // 1.4.0.5 - Select HANG cases appeared in OUTPUT

                        List<int> selected_hanger_cases = new List<int>();

                        // Load cases with no restraint output are dropped, except the (HGR) case,
                        // so the dialog offers only cases that have results. For example, if
                        // output holds cases 1 and 3, an (OPE) row numbered 2 is removed while the
                        // (HGR) row stays.
                        List<int> case_nums = sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => r.LCASE_NUM).Distinct().ToList();
                        sReport.LCASES_TBLs.RemoveAll(r => r.LCASE != "(HGR)" && !case_nums.Contains(r.LCASE_NUM));

                        // The preselection is the cases already flagged for spring hot. If there
                        // are none, it is the lowest-numbered case whose name contains (OPE), and
                        // if that is missing too the list stays empty.
                        IEnumerable<LCASES_TBL> lcases_forSpring = sReport.LCASES_TBLs.Where(r => r.LCASE_ISFORSPRHOT == true);
                        if (lcases_forSpring.Count() > 0)
                            selected_hanger_cases = lcases_forSpring.Select(r => r.LCASE_NUM).ToList();
                        else
                        {
                            // select first OPE case
                            LCASES_TBL lcase_OPE_first = sReport.LCASES_TBLs.Where(r => r.LCASE.Contains("(OPE)")).OrderBy(r => r.LCASE_NUM).FirstOrDefault();
                            if (lcase_OPE_first != null)
                                selected_hanger_cases.Add(lcase_OPE_first.LCASE_NUM);
                        }
                        // open frunselect; the dialog starts from the cases flagged for spring hot
                        foreach (LCASES_TBL lc in sReport.LCASES_TBLs) lc.LCASE_ISFORSPRHOT = selected_hanger_cases.Contains(lc.LCASE_NUM);
                        FrmSelectLoadCase frmSelectLoadCase = new FrmSelectLoadCase(sReport);
                        frmSelectLoadCase.ShowDialog();
                        // Whatever the user confirms in the dialog replaces the preselection and
                        // drives the upgrade below.
                        selected_hanger_cases = frmSelectLoadCase.SpringHotLoadCaseNums;

                        // The upgrade takes the raw report lines and writes any error into ErrMsg
                        // by reference, which is checked immediately after.
                        sReport.TableUpgrade_HANGERS_CAESARII(textlines, selected_hanger_cases, ref ErrMsg);

                        if (ErrMsg != "")
                        {
                            lblStatus.Content = ErrMsg;
                            MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            // 1.4.0.3 - Fix Null Ref
                            IEnumerable<int> nodes_ThehaveZeroHotLoad = sReport.L_HANGERS_TBLs.Where(r => r.COLD_LOAD_THE == 0).Select(r => r.NODE);
                            // A hanger with zero cold load is treated as lacking data at its node.
                            if (nodes_ThehaveZeroHotLoad.Count() > 0)
                            {
                                // If every hanger has zero cold load, the report likely lacks its
                                // hanger section, so only a warning is shown. If only some do,
                                // those nodes are listed as an error. For example, 5 hangers with
                                // 2 at zero gives an error naming those 2 nodes.
                                if (nodes_ThehaveZeroHotLoad.Count() == sReport.L_HANGERS_TBLs.Count())
                                {
                                    lblStatus.Content = "C2 Report is missing Hanger Report.";

                                    string msg = lblStatus.Content.ToString();
                                    msg += "\r\nSpring list may not be correct.";
                                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                else
                                {
                                    lblStatus.Content = "Something wrong in user defined springs.";

                                    string msg = "Please check [Spring Hanger] user definition data (cold loads and/or spring rates) at folloiwng node(s)\r\n\r\n";
                                    msg += string.Join("\r\n", nodes_ThehaveZeroHotLoad);
                                    MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                                    // do not return as the course of action dependson user's option
                                }
                            }
                        }
                    }

                    // This check runs whether or not the hanger block above ran, and only when
                    // some hanger has a nonzero connected node.
                    if (sReport.L_HANGERS_TBLs.Where(r => r.CNODE != 0).Count() > 0)
                    {
                        // Each hanger with a positive connected node is paired with every
                        // restraint output row at its node, one per load case. Displacements and
                        // restraint output at the connected node for the same case number are then
                        // left-joined. A case name is kept when the connected node has neither,
                        // and each name appears once.
                        IEnumerable<string> lcases_missingDisp = sReport.L_HANGERS_TBLs.Where(r => r.CNODE > 0 // borrow from CardaxeII report which have connected nodes
                            ).Join(// this join is to see if displacmenet are reported
                                sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => new { NODE = r.NODE, CNODE = r.CNODE, CASE = r.CASE, LCASE_NUM = r.LCASE_NUM }), // load case name is important to compare in next join
                                r0 => r0.NODE, r1 => r1.NODE, (r0, r1) => new { r0, r1 }).GroupJoin(
                                sReport.OUTPUT_DISPLACEMENTS_TBLs.Select(r => new { LCASE_NUM = r.LCASE_NUM, NODE = r.NODE }), // check the displacmenet is actually reported
                                a => new { LCASE_NUM = a.r1.LCASE_NUM, NODE = a.r0.CNODE },
                                r2 => new { LCASE_NUM = r2.LCASE_NUM, NODE = r2.NODE },
                                (a, r2D) => new { a, r2D }).SelectMany(r2D => r2D.r2D.DefaultIfEmpty(),
                                (a, r2) => new { a, r2 }).GroupJoin(
                                sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => new { LCASE_NUM = r.LCASE_NUM, NODE = r.NODE }), // check the displacmenet is also marked as restraint
                                a => new { LCASE_NUM = a.a.a.r1.LCASE_NUM, NODE = a.a.a.r0.CNODE },
                                r3 => new { LCASE_NUM = r3.LCASE_NUM, NODE = r3.NODE },
                                (a, r3D) => new { a, r3D }).SelectMany(r3D => r3D.r3D.DefaultIfEmpty(),
                                    (a, r3) => new { a, r3 }).Where(a => a.a.a.r2 == null
                                    && a.r3 == null).Select(a => a.a.a.a.a.r1.CASE).Distinct();
                        if (lcases_missingDisp.Count() > 0)
                        {
                            string msg = "There are spring supports connected by CNode.\r\nBut displacements for following load cases are missing.";
                            msg += "\r\n" + string.Join("\r\n", lcases_missingDisp);
                            msg += "\r\n\r\nDisplacements are incorrect for springs supports.";
                            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // 1.4.0.10 - Added per Spring Vendor's # 8.1.3 
                    var missing_cases = sReport.OUTPUT_DISPLACEMENTS_TBLs.GroupBy(r => r.LCASE_NUM).Select(gr => new { Key = gr.Key, Count = gr.Count() });
                    // Displacement rows are counted per load case number. Unequal counts, such as
                    // 120 rows in case 1 and 95 in case 2, suggest the report was filtered, and
                    // this only raises a warning.
                    if (missing_cases.Count() > 0)
                    {
                        if (missing_cases.Max(r => r.Count) != missing_cases.Min(r => r.Count))
                        {
                            string msg = "It seems that filters are applied to displacements.";
                            msg += "\r\nThe support loads can be missing becuase of the filters.";
                            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // 1.4.5.13 - check if the results are overwrapped springs
                    List<int> nodes_overwrapped = new List<int>();
                    // The list is filled by reference, and any nodes it returns are only reported,
                    // not changed.
                    sReport.Return_Nodes_Overwrapped(ref nodes_overwrapped);
                    if (nodes_overwrapped.Count() > 0)
                    {
                        string msg = "There are overwrapped nodes.";
                        msg += "\r\nCheck following nodes.";
                        msg += "\r\n" + string.Join("\r\n", nodes_overwrapped);
                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    // These menus are enabled here, but the license check further down sets the
                    // report and export menus again, so their final state comes from that check.
                    mnuShowReport.IsEnabled = true;
                    mnuExportLoadTable.IsEnabled = true;
                    mnuCoordiatesShift.IsEnabled = true;
                    mnuShowPlot.IsEnabled = true;
                    // sPDFs are opened against the report read, in the plot view it has opened.
                    mnuOpensPDFs.IsEnabled = true;
                    mnuOpenPDFsTosPDFs.IsEnabled = true;
                    mnuOpenISOSourcesTosPDFs.IsEnabled = true;
                    btnOpensPDFs.IsEnabled = true;

                    // Project spec data is loaded only when the config flag is true and the
                    // database reports itself available, and only the project name is copied into
                    // sReport.
                    if (config_SReport.ISPRJSPECDB.ToBool())
                    {
                        prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                        if (prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();

                            // transfter
                            sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        }
                    }

                    // ValidTs is static on LOADS_TBL. It is reset to null on every successful
                    // read, so it stays null unless the licensed company branch below builds a
                    // list.
                    LOADS_TBL.ValidTs = null;
                    // For this one licensed company, the user confirms which of the labels T1 to
                    // T9 are valid, starting from the labels found in the (OPE) descriptions.
                    if (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.GARNEMEX)
                    {
                        // 1.1.0.9 - Get Valid TS
                        bool?[] IsTs = new bool?[10];
                        // Index 0 of IsTs is never set, and indices 1 to 9 stand for T1 to T9. An
                        // (OPE) case whose second description contains "T3" sets IsTs[3] to true,
                        // and indices never found stay null.
                        foreach (var item in sReport.LCASES_TBLs.Where(r => r.LCASE == "(OPE)" && r.LCASEDESC2 != null))
                        {
                            for (int i = 1; i <= 9; i++)
                            {
                                if (item.LCASEDESC2.Contains(string.Format("T{0}", i)))
                                    IsTs[i] = true;
                            }
                        }

                        LOADS_TBL.ValidTs = new List<string>();
                        FrmValidTsGARNEMEX frmGARNEMEX = new FrmValidTsGARNEMEX() { IsTs = IsTs };
                        frmGARNEMEX.ShowDialog();
                        // After the dialog, each index holding true adds its label, with null
                        // counted as false. For example, only IsTs[2] true gives a ValidTs of just
                        // "T2".
                        for (int i = 1; i <= 9; i++)
                        {
                            if (frmGARNEMEX.IsTs[i].GetValueOrDefault())
                                LOADS_TBL.ValidTs.Add(string.Format("T{0}", i));
                        }
                    }
                    #endregion
                    #endregion

                    // The report view is opened by calling the menu click handler directly with
                    // null event args.
                    MnuShowReport_Click(sender, null);

                    // License item 4 sets the final state of the export and report menus,
                    // overriding their earlier enabling.
                    if (License_SReport.Licensed_Items.Contains(4)) // 4: C2 SpreadSheet
                    {
                        mnuExportLoadTable.IsEnabled = true;
                        mnuShowReport.IsEnabled = true;
                    }
                    else
                    {
                        mnuExportLoadTable.IsEnabled = false;
                        mnuShowReport.IsEnabled = false;
                    }

                    #region Attached sPDF Input 

                    // Only sPDFs with non-empty report text get a fresh SReport. Each is built
                    // with the main report's north direction and processed from that text before
                    // notes and matches are read from it.
                    if (sPDFs.Count > 0)
                    {
                        // assign sReport to each sPDF
                        foreach (var item in sPDFs.Where(r => r.StrSReport != ""))
                        {
                            bool IsThereNoSifInFlexFile = false;
                            item.sReport = new SReport(sReport.NorthDir);
                            item.sReport.Process(item.StrSReport, item.Name_sPDF2, item.FILE_ID, ref IsThereNoSifInFlexFile, false);
                        }

                        // collect user notes at restraints
                        List<REST_NOTE_BU_TBL> ResNoteDatas = new List<REST_NOTE_BU_TBL>();
                        // User notes are gathered from every sPDF that holds an SReport into one
                        // list, which is then matched against the main report.
                        var ResNoteDatas0 = sPDFs.Where(r => r.sReport != null);
                        foreach (var item in ResNoteDatas0)
                        {
                            REST_NOTE_BU_TBL.AppendfromEachSReport(ResNoteDatas, item.sReport.REST_NOTE_TBLs);
                        }

                        // Nodes that carry loads in the main report are joined to the collected
                        // notes by node, giving one sorted line per match in the form "node: rigid
                        // note,spring note".
                        var results = from r1 in sReport.LOADS_TBLs.Select(r => r.NODE).Distinct()
                                      join r2 in ResNoteDatas on r1 equals r2.REST_NODE
                                      orderby r1
                                      select string.Format("{0}: {1},{2}", r1, r2.REST_RIGID_USERNOTE, r2.REST_SPRING_USERNOTE);

                        if (results.Count() > 0)
                        {
                            string strRest = "Following nodes have User Input Notes.";
                            strRest += "\r\nAre these notes still valid?";
                            strRest += "\r\n" + string.Join("\r\n", results);
                            MessageBoxResult result = MessageBox.Show(strRest, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            // Only Yes copies the collected notes into the main report's rest note
                            // table, while No leaves them unapplied.
                            if (result == MessageBoxResult.Yes)
                                sReport.TableUpgrade_REST_NOTE_TBL_withUserNotes(ResNoteDatas);
                        }

                        // 1.3.6.3 - Ask user for keep the matches
                        int cnt_sPDF_withMatches = sPDFs.Where(r => r.sGenM != null 
                            && r.sGenM.CII_COOR_TBLs.Count() > 0 
                            && r.sReport != null 
                            && r.sReport.CII_COOR_TBLs.Count() > 0).Count();
                        // The default of true keeps existing matches. The question is asked only
                        // when at least one sPDF has coordinate rows in both its sGenM and its
                        // SReport, and No switches to resetting matches by 3D ISO.
                        bool Update_FILE_ID_3DISO_differed = true;
                        if (cnt_sPDF_withMatches > 0)
                        {
                            string str_confirm = "Some sPDFs already match with C2 elements.";
                            str_confirm += "\r\nClick 'Yes' to keep these matches.";
                            str_confirm += "\r\nClick 'No' to reset these matches per 3D ISO.";
                            MessageBoxResult msgbox_confirm = MessageBox.Show(str_confirm, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (msgbox_confirm == MessageBoxResult.No)
                                Update_FILE_ID_3DISO_differed = false;
                        }
                        UpdateSReportFILE_ID(Update_FILE_ID_3DISO_differed, true);
                    }

                    string msg_typo = "";
                    // IsRestNodeTypo returns whether it built a typo message and fills msg_typo by
                    // reference.
                    if (sReport.IsRestNodeTypo(ref msg_typo))
                    {
                        MessageBox.Show(msg_typo, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    #endregion

                    // This status is set only on the success path, just before Show_Changes runs.
                    lblStatus.Content = "Data Reading Completed";

                    Show_Changes();
                }
                else
                {
                    if (ErrMsg == "")
                    {
                        // The generic message covers the case where the data is not ready but the
                        // worker recorded no error text.
                        ErrMsg = "Unexpected error occurred during reading C2 report. \r\nPlease share the C2 report with stress lead.";
                    }

                    lblStatus.Content = ErrMsg;
                    MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            #region 1.4.1.4 Check Mislabeling
            var tmpLCases = sReport.LCASES_TBLs;
            // More than one load case with a null or empty name is taken to mean user-defined case
            // names, while a single unnamed case passes. Any earlier ErrMsg is shown instead of
            // this text.
            if (sReport.LCASES_TBLs.Where(r => (r.LCASE ?? "") == "").Count() > 1)
            {
                if (ErrMsg == "")
                {
                    ErrMsg = "C2 Report shows [User Defined Locasecase Names]. \r\nPlase recreate C2 report with [CAESARII Loadcase Name].";
                }

                lblStatus.Content = ErrMsg;
                MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion

            #region ASME B31.1/B31.3 detects of duplicate elements
            // ErrMsg is cleared here, so no error text from this handler is kept past this point.
            ErrMsg = "";
            // q finds elements that share the same from/to pair. q2 finds elements whose reverse
            // also exists, such as 10→20 together with 20→10.
            var q = sReport.CII_EL_TBLs.GroupBy(r => new { r.EL_FROM, r.EL_TO }).Where(r => r.Count() > 1);

            var q2 = from r1 in sReport.CII_EL_TBLs
                     join r2 in sReport.CII_EL_TBLs
                     on new { NODE1 = r1.EL_FROM, NODE2 = r1.EL_TO } equals new { NODE1 = r2.EL_TO, NODE2 = r2.EL_FROM }
                     select r1;

            // Both kinds of duplicates go into one message. This only reports them, and no element
            // is removed.
            if (q.Count() > 0 || q2.Count() > 0)
            {
                string errmsg = "There are duplicate elements in this file.\rnode numbers are:";
                foreach (var item in q)
                {
                    errmsg += string.Format("\rFrom: {0}, To: {1}", item.Key.EL_FROM, item.Key.EL_TO);
                }
                foreach (var item in q2)
                {
                    errmsg += string.Format("\rFrom: {0}, To: {1}", item.EL_FROM, item.EL_TO);
                }
                errmsg += "\r\rPlease update C2 file and recreate the report.";
                MessageBox.Show(errmsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion

            // checks 190424
            if (sReport.OUTPUT_DISPLACEMENTS_TBLs.Count > 0 && sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.CASE.Contains("SUS")).Count() == 0)
            {
                // This note appears only when displacements exist but no displacement case name
                // contains SUS.
                string strMsg = "Include (SUS) case displacements into CAESARII report to see displacement data.";
                MessageBox.Show(strMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }


            #region 1.5.6.6 Check RNode Based Rigid
            // Rigids with negative weight are joined to elements through EL_RBAUX, giving one row
            // per matching element for the user to fill in.
            var rigids_negativeWgt = from r1 in sReport.CII_RIGID_TBLs.Where(r=>r.RIGI_WGT <0)
                     join r2 in sReport.CII_EL_TBLs
                     on r1.RIGI_ID equals r2.EL_RBAUX
                     select new
                     {
                         r1.RIGI_ID, r1.RIGI_WGT,
                         r2.EL_ID, r2.EL_FROM, r2.EL_TO, r2.EL_NAME
                     };
            
            if (rigids_negativeWgt.Count() > 0)
            {
                // Each joined row becomes an editable entry, and an empty element name is shown as
                // N/A.
                List<USERINPUT_RB_TBL> qMissing0 = new List<USERINPUT_RB_TBL>();
                foreach (var item in rigids_negativeWgt)
                {
                    qMissing0.Add(new USERINPUT_RB_TBL()
                    {
                        EL_ID = item.EL_ID,
                        EL_FROM = item.EL_FROM,
                        EL_TO = item.EL_TO,
                        EL_NAME = item.EL_NAME == "" ? "N/A" : item.EL_NAME,
                        RIGI_ID = item.RIGI_ID,
                        RB_WGT = item.RIGI_WGT,
                    });
                }

                // The dialog edits the entries in place and receives the force unit from the input
                // units table for display.
                FrmUserInputforRB frmUi = new FrmUserInputforRB(qMissing0, sReport.INPUT_UNITS_TBL.FORCE);
                frmUi.ShowDialog();

                // Only entries the user set to zero or more are written back to the matching
                // rigid. For example, -1 changed to 25 sets RIGI_WGT to 25, while entries left
                // negative keep the rigid unchanged.
                foreach (var r2 in qMissing0.Where(r => r.RB_WGT >= 0))
                {
                    CII_RIGID_TBL tbl = sReport.CII_RIGID_TBLs.Where(r => r.RIGI_ID == r2.RIGI_ID).FirstOrDefault();
                    if (tbl != null)
                    {
                        tbl.RIGI_WGT = r2.RB_WGT;
                    }
                }
            }
            #endregion

            // The spreadsheet report is disposed and cleared at the end of every outcome, so each
            // read starts without one.
            if (C2SpreadsheetReport != null)
            {
                C2SpreadsheetReport.Dispose();
                C2SpreadsheetReport = null;
            }
        }
    }
}
