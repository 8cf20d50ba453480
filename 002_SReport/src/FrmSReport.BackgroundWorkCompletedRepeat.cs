/*
 * Finishes a report read once the background worker stops. It reports a cancellation or error
 * through ErrMsg. After a good read it runs consistency checks on the parsed sReport tables and
 * shows each finding in a message box. It enables the menus, collects choices through modal
 * dialogs (spring-hot load cases, valid temperatures, rigid weights) and merges the reports held
 * in sPDFs. ErrMsg is shared state: the worker and TableUpgrade_HANGERS_CAESARII write it, this
 * handler shows it and clears it before the trailing checks, which run after every completion,
 * cancelled ones included.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Data;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace S_Report
{
    public partial class FrmSReport
    {
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // On cancellation, an empty ErrMsg means the user stopped the read. A non-empty
                // one is an error, so it is shown and then cleared.
                if (ErrMsg == "")
                {
                    lblStatus.Content = "Data Reading Stopped by User";
                }
                else
                {
                    lblStatus.Content = ErrMsg;
                    MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    ErrMsg = "";
                }
            }
            else
            {
                // The success path needs both an empty ErrMsg and IsDataReady; if either fails,
                // control goes to the generic error branch further down.
                if (ErrMsg == "" && sReport.IsDataReady)
                {
                    if ((sReport.L_HANGERS_TBLs.Count) > 0)
                    {
                        // get all case number for spring hanger spring/hot loadcases and ask user to select one
                        List<Int32> SpringHotLoadCaseNums = new List<Int32>();
                        // Only case numbers that appear in the restraint output count; the
                        // RemoveAll below then drops, in place, every other load case except the
                        // "(HGR)" one. Example: the output has cases 1 and 3 and LCASES_TBLs lists
                        // 1, 2, 3 and an (HGR) case 4, so only case 2 is removed, and later
                        // dialogs see the reduced list.
                        var hgrCaseNums = sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => r.LCASE_NUM).Distinct().ToList();
                        sReport.LCASES_TBLs.RemoveAll(r => r.LCASE != "(HGR)" && !hgrCaseNums.Contains(r.LCASE_NUM));
                        var qSelectedLoadcases = sReport.LCASES_TBLs.Where(r => r.LCASE_ISFORSPRHOT);
                        if (qSelectedLoadcases.Count() > 0) SpringHotLoadCaseNums = qSelectedLoadcases.Select(r => r.LCASE_NUM).ToList();
                        else
                        {
                            // Pre-select a loadcase with(OPE) if no spring hot designated
                            LCASES_TBL _preselect = sReport.LCASES_TBLs.Where(r => r.LCASE.Contains("(OPE)")).OrderBy(r => r.LCASE_NUM).FirstOrDefault();
                            if (_preselect != null) SpringHotLoadCaseNums.Add(_preselect.LCASE_NUM);
                        }

                        // ShowDialog blocks until the dialog closes, and the case numbers used
                        // afterwards are the ones the dialog exposes in its SpringHotLoadCaseNums.
                        FrmSelectLoadCase selectLoadCases = new FrmSelectLoadCase(sReport);
                        selectLoadCases.ShowDialog();

                        SpringHotLoadCaseNums = selectLoadCases.SpringHotLoadCaseNums;
                        // Any failure in the hanger table upgrade comes back through ErrMsg by
                        // reference, which decides the branch below.
                        sReport.TableUpgrade_HANGERS_CAESARII(textlines, SpringHotLoadCaseNums, ref ErrMsg);
                        if (ErrMsg != "")
                        {
                            lblStatus.Content = ErrMsg;
                            MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            // Check whether spring hanger info is incorrect in C2 report
                            var numSpring = sReport.L_HANGERS_TBLs.Where(r => r.COLD_LOAD_THE == 0).Select(r => r.NODE);
                            // Each hanger with COLD_LOAD_THE equal to zero is suspect. If all
                            // hangers are zero, the hanger section is treated as absent; otherwise
                            // only the zero nodes are listed. Example: 4 hangers with 4 zeros
                            // gives the missing-report error, while 1 zero out of 4 names that one
                            // node.
                            if (numSpring.Count() > 0)
                            {
                                if (numSpring.Count() == sReport.L_HANGERS_TBLs.Count())
                                {
                                    lblStatus.Content = "C2 Report is missing Hanger Report.";
                                    var msg1 = lblStatus.Content.ToString();
                                    MessageBox.Show(msg1, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                else
                                {
                                    lblStatus.Content = "Something wrong in user defined springs.";
                                    var msg2 = $"Please check [Spring Hanger] user definition data (cold loads and/or spring rates) at folloiwng node(s)\r\n\r\n{string.Join("\r\n", numSpring)}";
                                    MessageBox.Show(msg2, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }

                    // Check whether spring cnodes have colocated displacemetss
                    if (sReport.L_HANGERS_TBLs.Where(r => r.CNODE != 0).Count() > 0)
                    {
                        // For hangers with a positive CNODE, the restraint rows at the hanger node
                        // supply the load cases. The left joins with DefaultIfEmpty, followed by
                        // the null test, keep only the cases where the CNODE has neither a
                        // displacement nor a restraint row with the same case number. Example:
                        // hanger 100 with CNODE 200 is restrained in case 2, and node 200 has no
                        // rows in case 2, so case 2's name is reported.
                        var cltbl = (from a in sReport.L_HANGERS_TBLs.Where(r => r.CNODE > 0)
                                     join b in sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => new { NODE = r.NODE, CNODE = r.CNODE, CASE = r.CASE, LCASE_NUM = r.LCASE_NUM }) on a.NODE equals b.NODE
                                     join r2 in sReport.OUTPUT_DISPLACEMENTS_TBLs.Select(r => new { LCASE_NUM = r.LCASE_NUM, NODE = r.NODE }) on new { LCASE_NUM = b.LCASE_NUM, NODE = a.CNODE } equals (new { LCASE_NUM = r2.LCASE_NUM, NODE = r2.NODE })
                                     into r2D
                                     from r2 in r2D.DefaultIfEmpty()
                                     join r3 in sReport.OUTPUT_RESTRAINTS_TBLs.Select(r => new { LCASE_NUM = r.LCASE_NUM, NODE = r.NODE }) on new { LCASE_NUM = b.LCASE_NUM, NODE = a.CNODE } equals (new { LCASE_NUM = r3.LCASE_NUM, NODE = r3.NODE })
                                     into r3D
                                     from r3 in r3D.DefaultIfEmpty()
                                     where (r2 == null) && (r3 == null)
                                     select (b.CASE)).Distinct();
                        if (cltbl.Count() > 0)
                        {
                            var msg = "There are spring supports connected by CNode.\r\nBut displacements for following load cases are missing.";
                            msg += $"\r\n{string.Join("\r\n", cltbl)}";
                            msg += "\r\n\r\nDisplacements are incorrect for springs supports.";
                            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // Check displacement filters
                    var qFilter = sReport.OUTPUT_DISPLACEMENTS_TBLs.GroupBy(r => r.LCASE_NUM)
                        .Select(gr => new { Key = gr.Key, Count = gr.Count() });
                    // The Count guard keeps Max and Min off an empty sequence, which would throw.
                    // Unequal row counts per load case trigger the warning, for example 50
                    // displacement rows in case 1 and 48 in case 2.
                    if (qFilter.Count() > 0)
                    {
                        if (qFilter.Max(r => r.Count) != qFilter.Min(r => r.Count))
                        {
                            var msg = "It seems that filters are applied to displacements.";
                            msg += "\r\nThe support loads can be missing becuase of the filters.";
                            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // Check overwrapped nodes
                    var olNodes = new List<Int32>();
                    // The list is filled through the ref parameter; an empty list means no
                    // warning.
                    sReport.Return_Nodes_Overwrapped(ref olNodes);
                    if (olNodes.Count() > 0)
                    {
                        var msg = "There are overwrapped nodes.";
                        msg += "\r\nCheck following nodes.";
                        msg += $"\r\n{string.Join("\r\n", olNodes)}";
                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    // These menus are enabled here, but the licence test further down sets the
                    // export and show-report entries again.
                    mnuShowReport.IsEnabled = true;
                    mnuExportLoadTable.IsEnabled = true;
                    mnuCoordiatesShift.IsEnabled = true;
                    mnuShowPlot.IsEnabled = true;

                    // The project spec database is optional, and PRJ_NAME is only overwritten when
                    // the database opens and reports itself available.
                    if (config_SReport.ISPRJSPECDB.ToBool())
                    {
                        prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                        if (prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                            sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        }
                    }

                    // If defined set valid temperatore
                    LOADS_TBL.ValidTs = null;
                    // ValidTs is reset to null on every read and stays null unless this licence
                    // branch runs, in which case it becomes a list that can be empty.
                    if (MyLicense.Company == Companies.GARNEMEX)
                    {
                        //Check if there is an defined hot
                        bool?[] IsTs = new bool?[10];
                        foreach (var _opercase in sReport.LCASES_TBLs.Where(r => r.LCASE == "(OPE)" && r.LCASEDESC2 != null))
                        {
                            for (int i = 1; i <= 9; i++)
                            {
                                if (_opercase.LCASEDESC2.Contains($"T{i}"))
                                {
                                    IsTs[i] = true;
                                }
                            }
                        }
                        LOADS_TBL.ValidTs = new List<String>();
                        // The dialog receives the flags and may change them. Only slots that are
                        // exactly true after it closes become "T1" to "T9" entries in ValidTs.
                        var _FrmValidTsGARNEMEX = new FrmValidTsGARNEMEX() { IsTs = IsTs };
                        _FrmValidTsGARNEMEX.ShowDialog();
                        for (int i = 1; i <= 9; i++)
                        {
                            if (_FrmValidTsGARNEMEX.IsTs[i] == true)
                            {
                                LOADS_TBL.ValidTs.Add($"T{i}");
                            }
                        }
                    }

                    // The report is shown straight away, with null passed as the event arguments.
                    MnuShowReport_Click(sender, null);

                    // Export and show-report stay enabled only if the licensed items include the
                    // SReport item; otherwise they are disabled again.
                    if (License_SReport.Licensed_Items.Contains((int)Item_SReport.SReport))
                    {
                        mnuExportLoadTable.IsEnabled = true;
                        mnuShowReport.IsEnabled = true;
                    }
                    else
                    {
                        mnuExportLoadTable.IsEnabled = false;
                        mnuShowReport.IsEnabled = false;
                    }

                    if (sPDFs.Count > 0)
                    {
                        // Retrive sReport from PDF
                        foreach (var r in sPDFs.Where(r => r.StrSReport != ""))
                        {
                            var _compsuiteStress = false;
                            r.sReport = new SReport(sReport.NorthDir);
                            r.sReport.Process(r.StrSReport, r.Name_sPDF2, r.FILE_ID, ref _compsuiteStress, isFromReport: false);
                        }

                        // Remove duplicated user input notes
                        var notes = new List<REST_NOTE_BU_TBL>();
                        var r_spdf_sreport = sPDFs.Where(r => r.sReport != null);
                        foreach (var _spdf in r_spdf_sreport)
                        {
                            REST_NOTE_BU_TBL.AppendfromEachSReport(notes, _spdf.sReport.REST_NOTE_TBLs);
                        }

                        // Check whether user input notes are available
                        var _queryResult = sReport.LOADS_TBLs.Select(r => r.NODE).Distinct()
                            .Join(notes, r1 => r1, r2 => r2.REST_NODE, (r1, r2) => new { r1, r2 })
                            .OrderBy(a => a.r1)
                            .Select(a => $"{a.r1}: {a.r2.REST_RIGID_USERNOTE},{a.r2.REST_SPRING_USERNOTE}");

                        if (_queryResult.Count() > 0)
                        {
                            var _msg = "Following nodes have User Input Notes.";
                            _msg += "\r\nAre these notes still valid?";
                            _msg += $"\r\n{string.Join("\r\n", _queryResult)}";
                            var result1 = MessageBox.Show(_msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            // The notes are applied to the main report only on Yes; No leaves its
                            // note table as parsed.
                            if (result1 == MessageBoxResult.Yes)
                            {
                                sReport.TableUpgrade_REST_NOTE_TBL_withUserNotes(notes);
                            }
                        }

                        //To keep reservoir node name mapping to C2 report, Reset all mamtch
                        var _numMatch = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 && r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).Count();
                        // The flag defaults to true, also when no sPDF qualifies, and answering No
                        // is the only way to pass false.
                        var isResetMatchWithC2 = true;
                        if (_numMatch > 0)
                        {
                            var msg = "Some sPDFs already match with C2 elements.";
                            msg += "\r\nClick 'Yes' to keep these matches.";
                            msg += "\r\nClick 'No' to reset these matches per 3D ISO.";
                            var result = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.No) isResetMatchWithC2 = false;
                        }
                        UpdateSReportFILE_ID(isResetMatchWithC2, true);
                    }

                    var strRestNodeTypo = "";
                    // The check fills the warning text by reference and returns true when there is
                    // something to show.
                    if (sReport.IsRestNodeTypo(ref strRestNodeTypo))
                    {
                        MessageBox.Show(strRestNodeTypo, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    lblStatus.Content = "Data Reading Completed";
                    Show_Changes();
                }
                else
                {
                    // A failed read that left no message gets a generic one, so the user always
                    // sees an error.
                    if (ErrMsg == "")
                    {
                        ErrMsg = "Unexpected error occurred during reading C2 report. \r\nPlease share the C2 report with stress lead.";
                    }
                    lblStatus.Content = ErrMsg;
                    MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // This runs on every path: more than one load case with a null or empty name is taken
            // as a report using user-defined names. It only fills ErrMsg when that is still empty.
            if (sReport.LCASES_TBLs.Where(r => (r.LCASE ?? "") == "").Count() > 1)
            {
                if (ErrMsg == "")
                {
                    ErrMsg = "C2 Report shows [User Defined Locasecase Names]. \r\nPlase recreate C2 report with [CAESARII Loadcase Name].";
                }
                lblStatus.Content = ErrMsg;
                MessageBox.Show(ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // ErrMsg is cleared here so that the next read starts with no error carried over.
            ErrMsg = "";

            // qDup1 finds element node pairs listed more than once in the same direction. qDup2
            // finds elements whose reversed pair also exists, so 10→20 and 20→10 each appear once
            // in qDup2.
            var qDup1 = sReport.CII_EL_TBLs.GroupBy(r => new { r.EL_FROM, r.EL_TO }).Where(r => r.Count() > 1);
            var qDup2 = sReport.CII_EL_TBLs.Join(sReport.CII_EL_TBLs, r1 => new { NODE1 = r1.EL_FROM, NODE2 = r1.EL_TO }, r2 => new { NODE1 = r2.EL_TO, NODE2 = r2.EL_FROM }, (r1, r2) => r1);

            if (qDup1.Count() > 0 || qDup2.Count() > 0)
            {
                var strDups = $"There are duplicate elements in this file.\rnode numbers are:";
                foreach (var _d in qDup1)
                {
                    strDups += $"\rFrom: {_d.Key.EL_FROM}, To: {_d.Key.EL_TO}";
                }
                foreach (var _d in qDup2)
                {
                    strDups += $"\rFrom: {_d.EL_FROM}, To: {_d.EL_TO}";
                }
                strDups += "\r\rPlease update C2 file and recreate the report.";
                MessageBox.Show(strDups, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The hint appears only when displacements exist but no row's CASE contains "SUS".
            if (sReport.OUTPUT_DISPLACEMENTS_TBLs.Count > 0 && sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.CASE.Contains("SUS")).Count() == 0)
            {
                var msg = "Include (SUS) case displacements into CAESARII report to see displacement data.";
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Fill rigid weight
            var qRigInfo = sReport.CII_RIGID_TBLs.Where(r => r.RIGI_WGT < 0)
                .Join(sReport.CII_EL_TBLs, r1 => r1.RIGI_ID, r2 => r2.EL_RBAUX,
                (r1, r2) => new { r1.RIGI_ID, r1.RIGI_WGT, r2.EL_ID, r2.EL_FROM, r2.EL_TO, r2.EL_NAME });

            if (qRigInfo.Count() > 0)
            {
                // An empty element name is shown as "N/A" in the dialog.
                var r2List = new List<USERINPUT_RB_TBL>();
                foreach (var rb in qRigInfo)
                {
                    r2List.Add(new USERINPUT_RB_TBL()
                    {
                        EL_ID = rb.EL_ID,
                        EL_FROM = rb.EL_FROM,
                        EL_TO = rb.EL_TO,
                        EL_NAME = (rb.EL_NAME != "" ? rb.EL_NAME : "N/A"),
                        RIGI_ID = rb.RIGI_ID,
                        RB_WGT = rb.RIGI_WGT
                    });
                }
                // The force unit from the input units goes to the dialog with the rows, and the
                // weights are read back from r2List after it closes.
                var _FrmUserInputforRB = new FrmUserInputforRB(r2List, sReport.INPUT_UNITS_TBL.FORCE);
                _FrmUserInputforRB.ShowDialog();

                // Only non-negative weights are copied back, to the first rigid with that ID. When
                // several elements share a rigid, the last entry in the list wins.
                foreach (var r2_2 in r2List.Where(r => r.RB_WGT >= 0))
                {
                    var rigi = sReport.CII_RIGID_TBLs.Where(r => r.RIGI_ID == r2_2.RIGI_ID).FirstOrDefault();
                    if (rigi != null)
                    {
                        rigi.RIGI_WGT = r2_2.RB_WGT;
                    }
                }
            }

            // The spreadsheet report is disposed and set to null, so the next read starts without
            // it.
            if (C2SpreadsheetReport != null)
            {
                C2SpreadsheetReport.Dispose();
                C2SpreadsheetReport = null;
            }

        }
    }
}
