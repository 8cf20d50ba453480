/*
 * Fills placeholder tags in copies of the C2 ISO PDFs with line design data and merges each filled
 * page into its matching sPDF, running inside a background worker's DoWork. For each C2ISO the
 * source PDF is copied to its target path. A dictionary mapping tag text to its value is then
 * built from ISO and line numbers, up to four line slots of design data, title-block fields,
 * continuation-drawing references and shared-node references. C2ISO.ImplementReplacementforPDF
 * applies that dictionary to the target file. Slot data comes from the matching SPDF's
 * '|'-separated fields in generation case 6, from the project spec database in cases 5 and 3, and
 * otherwise as bare line numbers. Progress is reported after each ISO, cancellation is checked
 * before each, and a final pass copies sibling DWG files for two licence values.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace S_Report
{

    public partial class FrmC2ISOs
    {
        /// <summary>
        /// copy the C2 ISO PDFs, fill their tags with the design data and merge them into the sPDFs
        /// </summary>

        private void UpgradeC2ISOasPDF(IProgress<ProgressReportModelforC2ISO> progress, System.ComponentModel.DoWorkEventArgs e)
        {
            // Only this opening 0 report goes through the IProgress argument; the per-ISO reports
            // further down use bworker.ReportProgress instead.
            ProgressReportModelforC2ISO progressReportModel = new ProgressReportModelforC2ISO();

            int prgValue = 0;
            progressReportModel.CompletedC2ISO = prgValue;
            progress.Report(progressReportModel);

            foreach (C2ISO c2iso in C2ISOs)
            {
                // Cancellation is only checked between ISOs, so an ISO already being filled runs
                // to the end; returning here also skips the DWG copy pass after the loop.
                if (bworker.CancellationPending)
                {
                    e.Cancel = true; return;
                }


                // The copy runs only when a distinct target is set; when the target equals the
                // source, the tags are filled in place on the source file itself.
                if (c2iso.Path_ISO_Target != "" && c2iso.Path_ISO_Source != c2iso.Path_ISO_Target )
                {
                    // A failed copy ends the whole run, leaving later ISOs unprocessed and
                    // skipping the DWG pass; 10000 is passed unchanged to TryCopyWithRetry.
                    if (!TryCopyWithRetry(c2iso.Path_ISO_Source, c2iso.Path_ISO_Target,  e, 10000)) return;
                }


                // With an empty target the ISO gets no tag filling, but it still counts toward the
                // progress figure below.
                if ( c2iso.Path_ISO_Target != "")
                {

                    // Maps the exact tag text to its replacement; Dictionary.Add throws on a
                    // duplicate key, so every key added below must be unique within one ISO.
                    Dictionary<string, string> tagglvalues = new Dictionary<string, string>();


                    // Each ISO number, suffixed with "?", maps to itself; the ContainsKey check
                    // lets repeated numbers in ISO_NOs pass without an exception.
                    foreach ( string isono in c2iso.ISO_NOs)
                     {
                         if (!tagglvalues.ContainsKey(isono + "?"))
                         { tagglvalues.Add(isono + "?", isono); }
                     }

                     // Line numbers use the same "?" key form, but their value shows '^' as '-',
                     // e.g. key "A^1?" gives "A-1"; a line number equal to an ISO number keeps the
                     // ISO entry added first.
                     foreach (string linesono in c2iso.LINE_NOs)
                     {
                        if (!tagglvalues.ContainsKey(linesono + "?"))
                        { tagglvalues.Add( linesono + "?" , linesono.Replace('^', '-')); }
                     }

                   // Number of line entries the loop walks; CounterRsw, not this count, decides
                   // how many of the four slots get filled.
                   int LineItemCounter = 0;
                    string l_Value = "";

                    SPDF mysPDFs = null;

                    // Case 6 reads design data already stored on an SPDF, matched only by the
                    // ISO's first FILE_ID.
                    if (sReport.C2ISOGenCase == 6)
                    {
                        // With no FILE_IDs, or no matching SPDF, mysPDFs stays null and case 6
                        // falls through to the blank-line path inside the loop.
                        if (c2iso.FILE_IDs.Count() > 0)
                            mysPDFs = sPDFs.Where(r => r.FILE_ID == c2iso.FILE_IDs[0]).FirstOrDefault();
                    }
                    // Per-slot value arrays; they stay empty unless case 6 finds an SPDF, and only
                    // that branch reads them.
                    string[] L_NOsw = Array.Empty<string>();
                    string[] NPSsw = Array.Empty<string>();
                    string[] AREAsw = Array.Empty<string>();
                    string[] CLASSsw = Array.Empty<string>();
                    string[] RATINGsw = Array.Empty<string>();
                    string[] SGsw = Array.Empty<string>();
                    string[] SPECsw = Array.Empty<string>();
                    string[] MATLsw = Array.Empty<string>();
                    string[] PIPESCHsw = Array.Empty<string>();
                    string[] PIPECAsw = Array.Empty<string>();
                    string[] INSULTHKsw = Array.Empty<string>();
                    string[] OPERTsw = Array.Empty<string>();
                    string[] OPERPsw = Array.Empty<string>();
                    string[] TEMPsw = Array.Empty<string>();
                    string[] PRESSsw = Array.Empty<string>();
                    string[] TEMPMAXsw = Array.Empty<string>();
                    string[] TEMPMINsw = Array.Empty<string>();
                    string[] PIDsw = Array.Empty<string>();
                    string[] PHASEsw = Array.Empty<string>();
                    string[] INSULDENIsw = Array.Empty<string>();
                    string[] TESTPRESSsw = Array.Empty<string>();
                    string[] TESTFLAGsw = Array.Empty<string>();


                    if (sReport.C2ISOGenCase == 6 && mysPDFs != null)
                    {

                        // Each SPDF field is a '|'-separated list read by slot position;
                        // String.Split always returns at least one element, so the Last() fallback
                        // below never meets an empty array.
                        L_NOsw = mysPDFs.LINE_NOs.ToArray();
                        LineItemCounter = mysPDFs.LINE_NOs.Count();

                        NPSsw = mysPDFs.LINE_NPS.Split('|');
                        AREAsw = mysPDFs.LINE_AREA.Split('|');
                        CLASSsw = mysPDFs.LINE_CLASS.Split('|');
                        RATINGsw = mysPDFs.LINE_RATING.Split('|');
                        SGsw = mysPDFs.LINE_SG.Split('|');
                        SPECsw = mysPDFs.INSUL_SPEC.Split('|');
                        MATLsw = mysPDFs.PIPE_MATL.Split('|');
                        PIPESCHsw = mysPDFs.PIPE_SCH.Split('|');
                        PIPECAsw = mysPDFs.PIPE_CA.Split('|');
                        INSULTHKsw = mysPDFs.INSUL_THK.Split('|');
                        OPERTsw = mysPDFs.OPER_TEMP.Split('|');
                        OPERPsw = mysPDFs.OPER_PRESS.Split('|');
                        TEMPsw = mysPDFs.DGN_TEMP.Split('|');
                        TEMPMAXsw = mysPDFs.DGN_TEMP_MAX.Split('|');
                        TEMPMINsw = mysPDFs.DGN_TEMP_MIN.Split('|');
                        PRESSsw = mysPDFs.DGN_PRESS.Split('|');
                        PIDsw = mysPDFs.LINE_PID.Split('|');
                        PHASEsw = mysPDFs.LINE_PHASE.Split('|');
                        INSULDENIsw = mysPDFs.INSUL_DEN.Split('|');
                        TESTPRESSsw = mysPDFs.TEST_PRESS.Split('|');
                        TESTFLAGsw = mysPDFs.TEST_FLAG.Split('|');

                    }
                    else
                    {
                        // Outside case 6 the loop walks the ISO's own line numbers, so the
                        // c2iso.LINE_NOs[i] reads below stay in range.
                        LineItemCounter = c2iso.LINE_NOs.Count;
                    }


                    // Count of slots filled so far; slot n uses tags ending in n, e.g. "[NPS2]"
                    // for the second slot.
                    int CounterRsw = 0;

                    // Line numbers that already own a slot, used by the spec-database and blank
                    // paths so a line matched by several spec rows or listed twice fills one slot
                    // only.
                    List<string> usedNos = new List<string>();

                    for (int i = 0; i < LineItemCounter; i++)
                    {


                        // The case and mysPDFs do not change inside the loop, so every line of one
                        // ISO takes the same branch.
                        if (sReport.C2ISOGenCase == 6 && mysPDFs != null)
                        {

                            // Lines past the fourth add nothing, as the tag set holds four slots.
                            if (CounterRsw < 4)
                            {
                                CounterRsw++;

                                // L_NOsw has one entry per loop pass, so slot n reads entry n-1
                                // directly, with '^' shown as '-'.
                                tagglvalues.Add("[L_NO" + CounterRsw.ToString() + "]", L_NOsw[CounterRsw - 1].Replace('^', '-'));

                                // When a field list is shorter than the slot count its last value
                                // repeats: NPS "6|4" gives slot 1 "6", slot 2 "4" and slot 3 "4".
                                // NPS, area and class keep empty values as they are.
                                l_Value = CounterRsw <= NPSsw.Count() ? NPSsw[CounterRsw - 1] : NPSsw.Last();
                                tagglvalues.Add("[NPS" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= AREAsw.Count() ? AREAsw[CounterRsw - 1] : AREAsw.Last();
                                tagglvalues.Add("[L_AREA" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= CLASSsw.Count() ? CLASSsw[CounterRsw - 1] : CLASSsw.Last();
                                tagglvalues.Add("[L_CLASS" + CounterRsw.ToString() + "]", l_Value);


                                // From the rating onward every field writes an empty value as
                                // "N/A", using the same repeat-last rule.
                                l_Value = CounterRsw <= RATINGsw.Count() ? RATINGsw[CounterRsw - 1] : RATINGsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[L_RATING" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= SGsw.Count() ? SGsw[CounterRsw - 1] : SGsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[L_SG" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= SPECsw.Count() ? SPECsw[CounterRsw - 1] : SPECsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[I_SPEC" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= MATLsw.Count() ? MATLsw[CounterRsw - 1] : MATLsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[P_MATL" + CounterRsw.ToString() + "]", l_Value);

                                l_Value = CounterRsw <= PIPESCHsw.Count() ? PIPESCHsw[CounterRsw - 1] : PIPESCHsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[P_SCH" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= PIPECAsw.Count() ? PIPECAsw[CounterRsw - 1] : PIPECAsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[P_CA" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= INSULTHKsw.Count() ? INSULTHKsw[CounterRsw - 1] : INSULTHKsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[I_THK" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= OPERTsw.Count() ? OPERTsw[CounterRsw - 1] : OPERTsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[O_T" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= OPERPsw.Count() ? OPERPsw[CounterRsw - 1] : OPERPsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[O_P" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= TEMPsw.Count() ? TEMPsw[CounterRsw - 1] : TEMPsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[D_T" + CounterRsw.ToString() + "]", l_Value);

                                l_Value = CounterRsw <= TEMPMAXsw.Count() ? TEMPMAXsw[CounterRsw - 1] : TEMPMAXsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[D_T_MAX" + CounterRsw.ToString() + "]", l_Value);

                                l_Value = CounterRsw <= TEMPMINsw.Count() ? TEMPMINsw[CounterRsw - 1] : TEMPMINsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[D_T_MIN" + CounterRsw.ToString() + "]", l_Value);

                                l_Value = CounterRsw <= PRESSsw.Count() ? PRESSsw[CounterRsw - 1] : PRESSsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[D_P" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= PIDsw.Count() ? PIDsw[CounterRsw - 1] : PIDsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[PID" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= PHASEsw.Count() ? PHASEsw[CounterRsw - 1] : PHASEsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[L_PHASE" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= INSULDENIsw.Count() ? INSULDENIsw[CounterRsw - 1] : INSULDENIsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[I_DEN" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= TESTPRESSsw.Count() ? TESTPRESSsw[CounterRsw - 1] : TESTPRESSsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[T_P" + CounterRsw.ToString() + "]", l_Value);


                                l_Value = CounterRsw <= TESTFLAGsw.Count() ? TESTFLAGsw[CounterRsw - 1] : TESTFLAGsw.Last();
                                if (l_Value == "") l_Value = "N/A";
                                tagglvalues.Add("[TEST_FL" + CounterRsw.ToString() + "]", l_Value);

                               }
                        }
                        else
                        if ((sReport.C2ISOGenCase == 5 || sReport.C2ISOGenCase == 3) && config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null)
                        {
                      
                            // The line number is cut on "-" into area, fluid code and serial when
                            // it has three parts, or fluid code and serial when it has two, e.g.
                            // "U1-W-100" gives area U1, fluid W, serial 100; any other count keeps
                            // the "_" defaults as lookup keys.
                            string[] Specs = c2iso.LINE_NOs[i].Split2("-");

                            bool isAreaExist = false;
                            string Area = "_";

                            string FluidCode = "_";
                            string SeriaLNo = "_";
                            string InsulSpec = "_";

                            if (Specs.Length == 3)
                            {
                                isAreaExist = true;
                                Area = Specs[0];
                                FluidCode = Specs[1];
                                // '^' in the serial becomes '-' before it is compared with the
                                // LINE column.
                                SeriaLNo = Specs[2].Replace('^', '-');
                            }
                            else if (Specs.Length == 2)
                            {
                                FluidCode = Specs[0];
                                SeriaLNo = Specs[1].Replace('^', '-');
                            }

                            List<S_LINE_SPEC_TBL> mylines;
                            // Without an area, rows of every UNIT with the same fluid and line
                            // match. Ordering by PSIZE as an integer, largest first, makes the
                            // first row used below the largest size.
                            if (isAreaExist)

                                mylines = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(r => r.UNIT == Area && r.FLUID == FluidCode && r.LINE == SeriaLNo).OrderByDescending(r => r.PSIZE.ToInt32()).ToList();
                            else
                                mylines = prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(r => r.FLUID == FluidCode && r.LINE == SeriaLNo).OrderByDescending(r => r.PSIZE.ToInt32()).ToList();


                            // Only the first row per line number fills a slot, since the line then
                            // sits in usedNos; a line with no matching row gets no slot at all.
                            foreach (var line in mylines)
                            {
                                // The CounterRsw test also caps the slots at four, counted over
                                // all lines of this ISO.
                                if (CounterRsw < 4 && (usedNos.Count == 0 || !usedNos.Contains(c2iso.LINE_NOs[i])))
                                {
                                    CounterRsw++;
                                    usedNos.Add(c2iso.LINE_NOs[i]);
                                                                     

                                    l_Value = line.NPS;
                                    // An empty NPS in the spec row blanks that slot's NPS
                                    // placeholder.
                                    tagglvalues.Add("[NPS" + CounterRsw.ToString() + "]", l_Value);

                                    // The area shown comes from the row's UNIT, so it is filled
                                    // even when the line number had no area part.
                                    tagglvalues.Add("[L_AREA" + CounterRsw.ToString() + "]", line.UNIT);

                                   tagglvalues.Add("[L_NO" + CounterRsw.ToString() + "]", c2iso.LINE_NOs[i].Replace('^', '-'));

                                    tagglvalues.Add("[L_CLASS" + CounterRsw.ToString() + "]", line.CLASS);



                                    l_Value = line.LINE_RATING;
                                    tagglvalues.Add("[L_RATING" + CounterRsw.ToString() + "]", l_Value=="" ? "N/A":l_Value);


                                    l_Value = line.T_SG;
                                    tagglvalues.Add("[L_SG" + CounterRsw.ToString() +"]", l_Value == "" ? "N/A" : l_Value);


                                    l_Value = line.ITCODE;
                                    tagglvalues.Add("[I_SPEC" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                    // ITHICK, the design temperatures and LINE_INSUL_D go through
                                    // ToString() first, so the "N/A" test applies to that
                                    // converted text.
                                    l_Value = line.ITHICK.ToString();
                                    tagglvalues.Add("[I_THK" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.OPER_TEMP;
                                    tagglvalues.Add("[O_T" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                    l_Value = line.OPER_PRESS;
                                    tagglvalues.Add("[O_P" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                    l_Value = line.DGN_TEMP.ToString();
                                    tagglvalues.Add("[D_T" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);



                                    l_Value = line.DGN_TEMP_MAX.ToString();
                                    tagglvalues.Add("[D_T_MAX" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.DGN_TEMP_MIN.ToString();
                                    tagglvalues.Add("[D_T_MIN" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                    l_Value = line.DGN_PRESS;
                                    // The nested conditional gives the same result as a single
                                    // empty test: empty becomes "N/A".
                                    tagglvalues.Add("[D_P" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.PID;
                                    tagglvalues.Add("[PID" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value == "" ? "N/A" : l_Value);

                                    // NOTEISO is added only on this path; neither the other paths
                                    // nor the blank filler add it.
                                    l_Value = line.NOTEFOR_ISO;
                                    tagglvalues.Add("[NOTEISO" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.PHASE;
                                    tagglvalues.Add("[L_PHASE" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.LINE_INSUL_D.ToString();
                                    tagglvalues.Add("[I_DEN" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    l_Value = line.TEST_HYD;
                                    tagglvalues.Add("[T_P" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                    l_Value = line.TEST_FLAG;
                                    tagglvalues.Add("[TEST_FL" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    // Pipe data is looked up by the row's PSIZE and CLASS and
                                    // joined to the material library on the material code; the
                                    // material text is spec and grade joined by "-", e.g. spec A
                                    // and grade B give "A-B".
                                    var mypipes = from r in prjSpecDB_SReport.S_PIPE_SPEC_TBLs.Where(r => r.PIPE_PSIZE == line.PSIZE && r.PIPE_PIPESPEC == line.CLASS)
                                                  join r1 in LIB_MATL_TBL.DB_MATL_TBLs on r.PIPE_MATCODE equals r1.MATL_ID
                                                  select new { PIPE_PSCH = r.PIPE_PSCH, PIPE_CA = r.PIPE_CA, MATL_DESC = r1.MATL_SPEC + "-" + r1.MATL_GRADE };

                                    // Only the first joined row is used; with none, material,
                                    // schedule and CA are all written as "N/A".
                                    var mypipe = mypipes.FirstOrDefault();
                                    if (mypipe != null)
                                    {
                                        l_Value = mypipe.MATL_DESC.ToString();
                                        tagglvalues.Add("[P_MATL" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);


                                        l_Value = mypipe.PIPE_PSCH;
                                        tagglvalues.Add("[P_SCH" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                        // CA is formatted with three decimals in the current
                                        // culture, so 1.5 shows as "1.500".
                                        l_Value = mypipe.PIPE_CA.ToString("0.000");
                                        tagglvalues.Add("[P_CA" + CounterRsw.ToString() + "]", l_Value == "" ? "N/A" : l_Value);

                                    }
                                    else
                                    {
                                        tagglvalues.Add("[P_MATL" + CounterRsw.ToString() + "]", "N/A");
                                        tagglvalues.Add("[P_SCH" + CounterRsw.ToString() + "]", "N/A");
                                        tagglvalues.Add("[P_CA" + CounterRsw.ToString() + "]", "N/A");
                                    }

                                }
                            }

                        }
                        else
                        {
                            // The slot limit is tested only while usedNos is empty; after the
                            // first line, each line number not yet in usedNos takes the next slot
                            // and a repeated number is skipped.
                            if ((CounterRsw < 4 && usedNos.Count == 0) || !usedNos.Contains(c2iso.LINE_NOs[i]))
                            {
                                CounterRsw++;
                                usedNos.Add(c2iso.LINE_NOs[i]);
                                // This path has no design data: the line number is shown, area and
                                // class get "_", and every other field is blank.
                                tagglvalues.Add("[NPS" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[L_AREA" + CounterRsw.ToString() + "]", "_");
                                tagglvalues.Add("[L_NO" + CounterRsw.ToString() + "]", c2iso.LINE_NOs[i].Replace('^', '-'));
                                tagglvalues.Add("[L_CLASS" + CounterRsw.ToString() + "]", "_");
                                tagglvalues.Add("[L_RATING" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[L_SG" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[I_SPEC" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[P_MATL" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[P_SCH" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[P_CA" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[I_THK" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[O_T" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[O_P" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[D_T" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[D_T_MAX" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[D_T_MIN" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[D_P" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[PID" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[L_PHASE" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[I_DEN" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[T_P" + CounterRsw.ToString() + "]", "");
                                tagglvalues.Add("[TEST_FL" + CounterRsw.ToString() + "]", "");
                            }
                        }


                    }

                    // Slots left unfilled get every tag mapped to an empty string, so all four
                    // slots have entries; e.g. with two slots filled, slots 3 and 4 are blanked
                    // here.
                    if (CounterRsw < 4)
                    {
                        for (int j = CounterRsw + 1; j <=  4; j++)
                        {

                            tagglvalues.Add("[NPS" + j.ToString() + "]", "");
                            tagglvalues.Add("[L_AREA" + j.ToString() + "]", "" );
                            tagglvalues.Add("[L_NO" + j.ToString() + "]", "" );
                            tagglvalues.Add("[L_CLASS" + j.ToString() + "]", "" );
                            tagglvalues.Add("[L_RATING" + j.ToString() + "]", "" );
                            tagglvalues.Add("[L_SG" + j.ToString() + "]", "" );
                            tagglvalues.Add("[I_SPEC" + j.ToString() + "]", "" );
                            tagglvalues.Add("[P_MATL" + j.ToString() + "]", "" );
                            tagglvalues.Add("[P_SCH" + j.ToString() + "]", "" );
                            tagglvalues.Add("[P_CA" + j.ToString() + "]", "" );
                            tagglvalues.Add("[I_THK" + j.ToString() + "]", "" );
                            tagglvalues.Add("[O_T" + j.ToString() + "]", "" );
                            tagglvalues.Add("[O_P" + j.ToString() + "]", "" );
                            tagglvalues.Add("[D_T" + j.ToString() + "]", "" );
                            tagglvalues.Add("[D_T_MAX" + j.ToString() + "]", "" );
                            tagglvalues.Add("[D_T_MIN" + j.ToString() + "]", "" );
                            tagglvalues.Add("[D_P" + j.ToString() + "]", "" );
                            tagglvalues.Add("[PID" + j.ToString() + "]", "" );
                            tagglvalues.Add("[L_PHASE" + j.ToString() + "]", "" );
                            tagglvalues.Add("[I_DEN" + j.ToString() + "]", "" );
                            tagglvalues.Add("[T_P" + j.ToString() + "]", "" );
                            tagglvalues.Add("[TEST_FL" + j.ToString() + "]", "" );
                        }

                    }

                    // An empty project name adds no [PRJ_NAME] entry at all.
                    if (sReport.PRJ_NAME != "")
                        tagglvalues.Add("[PRJ_NAME]", sReport.PRJ_NAME);

                    // Added even when the configured name is empty.
                    tagglvalues.Add("[S_BY]", config_SReport.STRESSEDBY);

                    // The licence company decides which job name fills the file tag; an empty name
                    // adds no entry.
                    l_Value = (MyLicense.Company == Companies.IXSAZA) ? sReport.JOBNAME2 : sReport.JOBNAME;
                    if (l_Value != "")
                        tagglvalues.Add("[S_FILE]", l_Value);

                    // Current date in yyyy-MM-dd form; the text is never empty, so the test below
                    // always adds it.
                    l_Value = String.Format("{0:yyyy-MM-dd}", DateTime.Now );
                    if (l_Value != "")
                        tagglvalues.Add("[DATE]", l_Value);


                    // For the same licence company every "SYSTEM# " text is removed from the
                    // drawing number, e.g. "SYSTEM# 12" becomes "12".
                    if (MyLicense.Company == Companies.IXSAZA) l_Value = c2iso.ISO_NO.Replace("SYSTEM# ", "");
                    else  
                    l_Value = c2iso.ISO_NO;

                    if (l_Value != "")
                        tagglvalues.Add("[DWG_NO]", l_Value);


                    // Page text built from C2ISO_ID plus one: ID 2 of 5 ISOs gives "3  OF  5",
                    // with two spaces on each side of OF.
                    l_Value = (c2iso.C2ISO_ID + 1).ToString() + "  OF  " + C2ISOs.Count().ToString();
                    tagglvalues.Add("[PAGES]", l_Value );



                    // Each continuation reference is keyed by its own text and replaced with the
                    // ISO number of the C2ISO whose CADFile it points to.
                    foreach( string cad_cont_file in c2iso.CADFiles_Continue_Org)
                    {
                        // The CADFile is tried first as GetC2CADFilefromContDRG returns it, then
                        // with '.' changed to '_'.
                        C2ISO _c2iso = C2ISOs.Where(r => r.CADFile == C2ISO.GetC2CADFilefromContDRG(cad_cont_file)).FirstOrDefault();
                        if (_c2iso == null)
                        {
                            _c2iso = C2ISOs.Where(r => r.CADFile == C2ISO.GetC2CADFilefromContDRG(cad_cont_file).Replace('.', '_')).FirstOrDefault();
                        }
                        // A reference matching no C2ISO adds no entry; one whose target has no
                        // ISO_NO gets the reference followed by " - Iso Break Error".
                        if (_c2iso != null)
                        {
  
                            if (_c2iso.ISO_NO != null)
                            {
                                if (MyLicense.Company == Companies.IXSAZA)
                                {
                                    tagglvalues.Add(cad_cont_file, _c2iso.ISO_NO.Replace("SYSTEM# ", ""));
                                }
                                else
                                {
                                    tagglvalues.Add(cad_cont_file, _c2iso.ISO_NO);
                                }
                            }
                            else
                            {
                                tagglvalues.Add(cad_cont_file, cad_cont_file + " - Iso Break Error");
                            }

                        }

                    }

                    // Each break node gets a tag such as "[NODE==120]" holding the ISO number of
                    // the first other C2ISO listing the same node; a node shared with none gets
                    // "C2 PCF Break Error".
                    foreach (int node_C2PCF_B in c2iso.Nodes_C2PCF_B)
                    {
                        // The C2ISO_ID test keeps an ISO from matching itself, as it always lists
                        // its own nodes.
                        C2ISO _c2iso = C2ISOs.Where(r => r.C2ISO_ID != c2iso.C2ISO_ID && r.Nodes_C2PCF_B.Contains(node_C2PCF_B)).FirstOrDefault();
                        if (_c2iso != null)
                        {
                            if ( MyLicense.Company == Companies.IXSAZA)
                            {
                                // The value stays null here when that other ISO has no number.
                                tagglvalues.Add("[NODE=="+ node_C2PCF_B.ToString() + "]", _c2iso.ISO_NO == null ? null : _c2iso.ISO_NO.Replace("SYSTEM# ", ""));
                            }
                            else
                            {
                                tagglvalues.Add("[NODE==" + node_C2PCF_B.ToString() + "]", _c2iso.ISO_NO);
                            }
                        }
                        else
                        {
                            tagglvalues.Add("[NODE==" + node_C2PCF_B.ToString() + "]", "C2 PCF Break Error");
                        }


                    }



                    // Tags are written into the target PDF only after the dictionary is complete.
                    C2ISO.ImplementReplacementforPDF(c2iso.Path_ISO_Target, tagglvalues);

                    // The sPDF is matched by file name without extension; with no match the filled
                    // PDF is not merged anywhere.
                    SPDF mysPDF = sPDFs.Where( r=> r.Name_sPDF2 == System.IO.Path.GetFileNameWithoutExtension(c2iso.Path_ISO_Target)).FirstOrDefault();
                    if (mysPDF != null )
                    {
                        // IsC2ISO is set before the merge because it is passed into
                        // MergePDFPageintosPDF.
                        mysPDF.IsC2ISO = true;
                        mysPDF.MergePDFPageintosPDF(mysPDF.IsWithDesignISO, mysPDF.IsC2ISO, c2iso.Path_ISO_Target);
                    }


                    // Set whether or not an sPDF was found to merge into.
                    c2iso.IsDesignDataUpdated = true;

                }

                // Integer percent after this ISO: the 3rd of 8 gives 3*100/8 = 37, with the
                // message "3 of 8 Upgraded.".
                int currentProgressChangeValue = (prgValue + 1) * 100 / (C2ISOs.Count());
                prgValue++;
                // The percent and the message reach the worker's ProgressChanged handler as
                // progress and user state.
                bworker.ReportProgress(currentProgressChangeValue, prgValue.ToString() + " of " + C2ISOs.Count().ToString() + " Upgraded.");


            }


            // Runs only when the loop ends without a cancel or failed copy, and only for the two
            // licence values tested here.
            if ( MyLicense.Company == Companies.DRALEZO || MyLicense.Company == Companies.NONE)
            {

                foreach( C2ISO c2iso in C2ISOs )
                {
                    // Same test as the copy at the top of the loop, so only ISOs whose PDF was
                    // copied get their DWG copied.
                    if (c2iso.Path_ISO_Target != "" && c2iso.Path_ISO_Source != c2iso.Path_ISO_Target)
                    {
                        // The DWG beside the source PDF, with the same base name, goes next to the
                        // target PDF under the target's base name, overwriting any file already
                        // there.
                        string mOpenFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(c2iso.Path_ISO_Source), System.IO.Path.GetFileNameWithoutExtension(c2iso.Path_ISO_Source) + ".DWG");
                        string mSaveFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(c2iso.Path_ISO_Target), System.IO.Path.GetFileNameWithoutExtension(c2iso.Path_ISO_Target) + ".DWG");

                        // Any copy failure, such as a missing DWG, is ignored and the next ISO is
                        // tried.
                        try
                        {
                            System.IO.File.Copy(mOpenFile, mSaveFile, true);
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
