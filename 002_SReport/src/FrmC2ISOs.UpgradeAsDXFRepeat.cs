/*
 * Rewrites the target text file of each entry in C2ISOs by filling bracketed placeholder tags, and
 * writes the results out on background tasks. For each entry, the source is copied to the target
 * when the two paths differ. The target is then read as ISO-8859-1, its '?' and '^' characters are
 * cleaned, and up to four numbered slots of line tags are filled from one of three sources chosen
 * by sReport.C2ISOGenCase: the pipe-separated columns of a matching SPDF in case 6, rows of the
 * project spec database in cases 5 and 3, or blanks otherwise. Leftover slot tags are then
 * cleared, header tags are filled, and whole lines holding break or [NODE==n] markers are replaced
 * by the matching entry's ISO_NO. Cancellation and progress go through bworker once per entry, and
 * queued writes are awaited before returning, except on cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.Concurrent;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro.Extensions;
using System.Data;
using DocumentFormat.OpenXml;
using RalleTro;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmC2ISOs.xaml
    /// </summary>
    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// Walks C2ISOs in order on the background worker. Tag substitution for one file runs while
        /// writes of earlier files may still be running on the thread pool. Progress is reported
        /// through bworker.ReportProgress after each entry.
        /// </summary>
        private async Task UpgradeC2ISOasDXF(IProgress<ProgressReportModelforC2ISO> progress, DoWorkEventArgs e)
        {
            // Collects one write task per processed file. They are awaited together at the end, or
            // when a copy fails, so writes overlap with the substitution of the next file.
            var tasks = new List<Task>();
            string tmpStr = "";
            // ii counts the slots filled for the current file and is reset per file. jj is the
            // line loop index and is reused later as the slot number 1 to 4 in the clearing loop.
            // count_line_no is set again for each file before the line loop reads it.
            int ii, jj = 0, count_line_no = 0;
            int upgraded = 0;
            // Used only in the case 5 and 3 branch, where it holds the '-' separated parts of one
            // line number.
            string[] divStr;
            foreach (var r1_1 in C2ISOs)
            {
                // Checked once per entry, before any copy or read. On cancel the method returns at
                // once, and writes already queued in tasks are not awaited here.
                if (bworker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // A copy happens only when a target is set and differs from the source. When the
                // two paths are equal, the file is read and rewritten in place.
                if (r1_1.Path_ISO_Target != "" && r1_1.Path_ISO_Source != r1_1.Path_ISO_Target)
                {
                    // When TryCopyWithRetry reports failure, the writes already queued are awaited
                    // and the whole run ends; later entries get no copy, no rewrite and no
                    // progress report.
                    if (!TryCopyWithRetry(r1_1.Path_ISO_Source, r1_1.Path_ISO_Target, e, 10000))
                    {
                        await Task.WhenAll(tasks);
                        return;
                    }
                }
                // An entry with an empty target skips all content work, but it still counts toward
                // progress below.
                if (r1_1.Path_ISO_Target != "")
                {
                    var ans = r1_1; // capture foreach variable in lambda
                    // Reads the whole file in one piece. ISO-8859-1 maps each byte to one char, so
                    // the text is handled as single-byte characters.
                    string lString = System.IO.File.ReadAllText(ans.Path_ISO_Target, Encoding.GetEncoding("iso-8859-1"));
                    // Removes the '?' that directly follows the ISO_NO of any entry in C2ISOs,
                    // keeping the number itself.
                    foreach (var c2 in C2ISOs)
                    {
                        lString = lString.Replace(c2.ISO_NO + "?", c2.ISO_NO);
                    }
                    // All remaining '?' are dropped and each '^' becomes '-', so "A^1?" ends as
                    // "A-1". Tag replacement and the marker-line matching further down both work
                    // on this cleaned text.
                    lString = lString.Replace("?", "").Replace('^', '-');
                    SPDF sPDF = null;
                    if (sReport.C2ISOGenCase == 6)
                    {
                        // In case 6 the SPDF is the one whose PID equals the entry's first
                        // FILE_ID. Where(...).First() throws when no SPDF matches. When FILE_IDs
                        // is empty, sPDF stays null and the entry falls through to the else
                        // branches below.
                        if (ans.FILE_IDs.Count() > 0)
                            sPDF = sPDFs.Where(p => p.PID == ans.FILE_IDs.First()).First();
                    }
                    // Every column array starts empty so none is null outside case 6. They are
                    // read only in the case 6 branch, whose condition also needs sPDF.
                    string[] lINE_NOs = new string[] { };
                    string[] nPSs = new string[] { }, lINE_AREAs = new string[] { }, lINE_CLASSs = new string[] { }, lINE_RATINGs = new string[] { }, lINE_SGs = new string[] { }, iNSUL_SPECs = new string[] { };
                    string[] pIPE_MATLs = new string[] { }, pIPE_SCHs = new string[] { }, pIPE_CAs = new string[] { }, iNSUL_THKs = new string[] { }, oPER_TEMPs = new string[] { }, oPER_PRESSs = new string[] { };
                    string[] dGN_TEMPs = new string[] { }, dGN_TEMP_MAXs = new string[] { }, dGN_TEMP_MINs = new string[] { }, dGN_PRESSs = new string[] { };
                    string[] lINE_PIDs = new string[] { }, lINE_PHASEs = new string[] { }, iNSUL_DENs = new string[] { }, tEST_PRESSs = new string[] { }, tEST_FLAGs = new string[] { };
                    if (sReport.C2ISOGenCase == 6 && sPDF != null)
                    {
                        // count_line_no comes from LINE_NOs alone, so the number of slots
                        // attempted is decided by the line list, not by the length of any split
                        // column.
                        lINE_NOs = sPDF.LINE_NOs.ToArray();
                        count_line_no = sPDF.LINE_NOs.Count();
                        // Each SPDF column is one string holding one value per line position,
                        // separated by '|'. For example, a LINE_NPS of "2|4" gives nPSs {"2","4"}.
                        nPSs = sPDF.LINE_NPS.Split('|'); lINE_AREAs = sPDF.LINE_AREA.Split('|'); lINE_CLASSs = sPDF.LINE_CLASS.Split('|'); lINE_RATINGs = sPDF.LINE_RATING.Split('|'); lINE_SGs = sPDF.LINE_SG.Split('|'); iNSUL_SPECs = sPDF.INSUL_SPEC.Split('|');
                        pIPE_MATLs = sPDF.PIPE_MATL.Split('|'); pIPE_SCHs = sPDF.PIPE_SCH.Split('|'); pIPE_CAs = sPDF.PIPE_CA.Split('|'); iNSUL_THKs = sPDF.INSUL_THK.Split('|'); oPER_TEMPs = sPDF.OPER_TEMP.Split('|'); oPER_PRESSs = sPDF.OPER_PRESS.Split('|');
                        dGN_TEMPs = sPDF.DGN_TEMP.Split('|'); dGN_TEMP_MAXs = sPDF.DGN_TEMP_MAX.Split('|'); dGN_TEMP_MINs = sPDF.DGN_TEMP_MIN.Split('|'); dGN_PRESSs = sPDF.DGN_PRESS.Split('|');
                        lINE_PIDs = sPDF.LINE_PID.Split('|'); lINE_PHASEs = sPDF.LINE_PHASE.Split('|'); iNSUL_DENs = sPDF.INSUL_DEN.Split('|'); tEST_PRESSs = sPDF.TEST_PRESS.Split('|'); tEST_FLAGs = sPDF.TEST_FLAG.Split('|');
                    }
                    else
                    {
                        // Without a usable SPDF, the loop runs over the entry's own LINE_NOs, and
                        // the branch is chosen per line by the conditions below.
                        count_line_no = ans.LINE_NOs.Count;
                    }

                    // Slot numbers in the tags are 1-based. ii is incremented before use, so the
                    // first filled slot writes into tags ending in 1.
                    ii = 0;
                    // Records line numbers already placed in a slot for this file. A repeated line
                    // number in LINE_NOs therefore does not take a second slot in the
                    // spec-database and blank branches. Case 6 does not use this list.
                    var full_Line_nos = new List<string>();
                    for (jj = 0; jj < count_line_no; jj++)
                    {
                        if(sReport.C2ISOGenCase == 6 && sPDF != null)
                        {
                            // Case 6 fills slots by position: line jj goes to slot jj+1, and lines
                            // after the fourth are ignored. Repeated line numbers are not filtered
                            // here.
                            if (ii < 4)
                            {
                                ii++;
                                // When a column has fewer values than the slot number, its last
                                // value is reused. For example, lINE_AREAs {"A","B"} with ii = 3
                                // gives "B". String.Split always returns at least one element, so
                                // Last() has a value to return. Each field has a long and a short
                                // tag form, and both get the same value.
                                tmpStr = ii <= lINE_AREAs.Count() ? lINE_AREAs[ii - 1] : lINE_AREAs.Last();
                                lString = lString.Replace("[LINE_AREA" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[L_AREA" + ii.ToString() + "]", tmpStr);

                                // NPS, area and class keep an empty value as empty. The fields
                                // from rating onward turn an empty value into "N/A".
                                tmpStr = ii <= nPSs.Count() ? nPSs[ii - 1] : nPSs.Last();
                                lString = lString.Replace("[NPS" + ii.ToString() + "]", tmpStr);

                                // Unlike the columns, the line number is indexed with no fallback.
                                // Here ii - 1 equals jj, which stays below count_line_no, the
                                // length of lINE_NOs.
                                lString = lString.Replace("[LINE_NO" + ii.ToString() + "]", lINE_NOs[ii - 1].Replace('^', '-'));
                                lString = lString.Replace("[L_NO" + ii.ToString() + "]", lINE_NOs[ii - 1].Replace('^', '-'));

                                tmpStr = ii <= lINE_CLASSs.Count() ? lINE_CLASSs[ii - 1] : lINE_CLASSs.Last();
                                lString = lString.Replace("[LINE_CLASS" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[L_CLASS" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= lINE_RATINGs.Count() ? lINE_RATINGs[ii - 1] : lINE_RATINGs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[LINE_RATING" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[L_RATING" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= lINE_SGs.Count() ? lINE_SGs[ii - 1] : lINE_SGs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[LINE_SG" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[L_SG" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= iNSUL_SPECs.Count() ? iNSUL_SPECs[ii - 1] : iNSUL_SPECs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[INSUL_SPEC" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[I_SPEC" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= pIPE_MATLs.Count() ? pIPE_MATLs[ii - 1] : pIPE_MATLs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[PIPE_MATL" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[P_MATL" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= pIPE_SCHs.Count() ? pIPE_SCHs[ii - 1] : pIPE_SCHs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[PIPE_SCH" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[P_SCH" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= pIPE_CAs.Count() ? pIPE_CAs[ii - 1] : pIPE_CAs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[PIPE_CA" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[P_CA" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= iNSUL_THKs.Count() ? iNSUL_THKs[ii - 1] : iNSUL_THKs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[INSUL_THK" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[I_THK" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= oPER_TEMPs.Count() ? oPER_TEMPs[ii - 1] : oPER_TEMPs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[OPER_TEMP" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[O_T" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= oPER_PRESSs.Count() ? oPER_PRESSs[ii - 1] : oPER_PRESSs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[OPER_PRESS" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[O_P" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= dGN_TEMPs.Count() ? dGN_TEMPs[ii - 1] : dGN_TEMPs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[DGN_TEMP" + ii.ToString() + "]", tmpStr);
                                // The closing bracket keeps the short forms apart: "[D_T1]" does
                                // not match inside "[D_T_MAX1]", so the order of these
                                // replacements does not matter.
                                lString = lString.Replace("[D_T" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= dGN_TEMP_MAXs.Count() ? dGN_TEMP_MAXs[ii - 1] : dGN_TEMP_MAXs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[DGN_TEMP_MAX" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[D_T_MAX" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= dGN_TEMP_MINs.Count() ? dGN_TEMP_MINs[ii - 1] : dGN_TEMP_MINs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[DGN_TEMP_MIN" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[D_T_MIN" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= dGN_PRESSs.Count() ? dGN_PRESSs[ii - 1] : dGN_PRESSs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[DGN_PRESS" + ii.ToString() + "]", tmpStr);
                                lString = lString.Replace("[D_P" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= lINE_PIDs.Count() ? lINE_PIDs[ii - 1] : lINE_PIDs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[PID" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= lINE_PHASEs.Count() ? lINE_PHASEs[ii - 1] : lINE_PHASEs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[L_PHASE" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= iNSUL_DENs.Count() ? iNSUL_DENs[ii - 1] : iNSUL_DENs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[I_DEN" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= tEST_PRESSs.Count() ? tEST_PRESSs[ii - 1] : tEST_PRESSs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[T_P" + ii.ToString() + "]", tmpStr);

                                tmpStr = ii <= tEST_FLAGs.Count() ? tEST_FLAGs[ii - 1] : tEST_FLAGs.Last();
                                if (tmpStr == "") tmpStr = "N/A";
                                lString = lString.Replace("[TEST_FL" + ii.ToString() + "]", tmpStr);
                            }
                        }
                        else if ((sReport.C2ISOGenCase == 5||sReport.C2ISOGenCase == 3) && config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null)
                        {
                            // The line number is split on "-" by Split2. With three parts they are
                            // area, fluid and serial, so "10-HC-001" gives aREA "10", fLUID "HC"
                            // and sERIAL "001". With two parts they are fluid and serial. Any
                            // other count leaves the "_" defaults, which are then used as query
                            // values. '^' in the serial becomes '-' before matching.
                            divStr = ans.LINE_NOs[jj].Split2("-");
                            var isArea = false;
                            var aREA = "_";
                            var fLUID = "_";
                            string sERIAL = "_";
                            if (divStr.Length == 3) { isArea = true; aREA = divStr[0]; fLUID = divStr[1]; sERIAL = divStr[2].Replace('^', '-'); }
                            else if (divStr.Length == 2) { fLUID = divStr[0]; sERIAL = divStr[1].Replace('^', '-'); }

                            List<S_LINE_SPEC_TBL> _s_LINE_SPEC_TBLs;
                            // The three-part form also matches UNIT against the area. Matching
                            // rows are sorted by DOCNO in descending order, so the row with the
                            // highest DOCNO is the one that fills the slot.
                            if(isArea) 
                                    _s_LINE_SPEC_TBLs = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(w => w.FLUID == fLUID && w.UNIT == aREA && w.SERIAL == sERIAL).OrderByDescending(j => j.DOCNO).ToList();
                            else
                                _s_LINE_SPEC_TBLs = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(w => w.FLUID == fLUID && w.SERIAL == sERIAL).OrderByDescending(j => j.DOCNO).ToList();

                            foreach (var _s_LINE_SPEC_TBL in _s_LINE_SPEC_TBLs)
                            {
                                // Only the first matching row fills a slot. After it runs, the
                                // line number is in full_Line_nos, so the remaining rows for that
                                // line, and any later repeat of that line number, are skipped. A
                                // line number with no matching rows takes no slot, and at most
                                // four slots are filled.
                                if (ii < 4 && (full_Line_nos.Count() == 0 || !full_Line_nos.Contains(ans.LINE_NOs[jj])))
                                {
                                    ii++;
                                    full_Line_nos.Add(ans.LINE_NOs[jj]);
                                    tmpStr = _s_LINE_SPEC_TBL.NPS;
                                    // Skipped when the NPS is empty. The tag then stays for the
                                    // trailing clear.
                                    if (tmpStr != "") lString = lString.Replace("[NPS" + ii.ToString() + "]", tmpStr);

                                    // UNIT and CLASS are inserted as they are, with no "N/A"
                                    // fallback for empty values.
                                    lString = lString.Replace("[LINE_AREA" + ii.ToString() + "]", _s_LINE_SPEC_TBL.UNIT);
                                    lString = lString.Replace("[L_AREA" + ii.ToString() + "]", _s_LINE_SPEC_TBL.UNIT);

                                    lString = lString.Replace("[LINE_NO" + ii.ToString() + "]", ans.LINE_NOs[jj].Replace('^', '-'));
                                    lString = lString.Replace("[L_NO" + ii.ToString() + "]", ans.LINE_NOs[jj].Replace('^', '-'));

                                    lString = lString.Replace("[LINE_CLASS" + ii.ToString() + "]", _s_LINE_SPEC_TBL.CLASS);
                                    lString = lString.Replace("[L_CLASS" + ii.ToString() + "]", _s_LINE_SPEC_TBL.CLASS);

                                    tmpStr = _s_LINE_SPEC_TBL.LINE_RATING;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[LINE_RATING" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[L_RATING" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.T_SG;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[LINE_SG" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[L_SG" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.ITCODE;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[INSUL_SPEC" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[I_SPEC" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.ITHICK.ToString();
                                    if (tmpStr == "") tmpStr = "N/A";
                                    // The long tag is first turned into the short one, and the
                                    // short one is then replaced. This gives both forms the value
                                    // in a single chain.
                                    lString = lString.Replace("[INSUL_THK" + ii.ToString() + "]", "[I_THK" + ii.ToString() + "]").Replace("[I_THK" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.OPER_TEMP;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[OPER_TEMP" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[O_T" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.OPER_PRESS;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[OPER_PRESS" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[O_P" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP.ToString();
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[DGN_TEMP" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[D_T" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP_MAX.ToString();
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[DGN_TEMP_MAX" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[D_T_MAX" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP_MIN.ToString();
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[DGN_TEMP_MIN" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[D_T_MIN" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.DGN_PRESS;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[DGN_PRESS" + ii.ToString() + "]", tmpStr);
                                    lString = lString.Replace("[D_P" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.PID;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[PID" + ii.ToString() + "]", tmpStr);

                                    // [NOTEISOn] is filled only in this branch and is not among
                                    // the tags cleared below, so in the other branches it stays in
                                    // the text.
                                    tmpStr = _s_LINE_SPEC_TBL.NOTEFOR_ISO;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[NOTEISO" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.PHASE;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[L_PHASE" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.LINE_INSUL_D.ToString();
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[I_DEN" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.TEST_HYD;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[T_P" + ii.ToString() + "]", tmpStr);

                                    tmpStr = _s_LINE_SPEC_TBL.TEST_FLAG;
                                    if (tmpStr == "") tmpStr = "N/A";
                                    lString = lString.Replace("[TEST_FL" + ii.ToString() + "]", tmpStr);

                                    // Looks up the pipe spec rows for the row's PIPESPEC and joins
                                    // them to the material library on COMCODE_MATL = Id. Only the
                                    // first joined result is used. When nothing joins, the three
                                    // material, schedule and corrosion tag pairs are emptied
                                    // instead.
                                    var pIPE_SPEC = (from s_PIPE_SPEC_TBLs1 in prjSpecDB_SReport.S_PIPE_SPEC_TBLs.Where(w => w.PIPESPEC == _s_LINE_SPEC_TBL.PIPESPEC)
                                                     join DB_MATL_TBL1 in LIB_MATL_TBL.DB_MATL_TBLs on s_PIPE_SPEC_TBLs1.COMCODE_MATL equals DB_MATL_TBL1.Id
                                                     select new { MATL_DESC = DB_MATL_TBL1.MATL_DESC.ToString(), s_PIPE_SPEC_TBLs1.PIPE_PSCH, s_PIPE_SPEC_TBLs1.PIPE_CA, }).FirstOrDefault();

                                    if (pIPE_SPEC != null)
                                    {
                                        tmpStr = pIPE_SPEC.MATL_DESC.ToString();
                                        lString = lString.Replace("[PIPE_MATL" + ii.ToString() + "]", tmpStr);
                                        lString = lString.Replace("[P_MATL" + ii.ToString() + "]", tmpStr);

                                        tmpStr = pIPE_SPEC.PIPE_PSCH;
                                        // An empty schedule leaves both schedule tags in place,
                                        // and the trailing clear then removes them, the same as
                                        // with NPS.
                                        if (tmpStr != "") lString = lString.Replace("[PIPE_SCH" + ii.ToString() + "]", tmpStr);
                                        if(tmpStr != "") lString = lString.Replace("[P_SCH" + ii.ToString() + "]", tmpStr);

                                        // Formatted with three decimals using the current culture,
                                        // so 1.5 becomes "1.500", with that culture's decimal
                                        // separator.
                                        tmpStr = pIPE_SPEC.PIPE_CA.ToString("0.000");
                                        lString = lString.Replace("[PIPE_CA" + ii.ToString() + "]", tmpStr);
                                        lString = lString.Replace("[P_CA" + ii.ToString() + "]", tmpStr);
                                    }
                                    else
                                    {
                                        lString = lString.Replace("[PIPE_MATL" + ii.ToString() + "]", "");
                                        lString = lString.Replace("[P_MATL" + ii.ToString() + "]", "");

                                        lString = lString.Replace("[PIPE_SCH" + ii.ToString() + "]", "");
                                        lString = lString.Replace("[P_SCH" + ii.ToString() + "]", "");

                                        lString = lString.Replace("[PIPE_CA" + ii.ToString() + "]", "");
                                        lString = lString.Replace("[P_CA" + ii.ToString() + "]", "");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Takes a slot for each line number that has not been placed yet. A
                            // repeated line number is skipped by continue.
                            if (!(ii < 4 && full_Line_nos.Count() == 0 || !full_Line_nos.Contains(ans.LINE_NOs[jj])))
                                continue;

                            ii++;
                            full_Line_nos.Add(ans.LINE_NOs[jj]);

                            // With no data source, only the line number gets a real value. Area
                            // and class become "_", and every other field tag of the slot is
                            // emptied.
                            lString = lString.Replace("[NPS" + ii.ToString() + "]", "");

                            lString = lString.Replace("[LINE_AREA" + ii.ToString() + "]", "_");
                            lString = lString.Replace("[L_AREA" + ii.ToString() + "]", "_");

                            lString = lString.Replace("[LINE_NO" + ii.ToString() + "]", ans.LINE_NOs[jj].Replace('^', '-'));
                            lString = lString.Replace("[L_NO" + ii.ToString() + "]", ans.LINE_NOs[jj].Replace('^', '-'));

                            lString = lString.Replace("[LINE_CLASS" + ii.ToString() + "]", "_");
                            lString = lString.Replace("[L_CLASS" + ii.ToString() + "]", "_");

                            lString = lString.Replace("[LINE_RATING" + ii.ToString() + "]", "");
                            lString = lString.Replace("[L_RATING" + ii.ToString() + "]", "");

                            lString = lString.Replace("[LINE_SG" + ii.ToString() + "]", "");
                            lString = lString.Replace("[L_SG" + ii.ToString() + "]", "");

                            lString = lString.Replace("[INSUL_SPEC" + ii.ToString() + "]", "");
                            lString = lString.Replace("[I_SPEC" + ii.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_MATL" + ii.ToString() + "]", "");
                            lString = lString.Replace("[P_MATL" + ii.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_SCH" + ii.ToString() + "]", "");
                            lString = lString.Replace("[P_SCH" + ii.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_CA" + ii.ToString() + "]", "");
                            lString = lString.Replace("[P_CA" + ii.ToString() + "]", "");

                            lString = lString.Replace("[INSUL_THK" + ii.ToString() + "]", "");
                            lString = lString.Replace("[I_THK" + ii.ToString() + "]", "");

                            lString = lString.Replace("[OPER_TEMP" + ii.ToString() + "]", "");
                            lString = lString.Replace("[O_T" + ii.ToString() + "]", "");

                            lString = lString.Replace("[OPER_PRESS" + ii.ToString() + "]", "");
                            lString = lString.Replace("[O_P" + ii.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP" + ii.ToString() + "]", "");
                            lString = lString.Replace("[D_T" + ii.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP_MAX" + ii.ToString() + "]", "");
                            lString = lString.Replace("[D_T_MAX" + ii.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP_MIN" + ii.ToString() + "]", "");
                            lString = lString.Replace("[D_T_MIN" + ii.ToString() + "]", "");

                            lString = lString.Replace("[DGN_PRESS" + ii.ToString() + "]", "");
                            lString = lString.Replace("[D_P" + ii.ToString() + "]", "");

                            lString = lString.Replace("[PID" + ii.ToString() + "]", "");

                            lString = lString.Replace("[L_PHASE" + ii.ToString() + "]", "");

                            lString = lString.Replace("[I_DEN" + ii.ToString() + "]", "");

                            lString = lString.Replace("[T_P" + ii.ToString() + "]", "");

                            lString = lString.Replace("[TEST_FL" + ii.ToString() + "]", "");
                        }
                    }
                    // Clears the tags still left in slots 1 to 4: every tag of a slot that no line
                    // filled, and an empty NPS or schedule that a filled slot left in place. The
                    // replaced tags of filled slots are gone, so clearing them changes nothing. For
                    // example, two filled lines leave slots 3 and 4 blank.
                    if (ii <= 4)
                    {
                        // The slot numbers here are fixed at 1 to 4, whatever the entry's line
                        // count. Tags already replaced are no longer present, so those calls find
                        // nothing.
                        for (jj = 1; jj <= 4; jj++)
                        {
                            lString = lString.Replace("[NPS" + jj.ToString() + "]", "");

                            lString = lString.Replace("[LINE_AREA" + jj.ToString() + "]", "");
                            lString = lString.Replace("[L_AREA" + jj.ToString() + "]", "");

                            lString = lString.Replace("[LINE_NO" + jj.ToString() + "]", "");
                            lString = lString.Replace("[L_NO" + jj.ToString() + "]", "");

                            lString = lString.Replace("[LINE_CLASS" + jj.ToString() + "]", "");
                            lString = lString.Replace("[L_CLASS" + jj.ToString() + "]", "");

                            lString = lString.Replace("[LINE_RATING" + jj.ToString() + "]", "");
                            lString = lString.Replace("[L_RATING" + jj.ToString() + "]", "");

                            lString = lString.Replace("[LINE_SG" + jj.ToString() + "]", "");
                            lString = lString.Replace("[L_SG" + jj.ToString() + "]", "");

                            lString = lString.Replace("[INSUL_SPEC" + jj.ToString() + "]", "");
                            lString = lString.Replace("[I_SPEC" + jj.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_MATL" + jj.ToString() + "]", "");
                            lString = lString.Replace("[P_MATL" + jj.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_SCH" + jj.ToString() + "]", "");
                            lString = lString.Replace("[P_SCH" + jj.ToString() + "]", "");

                            lString = lString.Replace("[PIPE_CA" + jj.ToString() + "]", "");
                            lString = lString.Replace("[P_CA" + jj.ToString() + "]", "");

                            lString = lString.Replace("[INSUL_THK" + jj.ToString() + "]", "");
                            lString = lString.Replace("[I_THK" + jj.ToString() + "]", "");

                            lString = lString.Replace("[OPER_TEMP" + jj.ToString() + "]", "");
                            lString = lString.Replace("[O_T" + jj.ToString() + "]", "");

                            lString = lString.Replace("[OPER_PRESS" + jj.ToString() + "]", "");
                            lString = lString.Replace("[O_P" + jj.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP" + jj.ToString() + "]", "");
                            lString = lString.Replace("[D_T" + jj.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP_MAX" + jj.ToString() + "]", "");
                            lString = lString.Replace("[D_T_MAX" + jj.ToString() + "]", "");

                            lString = lString.Replace("[DGN_TEMP_MIN" + jj.ToString() + "]", "");
                            lString = lString.Replace("[D_T_MIN" + jj.ToString() + "]", "");

                            lString = lString.Replace("[DGN_PRESS" + jj.ToString() + "]", "");
                            lString = lString.Replace("[D_P" + jj.ToString() + "]", "");

                            lString = lString.Replace("[PID" + jj.ToString() + "]", "");

                            lString = lString.Replace("[L_PHASE" + jj.ToString() + "]", "");

                            lString = lString.Replace("[I_DEN" + jj.ToString() + "]", "");

                            lString = lString.Replace("[T_P" + jj.ToString() + "]", "");

                            lString = lString.Replace("[TEST_FL" + jj.ToString() + "]", "");
                        }
                    }


                    // An empty PRJ_NAME leaves [PRJ_NAME] in the text. The same holds for the
                    // other tags guarded by tmpStr != "" below. The stressed-by tags are replaced
                    // even when the value is empty.
                    if (sReport.PRJ_NAME != "")
                        lString = lString.Replace("[PRJ_NAME]", sReport.PRJ_NAME);

                    lString = lString.Replace("[STRESSED_BY]", config_SReport.STRESSEDBY);
                    lString = lString.Replace("[S_BY]", config_SReport.STRESSEDBY);

                    // For the one licensed company tested here, JOBNAME2 is used instead of
                    // JOBNAME. The same value goes into both the long and the short file-name tag.
                    tmpStr = MyLicense.Company == Companies.Dormeria ? sReport.JOBNAME2 : sReport.JOBNAME;
                    if (tmpStr != "")
                        lString = lString.Replace("[STRESS_FILE]", tmpStr);

                    if (tmpStr != "")
                        lString = lString.Replace("[S_FILE]", tmpStr);

                    // The date is the local clock at processing time, formatted as a four-digit
                    // year, two-digit month and two-digit day joined by dashes.
                    tmpStr = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                    if (tmpStr != "")
                        lString = lString.Replace("[DATE]", tmpStr);

                    // For the same licensed company, the "SYSTEM# " prefix is removed from the
                    // drawing number, so "SYSTEM# 12" becomes "12". Other companies keep ISO_NO as
                    // it is.
                    if (MyLicense.Company == Companies.Dormeria)
                        tmpStr = ans.ISO_NO.Replace("SYSTEM# ", "");
                    else
                        tmpStr = ans.ISO_NO;

                    if (tmpStr != "")
                        lString = lString.Replace("[DWG_NO]", tmpStr);

                    // The page text is C2ISO_ID + 1 over the total entry count, with two spaces on
                    // each side of OF. For example, C2ISO_ID 0 among 5 entries gives "1  OF  5".
                    tmpStr = (ans.C2ISO_ID + 1).ToString() + "  OF  " + C2ISOs.Count().ToString();
                    lString = lString.Replace("[PAGES]", tmpStr);

                    // Splits only on CRLF, so lines separated by a bare LF stay together in one
                    // element and are matched as one line below.
                    var lStrings = new List<string>(lString.Split(new string[] { "\r\n" }, StringSplitOptions.None));
                    for (int i = 0; i < lStrings.Count; i++)
                    {
                        // Picks lines where InStr finds the key wrapped in underscores at position
                        // 1. The whole line is compared exactly with BREAK_START first and then
                        // with BREAK_END, and the first matching entry wins. A line with no match
                        // is kept as it is.
                        if (lStrings[i].InStr("_" + File_Name_Key + "_") == 1)
                        {
                            var r1_2 = C2ISOs.Where(w => w.BREAK_START == lStrings[i]).FirstOrDefault();
                            if(r1_2 == null)
                            {
                                r1_2 = C2ISOs.Where(w => w.BREAK_END == lStrings[i]).FirstOrDefault();
                            }
                            if (r1_2 != null)
                            {
                                if (r1_2.ISO_NO != null)
                                {
                                    // The whole marker line is replaced by the matched entry's
                                    // ISO_NO, with the same prefix removal for the one licensed
                                    // company. A null ISO_NO keeps the line and appends " - Iso
                                    // Break Error".
                                    if (MyLicense.Company == Companies.Dormeria)
                                    {
                                        lStrings[i] = r1_2.ISO_NO.Replace("SYSTEM# ", "");
                                    }
                                    else
                                        lStrings[i] = r1_2.ISO_NO;
                                }
                                else
                                {
                                    lStrings[i] = lStrings[i] + " - Iso Break Error";
                                }
                            }
                        }
                        else if (lStrings[i].InStr("[NODE==") == 1)
                        {
                            // Takes the number between "[NODE==" and "]" and finds the first entry
                            // whose NODE_CHECK equals it. That entry's ISO_NO replaces the whole
                            // line. When no entry matches, the line becomes "C2 PCF Break Error".
                            var node_C2PCF_B = StringExtensions.ToInt32(lStrings[i].EXTBETWEEN("[NODE==", "]"));
                            var r1_3 = C2ISOs.Where(w => w.NODE_CHECK == node_C2PCF_B).FirstOrDefault();
                            if (r1_3 != null)
                            {
                                if (MyLicense.Company == Companies.Dormeria)
                                {
                                    lStrings[i] = r1_3.ISO_NO.Replace("SYSTEM# ", "");
                                }
                                else
                                    lStrings[i] = r1_3.ISO_NO;
                            }
                            else
                            {
                                lStrings[i] = "C2 PCF Break Error";
                            }
                        }
                    }

                    // ans and lStrings are new for each entry, so the queued write keeps this
                    // file's path and lines even after the loop moves on to the next entry.
                    tasks.Add(Task.Run(() => { OutputTextFiles(ans.Path_ISO_Target, lStrings); }));
                    // The flag is set as soon as the write is queued, before the write has
                    // finished.
                    ans.IsDesignDataUpdated = true;
                }

                // Integer percentage, so 3 done of 8 reports 37. Entries skipped for an empty
                // target still advance the count.
                upgraded++;
                bworker.ReportProgress(upgraded * 100 / C2ISOs.Count(), $"{upgraded} of {C2ISOs.Count()} Upgraded.");
            }
            // Waits for every queued write. Awaiting Task.WhenAll rethrows an exception from a
            // failed write here, after all the writes have finished.
            await Task.WhenAll(tasks);
        }
    }
}
