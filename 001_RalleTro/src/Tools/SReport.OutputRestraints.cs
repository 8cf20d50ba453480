/*
 * Turns a CAESAR II restraint report, given as text lines, into OUTPUT_RESTRAINTS_TBL rows in the
 * shared OUTPUT_RESTRAINTS_TBLs list, and can pad that list with placeholder rows for restraint
 * nodes that got no results. TableFill_OUTPUT_RESTRAINTS_CAESARII clears the list, asks
 * _ReturnRange for the line range to scan, and walks it line by line. A node header line sets the
 * current node and restraint type, and each later load-case line becomes one row tagged with that
 * node and type. TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput reads the list as it stands, so it
 * has to run after the parse, which would otherwise clear its placeholders away.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Adds one placeholder row for each node in CII_REST_TBLs that has no row yet in
        /// OUTPUT_RESTRAINTS_TBLs, so every restraint node appears at least once. If the list is
        /// empty, every distinct REST_NODE gets a placeholder.
        /// </summary>
        public void TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput(ref string errMsg)
        {
            // Node numbers that already have result rows; Distinct keeps the Contains lookup below
            // from scanning repeats.
            List<int> list = OUTPUT_RESTRAINTS_TBLs.Select((OUTPUT_RESTRAINTS_TBL r) => r.NODE).Distinct().ToList();

            // Distinct here means a node with several restraints in CII_REST_TBLs still gets only
            // one placeholder.
            foreach (int i in (from r in CII_REST_TBLs.Where((CII_REST_TBL r) => list.Contains(r.REST_NODE) == false)
                               select r.REST_NODE).Distinct())
            {
                // Placeholder rows have CASE "N/A" and TYPE "-" and leave the force, moment and
                // unit fields at their defaults.
                OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL
                {
                    CASE = "N/A",
                    NODE = i,
                    TYPE = "-"
                });
            }
        }

        /// <summary>
        /// Rebuilds OUTPUT_RESTRAINTS_TBLs from textlines and picks a layout from what _ReturnRange
        /// finds. Layout 1 has nine numeric columns per load case: forces, moments and then DX, DY,
        /// DZ. Layout 0 has six numeric columns with no displacements. Lines are rewritten in
        /// place, so the caller's list is changed. On an early return errMsg is set and the final
        /// removal of "Displ" rows is skipped.
        /// </summary>
        public void TableFill_OUTPUT_RESTRAINTS_CAESARII(List<string> textlines, ref string errMsg)
        {
            // Clearing first means each call starts from an empty list, and any placeholders added
            // before are dropped.
            OUTPUT_RESTRAINTS_TBLs.Clear();
            int startNum = 0;
            int endNum = 0;
            // _ReturnRange fills startNum and endNum through ref, and both are used as inclusive
            // indexes into textlines. A startNum of 0 is taken to mean the section for code 5 was
            // not found.
            _ReturnRange(5, ref startNum, ref endNum);
            int num = 1;
            // Fallback: with no range for code 5 the code 4 range is used, and num switches to the
            // six-column layout 0.
            if (startNum == 0)
            {
                _ReturnRange(4, ref startNum, ref endNum);
                num = 0;
            }
            // node and type carry over from one line to the next. A header line sets them, and
            // every load-case row after it uses them until the next header. Rows read before any
            // header get node 0 and TYPE " ".
            int node = 0;
            string type = "";
            switch (num)
            {
                // Layout 0: each load-case row holds FX, FY, FZ, MX, MY, MZ only.
                case 0:
                    {
                        for (int i = startNum; i <= endNum; i++)
                        {
                            // Drops the "TYPE=" label so the type text stands alone. A field of
                            // eight asterisks becomes 99999999 so that IsNumeric and double.Parse
                            // accept it as a number.
                            textlines[i] = textlines[i].Replace("TYPE=", "").Replace("********", "99999999");
                            // The number of tab-separated fields decides how the line is read.
                            // There are branches for 1, 3, 7 and 8 fields, and lines with any
                            // other count are ignored.
                            string[] array = textlines[i].Split(new string[1] { "\t" }, StringSplitOptions.None);
                            // With no tabs, the line is space-separated and may be either a node
                            // header or a load-case row.
                            if (array.Length == 1)
                            {
                                // A header is recognised by any of the restraint-type keywords
                                // Rigid, Displ, Design, Flex or Bi-linear appearing anywhere in
                                // the line.
                                if (textlines[i].InStr("Rigid") != 0 || textlines[i].InStr("Displ") != 0 || textlines[i].InStr("Design") != 0 || textlines[i].InStr("Flex") != 0 || textlines[i].InStr("Bi-linear") != 0)
                                {
                                    array = textlines[i].Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                    // A keyword line whose first token is not numeric is skipped,
                                    // and node and type keep their earlier values.
                                    if (array[0].IsNumeric())
                                    {
                                        node = int.Parse(array[0]);
                                        int num4 = textlines[i].InStr("(");
                                        int num5 = textlines[i].InStr(")");
                                        // When the line has parentheses, for example a node
                                        // written as a number followed by a name in brackets, the
                                        // type is the trimmed text after the closing parenthesis.
                                        if (num4 != 0 && num5 != 0)
                                        {
                                            type = textlines[i].Substring(num5 + 1).Trim();
                                        }
                                        else
                                        {
                                            // Without parentheses, the type is everything after
                                            // the node-number token, trimmed.
                                            type = textlines[i].Right(textlines[i].Length - array[0].Length).Trim();
                                        }
                                    }
                                }
                                else
                                {
                                    // A line without a keyword is taken as a candidate load-case
                                    // row.
                                    array = textlines[i].Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                    // A row needs exactly seven space-separated tokens. The first
                                    // must carry one of the load-case tags (HYD), (OPE), (SUS),
                                    // (OCC) or (EXP), and the other six must be numeric. Anything
                                    // else is ignored.
                                    if (array.Length == 7 && (array[0].InStr("(HYD)") != 0 || array[0].InStr("(OPE)") != 0 || array[0].InStr("(SUS)") != 0 || array[0].InStr("(OCC)") != 0 || array[0].InStr("(EXP)") != 0) && array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric())
                                    {
                                        // The row is appended and then filled through its index.
                                        // index is the Count taken before Add, so it points at the
                                        // new row.
                                        int index = OUTPUT_RESTRAINTS_TBLs.Count;
                                        OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                        OUTPUT_RESTRAINTS_TBLs[index].JOBNAME = JOBNAME;
                                        OUTPUT_RESTRAINTS_TBLs[index].UPDATE_TIME = FDate;
                                        // CASE keeps the full load-case label. LCASE_NUM is the
                                        // part before the first "(": for "3(OPE)", Split gives "3"
                                        // and "OPE)", so LCASE_NUM is 3. If that part is not an
                                        // integer, int.Parse throws, and nothing here catches it.
                                        OUTPUT_RESTRAINTS_TBLs[index].CASE = array[0].Trim();
                                        string[] array2 = OUTPUT_RESTRAINTS_TBLs[index].CASE.Split('(');
                                        OUTPUT_RESTRAINTS_TBLs[index].LCASE_NUM = int.Parse(array2[0].Trim());
                                        OUTPUT_RESTRAINTS_TBLs[index].NODE = node;
                                        // A space is appended to the type text of every parsed
                                        // row.
                                        OUTPUT_RESTRAINTS_TBLs[index].TYPE = type + " ";
                                        OUTPUT_RESTRAINTS_TBLs[index].FX = double.Parse(array[1]);
                                        OUTPUT_RESTRAINTS_TBLs[index].FY = double.Parse(array[2]);
                                        OUTPUT_RESTRAINTS_TBLs[index].FZ = double.Parse(array[3]);
                                        OUTPUT_RESTRAINTS_TBLs[index].MX = double.Parse(array[4]);
                                        OUTPUT_RESTRAINTS_TBLs[index].MY = double.Parse(array[5]);
                                        OUTPUT_RESTRAINTS_TBLs[index].MZ = double.Parse(array[6]);
                                        // Units, JOBNAME and FDate come from the shared state of
                                        // SReport, not from the line.
                                        OUTPUT_RESTRAINTS_TBLs[index].FUNITS = FUNITS;
                                        OUTPUT_RESTRAINTS_TBLs[index].MUNITS = MUNITS;
                                    }
                                }
                            }
                            else if (array.Length == 3)
                            {
                                // Only textlines[i] is cut at "Tag=". array was split before the
                                // cut, so this affects only the parenthesis check and the node
                                // prefix read below.
                                if (textlines[i].Contains("Tag="))
                                {
                                    textlines[i] = textlines[i].Split2("Tag=").First();
                                }

                                // With no "(" in the line, the node must be a plain number in the
                                // first field and the restraint type is taken from the third
                                // field.
                                if (textlines[i].InStr("(") == 0)
                                {
                                    if (array[2].InStr("Rigid") != 0 || array[2].InStr("Displ") != 0 || array[2].InStr("Design") != 0 || array[2].InStr("Flex") != 0 || array[2].InStr("Bi-linear") != 0)
                                    {
                                        if (array[0].IsNumeric())
                                        {
                                            node = int.Parse(array[0]);
                                            type = array[2];
                                        }
                                        else
                                        {
                                            // A keyword line whose node field is not numeric stops
                                            // the whole parse. Rows added so far stay in the list,
                                            // and the final "Displ" removal does not run.
                                            errMsg = "Node Name Choice in CAESARII is to be \r\n[Node Number Only] or \r\n[Number (Name)]\r\n\r\nPlease re-create C2 Report from CAESARII with valid Node Name Choice.";
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // With parentheses, the node number is the text before the
                                    // first "(". For example, "25(PUMP)" gives "25" and so node
                                    // 25. If that prefix is not numeric, the line is skipped.
                                    string s = textlines[i].Substring(0, textlines[i].IndexOf('('));
                                    if (s.IsNumeric() && (array[2].InStr("Rigid") != 0 || array[2].InStr("Displ") != 0 || array[2].InStr("Design") != 0 || array[2].InStr("Flex") != 0 || array[2].InStr("Bi-linear") != 0))
                                    {
                                        node = int.Parse(s);
                                        type = array[2];
                                    }
                                }
                            }
                            else if (array.Length == 7)
                            {
                                // Seven tab fields are a load-case row when fields 1 to 6 are
                                // numeric, with the case label in field 0.
                                if (array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric())
                                {
                                    int index2 = OUTPUT_RESTRAINTS_TBLs.Count;
                                    OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                    OUTPUT_RESTRAINTS_TBLs[index2].JOBNAME = JOBNAME;
                                    OUTPUT_RESTRAINTS_TBLs[index2].UPDATE_TIME = FDate;
                                    OUTPUT_RESTRAINTS_TBLs[index2].CASE = array[0].Trim();
                                    string[] array3 = OUTPUT_RESTRAINTS_TBLs[index2].CASE.Split('(');
                                    OUTPUT_RESTRAINTS_TBLs[index2].LCASE_NUM = int.Parse(array3[0].Trim());
                                    OUTPUT_RESTRAINTS_TBLs[index2].NODE = node;
                                    OUTPUT_RESTRAINTS_TBLs[index2].TYPE = type + " ";
                                    OUTPUT_RESTRAINTS_TBLs[index2].FX = double.Parse(array[1]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].FY = double.Parse(array[2]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].FZ = double.Parse(array[3]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].MX = double.Parse(array[4]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].MY = double.Parse(array[5]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].MZ = double.Parse(array[6]);
                                    OUTPUT_RESTRAINTS_TBLs[index2].FUNITS = FUNITS;
                                    OUTPUT_RESTRAINTS_TBLs[index2].MUNITS = MUNITS;
                                }
                                else if (array[0].IsNumeric() && (array[2].InStr("Rigid") != 0 || array[2].InStr("Displ") != 0 || array[2].InStr("Design") != 0 || array[2].InStr("Flex") != 0 || array[2].InStr("Bi-linear") != 0))
                                {
                                    // Otherwise a seven-field line can be a header, with the node
                                    // in field 0 and the type in field 2.
                                    node = int.Parse(array[0]);
                                    type = array[2];
                                }
                            }
                            else if (array.Length == 8)
                            {
                                // Eight tab fields have the case label shifted to field 1, with
                                // the forces and moments in fields 2 to 7.
                                if (array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric() && array[7].IsNumeric())
                                {
                                    int index3 = OUTPUT_RESTRAINTS_TBLs.Count;
                                    OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                    OUTPUT_RESTRAINTS_TBLs[index3].JOBNAME = JOBNAME;
                                    OUTPUT_RESTRAINTS_TBLs[index3].UPDATE_TIME = FDate;
                                    // LCASE_NUM is parsed from field 1 here, using the same split
                                    // on "(" as in the other branches.
                                    OUTPUT_RESTRAINTS_TBLs[index3].CASE = array[1].Trim();
                                    string[] array4 = OUTPUT_RESTRAINTS_TBLs[index3].CASE.Split('(');
                                    OUTPUT_RESTRAINTS_TBLs[index3].LCASE_NUM = int.Parse(array4[0].Trim());
                                    OUTPUT_RESTRAINTS_TBLs[index3].NODE = node;
                                    OUTPUT_RESTRAINTS_TBLs[index3].TYPE = type + " ";
                                    OUTPUT_RESTRAINTS_TBLs[index3].FX = double.Parse(array[2]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].FY = double.Parse(array[3]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].FZ = double.Parse(array[4]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].MX = double.Parse(array[5]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].MY = double.Parse(array[6]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].MZ = double.Parse(array[7]);
                                    OUTPUT_RESTRAINTS_TBLs[index3].FUNITS = FUNITS;
                                    OUTPUT_RESTRAINTS_TBLs[index3].MUNITS = MUNITS;
                                }
                                else if (array[0].IsNumeric() && (array[1].InStr("Rigid") != 0 || array[1].InStr("Displ") != 0 || array[1].InStr("Design") != 0 || array[1].InStr("Flex") != 0 || array[1].InStr("Bi-linear") != 0))
                                {
                                    // In the eight-field header form, the type is in field 1, next
                                    // to the node number.
                                    node = int.Parse(array[0]);
                                    type = array[1];
                                }
                            }
                        }

                        break;
                    }
                // Layout 1: the same line forms as layout 0, except that load-case rows carry
                // three extra displacement columns, ten tokens in all.
                case 1:
                    {
                        for (int i = startNum; i <= endNum; i++)
                        {
                            // Same normalisation as layout 0, so "********" in any column,
                            // displacements included, parses as 99999999.
                            textlines[i] = textlines[i].Replace("TYPE=", "").Replace("********", "99999999");
                            string[] array = textlines[i].Split(new string[1] { "\t" }, StringSplitOptions.None);
                            if (array.Length == 1)
                            {
                                if (textlines[i].InStr("Rigid") != 0 || textlines[i].InStr("Displ") != 0 || textlines[i].InStr("Design") != 0 || textlines[i].InStr("Flex") != 0 || textlines[i].InStr("Bi-linear") != 0)
                                {
                                    array = textlines[i].Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                    if (array[0].IsNumeric())
                                    {
                                        node = int.Parse(array[0]);
                                        int num5 = textlines[i].InStr("(");
                                        int num6 = textlines[i].InStr(")");
                                        if (num5 != 0 && num6 != 0)
                                        {
                                            type = textlines[i].Substring(num6 + 1).Trim();
                                        }
                                        else
                                        {
                                            type = textlines[i].Right(textlines[i].Length - array[0].Length).Trim();
                                        }
                                    }
                                }
                                else
                                {
                                    array = textlines[i].Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                    // Space-separated load-case rows must have ten tokens and a
                                    // load-case tag in the first one. Rows that fit neither of the
                                    // two checks below are ignored.
                                    if (array.Length == 10 && (array[0].InStr("(HYD)") != 0 || array[0].InStr("(OPE)") != 0 || array[0].InStr("(SUS)") != 0 || array[0].InStr("(OCC)") != 0 || array[0].InStr("(EXP)") != 0))
                                    {
                                        if (array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric() && array[7].IsNumeric() && array[8].IsNumeric() && array[9].IsNumeric())
                                        {
                                            int index4 = OUTPUT_RESTRAINTS_TBLs.Count;
                                            OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                            OUTPUT_RESTRAINTS_TBLs[index4].JOBNAME = JOBNAME;
                                            OUTPUT_RESTRAINTS_TBLs[index4].UPDATE_TIME = FDate;
                                            OUTPUT_RESTRAINTS_TBLs[index4].CASE = array[0].Trim();
                                            string[] array5 = OUTPUT_RESTRAINTS_TBLs[index4].CASE.Split('(');
                                            OUTPUT_RESTRAINTS_TBLs[index4].LCASE_NUM = int.Parse(array5[0].Trim());
                                            OUTPUT_RESTRAINTS_TBLs[index4].NODE = node;
                                            OUTPUT_RESTRAINTS_TBLs[index4].TYPE = type + " ";
                                            OUTPUT_RESTRAINTS_TBLs[index4].FX = double.Parse(array[1]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].FY = double.Parse(array[2]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].FZ = double.Parse(array[3]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].MX = double.Parse(array[4]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].MY = double.Parse(array[5]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].MZ = double.Parse(array[6]);
                                            // DX, DY and DZ are filled only in this layout. Rows
                                            // from layout 0 leave them at their defaults.
                                            OUTPUT_RESTRAINTS_TBLs[index4].DX = double.Parse(array[7]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].DY = double.Parse(array[8]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].DZ = double.Parse(array[9]);
                                            OUTPUT_RESTRAINTS_TBLs[index4].FUNITS = FUNITS;
                                            OUTPUT_RESTRAINTS_TBLs[index4].MUNITS = MUNITS;
                                        }
                                        else if (array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric() && array[7] == "N/A" && array[8] == "N/A" && array[9] == "N/A")
                                        {
                                            // Six numeric columns followed by three "N/A" values
                                            // mean the report has no displacements for this case.
                                            // The parse is stopped, with the case label in the
                                            // message.
                                            errMsg = "Displacements for [" + array[0].Trim() + "] shall be enabled in CAESARII's static load case edit.";
                                            // Unlike the node-name error, this error also empties
                                            // the list, so no partial results remain.
                                            OUTPUT_RESTRAINTS_TBLs.Clear();
                                            return;
                                        }
                                    }
                                }
                            }
                            else if (array.Length == 3)
                            {
                                // As in layout 0, the cut at "Tag=" happens after array was split,
                                // so the type in array[2] still comes from the uncut line.
                                if (textlines[i].Contains("Tag="))
                                {
                                    textlines[i] = textlines[i].Split2("Tag=").First();
                                }

                                if (textlines[i].InStr("(") == 0)
                                {
                                    if (array[2].InStr("Rigid") != 0 || array[2].InStr("Displ") != 0 || array[2].InStr("Design") != 0 || array[2].InStr("Flex") != 0 || array[2].InStr("Bi-linear") != 0)
                                    {
                                        if (array[0].IsNumeric())
                                        {
                                            node = int.Parse(array[0]);
                                            type = array[2];
                                        }
                                        else
                                        {
                                            // Same node-name error as layout 0. It returns without
                                            // clearing the rows already added.
                                            errMsg = "Node Name Choice in CAESARII is to be \r\n[Node Number Only] or \r\n[Number (Name)]\r\n\r\nPlease re-create C2 Report from CAESARII with valid Node Name Choice.";
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    string s2 = textlines[i].Substring(0, textlines[i].IndexOf('('));
                                    if (s2.IsNumeric() && (array[2].InStr("Rigid") != 0 || array[2].InStr("Displ") != 0 || array[2].InStr("Design") != 0 || array[2].InStr("Flex") != 0 || array[2].InStr("Bi-linear") != 0))
                                    {
                                        node = int.Parse(s2);
                                        type = array[2];
                                    }
                                }
                            }
                            else if (array.Length == 10)
                            {
                                // Ten tab fields: the case label in field 0, then six force and
                                // moment values and three displacements.
                                if (array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric() && array[7].IsNumeric() && array[8].IsNumeric() && array[9].IsNumeric())
                                {
                                    int index5 = OUTPUT_RESTRAINTS_TBLs.Count;
                                    OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                    OUTPUT_RESTRAINTS_TBLs[index5].JOBNAME = JOBNAME;
                                    OUTPUT_RESTRAINTS_TBLs[index5].UPDATE_TIME = FDate;
                                    OUTPUT_RESTRAINTS_TBLs[index5].CASE = array[0].Trim();
                                    string[] array6 = OUTPUT_RESTRAINTS_TBLs[index5].CASE.Split('(');
                                    OUTPUT_RESTRAINTS_TBLs[index5].LCASE_NUM = int.Parse(array6[0].Trim());
                                    OUTPUT_RESTRAINTS_TBLs[index5].NODE = node;
                                    OUTPUT_RESTRAINTS_TBLs[index5].TYPE = type + " ";
                                    OUTPUT_RESTRAINTS_TBLs[index5].FX = double.Parse(array[1]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].FY = double.Parse(array[2]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].FZ = double.Parse(array[3]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].MX = double.Parse(array[4]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].MY = double.Parse(array[5]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].MZ = double.Parse(array[6]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].DX = double.Parse(array[7]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].DY = double.Parse(array[8]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].DZ = double.Parse(array[9]);
                                    OUTPUT_RESTRAINTS_TBLs[index5].FUNITS = FUNITS;
                                    OUTPUT_RESTRAINTS_TBLs[index5].MUNITS = MUNITS;
                                }
                                else if (array[1].IsNumeric() && array[2].IsNumeric() && array[3].IsNumeric() && array[4].IsNumeric() && array[5].IsNumeric() && array[6].IsNumeric() && array[7] == "N/A" && array[8] == "N/A" && array[9] == "N/A")
                                {
                                    // The tab-separated form of the missing-displacement check. It
                                    // clears the list and returns the same way.
                                    errMsg = "Displacements for [" + array[0].Trim() + "] shall be enabled in CAESARII's static load case edit.";
                                    OUTPUT_RESTRAINTS_TBLs.Clear();
                                    return;
                                }
                            }
                        }

                        break;
                    }
            }

            // The last step drops every row whose type contains "Displ", so displacement
            // restraints never reach the table. A header typed "Displ" still updates node and
            // type, and its rows are removed only here. Early returns skip this step.
            OUTPUT_RESTRAINTS_TBLs.RemoveAll((OUTPUT_RESTRAINTS_TBL r) => r.TYPE.Contains("Displ"));
        }
    }
}
