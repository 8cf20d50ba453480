/*
 * Stamps design data into each drawing PDF listed in C2ISOs, running as a BackgroundWorker job
 * that the UI can cancel. For each drawing, the source PDF is copied to its target path and a
 * dictionary of placeholder-to-text pairs is built. C2ISO.ImplementReplacementforPDF then writes
 * those values into the target, and the matching SPDF, if there is one, merges the result. Line
 * data for up to four slots comes from an SPDF (case 6), from the project spec database (cases 5
 * and 3), or as bare line numbers otherwise. Links to continuation drawings and shared break nodes
 * are resolved against the other entries of C2ISOs.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Win32;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace S_Report
{
    /// <summary>
    /// FrmC2ISOs.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmC2ISOs : Window
    {
       /// <summary>
       /// Progress goes out first through the IProgress argument with zero completed, then once per
       /// drawing through bworker.ReportProgress. Cancellation is checked at the start of each
       /// drawing and during copy retries. It sets e.Cancel and returns at once, which also skips
       /// the .DWG copy step at the end.
       /// </summary>
       private void UpgradeC2ISOasPDF(IProgress<ProgressReportModelforC2ISO> progress, System.ComponentModel.DoWorkEventArgs e)
        {
            // Holds the parts of a line number split on "-" in the spec-database branch; it is
            // reassigned for each line and read nowhere else.
            string[] NPSs;
            // The report object is sent once, with CompletedC2ISO at 0, before any drawing is
            // handled; later progress does not use it.
            ProgressReportModelforC2ISO report = new ProgressReportModelforC2ISO();
            int completed = 0;
            report.CompletedC2ISO = completed;
            progress.Report(report);
            // Drawings are handled one at a time in list order, and each one's dictionary is built
            // from scratch.
            foreach (C2ISO c2ISO in C2ISOs)
            {
                if (bworker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
                // Copying happens only when a target is set and differs from the source; when the
                // two paths are equal, the PDF is edited in place.
                if (c2ISO.Path_ISO_Target!="" && c2ISO.Path_ISO_Source != c2ISO.Path_ISO_Target)
                {
                    bool IsCopiedOK = false;
                    // The copy is retried every 100 ms until it succeeds. A target that is locked,
                    // for example open in a viewer, holds the worker here until it is released.
                    // Cancellation is checked between drawings and between retries.
                    do
                    {
                        try
                        {
                            File.Copy(c2ISO.Path_ISO_Source, c2ISO.Path_ISO_Target, true);
                            IsCopiedOK = true;
                            // The list box belongs to the UI thread, so the name is added through
                            // Dispatcher.Invoke; each successful copy adds one entry.
                            Dispatcher.Invoke(new Action(() => lstC2ISOs.Items.Add(Path.GetFileName(c2ISO.Path_ISO_Target))));
                        }
                        catch
                        {
                            if (bworker.CancellationPending == true)
                            {
                                e.Cancel = true;
                                return;
                            }
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    while (IsCopiedOK == false);

                }
                // Drawings with an empty target get no replacement here but are still counted as
                // completed below.
                if (c2ISO.Path_ISO_Target != "")
                {
                    // Maps each placeholder text to its replacement. Add throws on a repeated key,
                    // so each key below must be added only once per drawing. Slot keys stay unique
                    // because every slot number is filled either by one loop pass or by the
                    // padding, never both.
                    Dictionary<string, string> dic_Upgrade = new Dictionary<string, string>();
                    // Each ISO number followed by "?" becomes the bare number. Line numbers
                    // follow, with '^' turned into '-'. ISO numbers go in first, so when a line
                    // number equals an ISO number, the ISO entry keeps the key. Example: line A^1
                    // adds key "A^1?" with value "A-1".
                    foreach (string i in c2ISO.ISO_NOs)
                    {
                        if (dic_Upgrade.ContainsKey(i + "?") == false)
                        {
                            dic_Upgrade.Add(i + "?", i);
                        }
                    }

                    foreach (string i in c2ISO.LINE_NOs)
                    {
                        if (dic_Upgrade.ContainsKey(i + "?") == false)
                        {
                            dic_Upgrade.Add(i + "?", i.Replace('^', '-'));
                        }
                    }

                    // maxCount sets how many passes the slot loop makes: the SPDF's line count in
                    // case 6 with an SPDF, otherwise the drawing's own line count.
                    int maxCount = 0;
                    string s = "";
                    SPDF spdf = null;
                    if (sReport.C2ISOGenCase == 6)
                    {
                        // In case 6 the design data comes from the sPDF whose FILE_ID matches the
                        // first FILE_ID of this drawing. With no FILE_IDs, or no such sPDF, spdf
                        // stays null and the per-line branch below is used instead.
                        if (c2ISO.FILE_IDs.Count() > 0) spdf = sPDFs.Where(r => r.FILE_ID == c2ISO.FILE_IDs[0]).FirstOrDefault();
                    }
                    
                    // These per-field arrays start empty and are filled only for case 6 with an
                    // SPDF; the other branches never read them.
                    string[] lineNos = { }; string[] lineNpss = { }; string[] lineAreas = { };
                    string[] lineClasses = { }; string[] lineRatings = { }; string[] lineSgs = { }; string[] insulSpecs = { };
                    string[] pipeMatls = { }; string[] pipeSchs = { }; string[] pipeCas = { }; string[] insulThks = { }; string[] operTemps = { }; string[] operPresses = { }; string[] dgnTemps = { }; string[] dgnTempMaxs = { }; string[] dgnTempMins = { }; string[] dgnPresses = { };
                    string[] linePids = { }; string[] linePhases = { }; string[] insulDens = { }; string[] testPresses = { }; string[] testFlags = { };

                    if (sReport.C2ISOGenCase == 6 && spdf != null)
                    {
                        lineNos = spdf.LINE_NOs.ToArray();
                        maxCount = spdf.LINE_NOs.Count();
                        // Each field is a '|'-separated list in line order. A list shorter than
                        // the line count is padded below by reusing its last item. Split on a
                        // string always yields at least one item, so Last() has something to
                        // return.
                        lineNpss = spdf.LINE_NPS.Split('|');
                        lineAreas = spdf.LINE_AREA.Split('|');
                        lineClasses = spdf.LINE_CLASS.Split('|');
                        lineRatings = spdf.LINE_RATING.Split('|');
                        lineSgs = spdf.LINE_SG.Split('|');
                        insulSpecs = spdf.INSUL_SPEC.Split('|');
                        pipeMatls = spdf.PIPE_MATL.Split('|');
                        pipeSchs = spdf.PIPE_SCH.Split('|');
                        pipeCas = spdf.PIPE_CA.Split('|');
                        insulThks = spdf.INSUL_THK.Split('|');
                        operTemps = spdf.OPER_TEMP.Split('|');
                        operPresses = spdf.OPER_PRESS.Split('|');
                        dgnTemps = spdf.DGN_TEMP.Split('|');
                        dgnTempMaxs = spdf.DGN_TEMP_MAX.Split('|');
                        dgnTempMins = spdf.DGN_TEMP_MIN.Split('|');
                        dgnPresses = spdf.DGN_PRESS.Split('|');
                        linePids = spdf.LINE_PID.Split('|');
                        linePhases = spdf.LINE_PHASE.Split('|');
                        insulDens = spdf.INSUL_DEN.Split('|');
                        testPresses = spdf.TEST_PRESS.Split('|');
                        testFlags = spdf.TEST_FLAG.Split('|');
                    }
                    else
                    {
                        maxCount = c2ISO.LINE_NOs.Count;
                    }
                    // countNODRAG is the number of the last slot filled, and the template has
                    // slots 1 to 4. checkDuplicatedString records line numbers already given a
                    // slot and is used by the spec-database and fallback branches.
                    int countNODRAG = 0;
                    List<string> checkDuplicatedString = new List<string>();
                    for (int i = 0; i < maxCount; i++)
                    {
                        if (sReport.C2ISOGenCase == 6 && spdf != null)
                        {
                            // Only the first four lines get slots; later passes do nothing here,
                            // and repeats are not checked. Slot n reads item n-1 of each list.
                            // Example: LINE_NPS "2|4" with three lines gives slot 1 "2", slot 2
                            // "4" and slot 3 "4". Line number, NPS, area and class keep empty
                            // values as they are, while every later field shows "N/A" when empty.
                            // lineNos needs no fallback because it has exactly maxCount items.
                            if (countNODRAG < 4)
                            {
                                countNODRAG++;
                                dic_Upgrade.Add("[L_NO" + countNODRAG.ToString() + "]", lineNos[countNODRAG - 1].Replace('^', '-'));
                                s = (countNODRAG <= lineNpss.Count() ? lineNpss[countNODRAG - 1] : lineNpss.Last());
                                dic_Upgrade.Add("[NPS" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= lineAreas.Count() ? lineAreas[countNODRAG - 1] : lineAreas.Last());
                                dic_Upgrade.Add("[L_AREA" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= lineClasses.Count() ? lineClasses[countNODRAG - 1] : lineClasses.Last());
                                dic_Upgrade.Add("[L_CLASS" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= lineRatings.Count() ? lineRatings[countNODRAG - 1] : lineRatings.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[L_RATING" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= lineSgs.Count() ? lineSgs[countNODRAG - 1] : lineSgs.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[L_SG" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= insulSpecs.Count() ? insulSpecs[countNODRAG - 1] : insulSpecs.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[I_SPEC" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= pipeMatls.Count() ? pipeMatls[countNODRAG - 1] : pipeMatls.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[P_MATL" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= pipeSchs.Count() ? pipeSchs[countNODRAG - 1] : pipeSchs.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[P_SCH" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= pipeCas.Count() ? pipeCas[countNODRAG - 1] : pipeCas.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[P_CA" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= insulThks.Count() ? insulThks[countNODRAG - 1] : insulThks.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[I_THK" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= operTemps.Count() ? operTemps[countNODRAG - 1] : operTemps.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[O_T" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= operPresses.Count() ? operPresses[countNODRAG - 1] : operPresses.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[O_P" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= dgnTemps.Count() ? dgnTemps[countNODRAG - 1] : dgnTemps.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[D_T" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= dgnTempMaxs.Count() ? dgnTempMaxs[countNODRAG - 1] : dgnTempMaxs.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[D_T_MAX" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= dgnTempMins.Count() ? dgnTempMins[countNODRAG - 1] : dgnTempMins.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[D_T_MIN" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= dgnPresses.Count() ? dgnPresses[countNODRAG - 1] : dgnPresses.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[D_P" + countNODRAG.ToString() + "]", s);

                                s = (countNODRAG <= linePids.Count() ? linePids[countNODRAG - 1] : linePids.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[PID" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= linePhases.Count() ? linePhases[countNODRAG - 1] : linePhases.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[L_PHASE" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= insulDens.Count() ? insulDens[countNODRAG - 1] : insulDens.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[I_DEN" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= testPresses.Count() ? testPresses[countNODRAG - 1] : testPresses.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[T_P" + countNODRAG.ToString() + "]", s);
                                s = (countNODRAG <= testFlags.Count() ? testFlags[countNODRAG - 1] : testFlags.Last());
                                if (s == "") s = "N/A";
                                dic_Upgrade.Add("[TEST_FL" + countNODRAG.ToString() + "]", s);
                            }
                        }
                        else if ((sReport.C2ISOGenCase == 5 || sReport.C2ISOGenCase == 3) && config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null)
                        {
                            // Three parts from Split2 are read as area, fluid and serial, and two
                            // as fluid and serial. Any other count leaves all three as "_", which
                            // then matches only spec rows stored with those values. '^' in the
                            // serial becomes '-' before matching.
                            NPSs = c2ISO.LINE_NOs[i].Split2("-");
                            bool isAreaExist = false;
                            string AREA = "_";
                            string FLUID = "_";
                            string SERIAL = "_";
                            if (NPSs.Length == 3)
                            {
                                isAreaExist = true;
                                AREA = NPSs[0];
                                FLUID = NPSs[1];
                                SERIAL = NPSs[2].Replace('^', '-');
                            }
                            else if (NPSs.Length == 2)
                            {
                                FLUID = NPSs[0];
                                SERIAL = NPSs[1].Replace('^', '-');
                            }

                            List<S_LINE_SPEC_TBL> datum;
                            // Without an area, the match ignores UNIT. Rows are sorted by PSIZE as
                            // an integer, largest first, so the first row taken for a line is its
                            // largest size.
                            if (isAreaExist)
                            {
                                datum = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(r => r.UNIT == AREA && r.FLUID == FLUID && r.LINE == SERIAL).OrderByDescending(r => r.PSIZE.ToInt32()).ToList();
                            }
                            else
                            {
                                datum = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(r => r.FLUID == FLUID && r.LINE == SERIAL).OrderByDescending(r => r.PSIZE.ToInt32()).ToList();
                            }
                            foreach (S_LINE_SPEC_TBL dt in datum)
                            {
                                // A row fills a slot only while fewer than four are used and its
                                // line number has no slot yet. Once a line's first row is taken,
                                // the line is in checkDuplicatedString and its remaining rows are
                                // skipped. A line with no matching rows gets no slot, so later
                                // lines move up.
                                if (countNODRAG >= 4) continue;
                                if (!(checkDuplicatedString.Count == 0)) if (checkDuplicatedString.Contains(c2ISO.LINE_NOs[i])) continue;
                                countNODRAG++;
                                checkDuplicatedString.Add(c2ISO.LINE_NOs[i]);
                                s = dt.NPS;
                                // An empty NPS from the spec table blanks that placeholder in
                                // the drawing.
                                dic_Upgrade.Add("[NPS" + countNODRAG.ToString() + "]", s);
                                dic_Upgrade.Add("[L_AREA" + countNODRAG.ToString() + "]", dt.UNIT);
                                dic_Upgrade.Add("[L_NO" + countNODRAG.ToString() + "]", c2ISO.LINE_NOs[i].Replace('^', '-'));
                                dic_Upgrade.Add("[L_CLASS" + countNODRAG.ToString() + "]", dt.CLASS);
                                s = dt.LINE_RATING;
                                dic_Upgrade.Add("[L_RATING" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.T_SG;
                                dic_Upgrade.Add("[L_SG" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.ITCODE;
                                dic_Upgrade.Add("[I_SPEC" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.ITHICK.ToString();
                                dic_Upgrade.Add("[I_THK" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.OPER_TEMP;
                                dic_Upgrade.Add("[O_T" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.OPER_PRESS;
                                dic_Upgrade.Add("[O_P" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.DGN_TEMP.ToString();
                                dic_Upgrade.Add("[D_T" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.DGN_TEMP_MAX.ToString();
                                dic_Upgrade.Add("[D_T_MAX" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.DGN_TEMP_MIN.ToString();
                                dic_Upgrade.Add("[D_T_MIN" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.DGN_PRESS;
                                dic_Upgrade.Add("[D_P" + countNODRAG.ToString() + "]", s == "" ? "N/A" : (s == "" ? "N/A" : s));

                                s = dt.PID;
                                dic_Upgrade.Add("[PID" + countNODRAG.ToString() + "]", s == "" ? "N/A" : (s == "" ? "N/A" : s));
                                s = dt.NOTEFOR_ISO;
                                // NOTEISO keys are added only in this branch; the case 6 branch,
                                // the fallback branch and the padding leave them out.
                                dic_Upgrade.Add("[NOTEISO" + countNODRAG.ToString() + "]", s == "" ? "N/A" : (s == "" ? "N/A" : s));

                                s = dt.PHASE;
                                dic_Upgrade.Add("[L_PHASE" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.LINE_INSUL_D.ToString();
                                dic_Upgrade.Add("[I_DEN" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.TEST_HYD;
                                dic_Upgrade.Add("[T_P" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                s = dt.TEST_FLAG;
                                dic_Upgrade.Add("[TEST_FL" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                // Pipe material, schedule and corrosion allowance come from the
                                // first pipe spec row with the same size and class, joined to the
                                // material library on material code. Material reads as spec and
                                // grade joined by "-". The allowance is printed with three
                                // decimals, so 3 becomes "3.000". With no match, all three show
                                // "N/A".
                                var dp = prjSpecDB_SReport.S_PIPE_SPEC_TBLs.Where(r => r.PIPE_PSIZE == dt.PSIZE && r.PIPE_PIPESPEC == dt.CLASS).Join(LIB_MATL_TBL.DB_MATL_TBLs, r1 => r1.PIPE_MATCODE, r2 => r2.MATL_ID, (r1, r2) => new
                                {
                                    PIPE_PSCH = r1.PIPE_PSCH,
                                    PIPE_CA = r1.PIPE_CA,
                                    MATL_DESC = r2.MATL_SPEC + "-" + r2.MATL_GRADE
                                }).FirstOrDefault();
                                if (dp != null)
                                {
                                    s = dp.MATL_DESC.ToString();
                                    dic_Upgrade.Add("[P_MATL" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                    s = dp.PIPE_PSCH;
                                    dic_Upgrade.Add("[P_SCH" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                    s = dp.PIPE_CA.ToString("0.000");
                                    dic_Upgrade.Add("[P_CA" + countNODRAG.ToString() + "]", s == "" ? "N/A" : s);
                                }
                                else
                                {
                                    dic_Upgrade.Add("[P_MATL" + countNODRAG.ToString() + "]", "N/A");
                                    dic_Upgrade.Add("[P_SCH" + countNODRAG.ToString() + "]", "N/A");
                                    dic_Upgrade.Add("[P_CA" + countNODRAG.ToString() + "]", "N/A");
                                }
                            }
                        }
                        else
                        {
                            // The condition admits the first line and then any line number not yet
                            // in checkDuplicatedString, so a repeated line number gets one slot.
                            // Example: lines A, B, A give slot 1 = A and slot 2 = B. Only the line
                            // number is filled; area and class show "_" and every other field is
                            // empty text.
                            if (!(countNODRAG >= 4 || checkDuplicatedString.Count != 0) || !checkDuplicatedString.Contains(c2ISO.LINE_NOs[i]))
                            {
                                countNODRAG++;
                                checkDuplicatedString.Add(c2ISO.LINE_NOs[i]);
                                dic_Upgrade.Add("[NPS" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[L_AREA" + countNODRAG.ToString() + "]", "_");
                                dic_Upgrade.Add("[L_NO" + countNODRAG.ToString() + "]", c2ISO.LINE_NOs[i].Replace('^', '-'));
                                dic_Upgrade.Add("[L_CLASS" + countNODRAG.ToString() + "]", "_");

                                dic_Upgrade.Add("[L_RATING" + countNODRAG.ToString() + "]", "");

                                dic_Upgrade.Add("[L_SG" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[I_SPEC" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[P_MATL" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[P_SCH" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[P_CA" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[I_THK" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[O_T" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[O_P" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[D_T" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[D_T_MAX" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[D_T_MIN" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[D_P" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[PID" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[L_PHASE" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[I_DEN" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[T_P" + countNODRAG.ToString() + "]", "");
                                dic_Upgrade.Add("[TEST_FL" + countNODRAG.ToString() + "]", "");
                            }
                        }

                    }
                    // Slots above the last filled one, up to 4, are mapped to empty text for every
                    // field. Example: two filled slots lead to empty values for all fields of
                    // slots 3 and 4.
                    if (countNODRAG < 4)
                    {
                        for (int j = countNODRAG + 1; j <= 4; j++)
                        {
                            dic_Upgrade.Add("[NPS" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_AREA" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_NO" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_CLASS" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_RATING" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_SG" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[I_SPEC" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[P_MATL" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[P_SCH" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[P_CA" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[I_THK" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[O_T" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[O_P" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[D_T" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[D_T_MAX" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[D_T_MIN" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[D_P" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[PID" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[L_PHASE" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[I_DEN" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[T_P" + j.ToString() + "]", "");
                            dic_Upgrade.Add("[TEST_FL" + j.ToString() + "]", "");
                        }
                    }

                    // Project name, job name and drawing number are added only when non-empty, so
                    // an empty value leaves that key out of the dictionary; S_BY is always added.
                    if (sReport.PRJ_NAME != "") dic_Upgrade.Add("[PRJ_NAME]", sReport.PRJ_NAME);
                    dic_Upgrade.Add("[S_BY]", config_SReport.STRESSEDBY);
                    // The ELLALIA license uses JOBNAME2 for the job name and strips "SYSTEM# "
                    // from drawing numbers; all other licenses use the raw values.
                    s = MyLicense.Company == Companies.ELLALIA ? sReport.JOBNAME2 : sReport.JOBNAME;
                    if (s != "") dic_Upgrade.Add("[S_FILE]", s);
                    // The date is today's local date in yyyy-MM-dd form, so the empty check below
                    // always passes.
                    s = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                    if (s != "") dic_Upgrade.Add("[DATE]", s);
                    if (MyLicense.Company == Companies.ELLALIA)
                        s = c2ISO.ISO_NO.Replace("SYSTEM# ", "");
                    else
                        s = c2ISO.ISO_NO;
                    if (s != "") dic_Upgrade.Add("[DWG_NO]", s);
                    // Page text is C2ISO_ID plus one over the list size. Example: C2ISO_ID 0 in a
                    // list of 12 gives "1  OF  12", with two spaces on each side of OF.
                    s = (c2ISO.C2ISO_ID + 1).ToString() + "  OF  " + C2ISOs.Count.ToString();
                    dic_Upgrade.Add("[PAGES]", s);
                    // Each continuation reference in the drawing is itself used as a key. Its
                    // drawing is looked up by CAD file name, first as GetC2CADFilefromContDRG
                    // returns it, then with '.' replaced by '_'. A found drawing with no ISO_NO
                    // gets an error text, and an unfound one adds no entry.
                    foreach (string contDRG in c2ISO.CADFiles_Continue_Org)
                    {
                        var datum = C2ISOs.Where(r => r.CADFile == C2ISO.GetC2CADFilefromContDRG(contDRG)).FirstOrDefault();
                        if (datum == null)
                        {
                            datum = C2ISOs.Where(r => r.CADFile == C2ISO.GetC2CADFilefromContDRG(contDRG).Replace('.', '_')).FirstOrDefault();
                        }
                        if (datum != null)
                        {
                            if (datum.ISO_NO != null)
                            {
                                if (MyLicense.Company == Companies.ELLALIA)
                                {
                                    dic_Upgrade.Add(contDRG, datum.ISO_NO.Replace("SYSTEM# ", ""));
                                }
                                else
                                {
                                    dic_Upgrade.Add(contDRG, datum.ISO_NO);
                                }
                            }
                            else
                            {
                                dic_Upgrade.Add(contDRG, contDRG + " - Iso Break Error");
                            }
                        }
                    }

                    // Each break node of this drawing is matched to the first other drawing that
                    // lists the same node, and "[NODE==n]" maps to that drawing's number. A node
                    // shared with no other drawing gets "C2 PCF Break Error", and a match with a
                    // null ISO_NO gives null as the value.
                    foreach (int node_C2PCF_B in c2ISO.Nodes_C2PCF_B)
                    {
                        var datum = C2ISOs.Where(r => r.C2ISO_ID != c2ISO.C2ISO_ID && r.Nodes_C2PCF_B.Contains(node_C2PCF_B)).FirstOrDefault();
                        if (datum != null)
                        {
                            if (MyLicense.Company == Companies.ELLALIA)
                            {
                                dic_Upgrade.Add("[NODE==" + node_C2PCF_B.ToString() + "]", datum.ISO_NO == null ? null : datum.ISO_NO.Replace("SYSTEM# ", ""));
                            }
                            else
                            {
                                dic_Upgrade.Add("[NODE==" + node_C2PCF_B.ToString() + "]", datum.ISO_NO);
                            }
                        }
                        else
                        {
                            dic_Upgrade.Add("[NODE==" + node_C2PCF_B.ToString() + "]", "C2 PCF Break Error");
                        }
                    }

                    // All replacements are applied to the target PDF in one call, only after the
                    // dictionary is complete.
                    C2ISO.ImplementReplacementforPDF(c2ISO.Path_ISO_Target, dic_Upgrade);

                    // The SPDF whose Name_sPDF2 equals the target's file name without extension is
                    // flagged as having a C2ISO page and then merges the updated PDF; without such
                    // an SPDF nothing is merged.
                    SPDF datum_1 = sPDFs.Where(r => r.Name_sPDF2 == Path.GetFileNameWithoutExtension(c2ISO.Path_ISO_Target)).FirstOrDefault();
                    if (datum_1 != null)
                    {
                        datum_1.IsC2ISO = true;
                        datum_1.MergePDFPageintosPDF(datum_1.IsWithDesignISO, datum_1.IsC2ISO, c2ISO.Path_ISO_Target);
                    }

                    // Set only after replacement and merge have returned without throwing.
                    c2ISO.IsDesignDataUpdated = true;
                }
               

                // completed counts every drawing, including those skipped for an empty target. The
                // percentage uses integer division: 1 of 3 gives 33, and the last drawing always
                // gives 100.
                completed++;
                int progressPercentage = completed * 100 / C2ISOs.Count();

                bworker.ReportProgress(progressPercentage, (completed.ToString() + " of " + C2ISOs.Count.ToString() + " Upgraded."));
            }
            // For PELTETIX and Companies.NONE, the .DWG beside each copied source PDF is copied
            // next to the target under the target's base name. Any failure, such as a missing
            // .DWG, is caught and ignored without retry, and the loop moves on.
            if (MyLicense.Company == Companies.PELTETIX || MyLicense.Company == Companies.NONE)
            {
                foreach (C2ISO c2ISO in C2ISOs)
                {
                    if (c2ISO.Path_ISO_Target != "" && c2ISO.Path_ISO_Source != c2ISO.Path_ISO_Target)
                    {
                        // Example: source C:\a\X.pdf and target D:\b\Y.pdf copy C:\a\X.DWG to
                        // D:\b\Y.DWG.
                        string CopyFrom = Path.Combine(Path.GetDirectoryName(c2ISO.Path_ISO_Source), Path.GetFileNameWithoutExtension(c2ISO.Path_ISO_Source) + ".DWG");
                        string CopyTo = Path.Combine(Path.GetDirectoryName(c2ISO.Path_ISO_Target), Path.GetFileNameWithoutExtension(c2ISO.Path_ISO_Target) + ".DWG");
                        try
                        {
                            File.Copy(CopyFrom, CopyTo, true);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
    }
}
