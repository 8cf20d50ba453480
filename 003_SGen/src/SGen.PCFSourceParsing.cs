/*
 * Turns PCF piping text into shared in-memory tables: component lines in SOURCE_TBLs, material
 * records in REF_MATL_TBLs, node coordinates in CII_COOR_TBLs, node merges in MERG_TBLs and nozzle
 * names in REF_NODENAME_TBLs. SaveTextFileToDB_PCF reads each PCF reference file, or the text
 * lines held by its PDF object, and splits it into tagged component lines and a trailing MATERIALS
 * section. It then runs numbered clean-up steps over these tables. The steps drop unusable
 * components and duplicate materials, classify materials, give points node numbers, merge nodes
 * that lie within tolerance, add centre, midpoint and branch nodes, name nozzles, and derive line
 * IDs and ratings. The order matters because later joins read the node numbers and material IDs
 * that earlier steps write. A BackgroundWorker passed as sender gets progress reports and is
 * checked for cancellation between steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Handles every reference file whose SOURCE_TYPE is "PCF". The ref parameters pass back
        /// the bore, coordinate and weight units read from the file headers, and mAXNODE passes
        /// back the last node number used. Each new node adds 10 to mAXNODE, so the caller's
        /// starting value sets where numbering begins. sender is cast to BackgroundWorker, and that
        /// worker is used for every progress report and cancellation check.
        /// </summary>
        public void SaveTextFileToDB_PCF(ref int mAXNODE, ref string uNITS_BORE, ref string uNITS_CO_ORDS, ref string uNITS_WEIGHT, object sender)
        {
            // s1 is the raw line being read. s1_1 keeps the trimmed text of the last header line,
            // and that text becomes the category (SOUR_CATE) of every attribute line below it.
            // l1_1A is reused as a keyword, then as a value.
            string s1 = "", s1_1 = "", l1_1A = "";

            // iD counts header lines over all files and is never reset per file, so SOUR_COMP_NO
            // alone identifies a component across every file. This is why several later joins
            // match on component number only.
            int iD = 0;
            // Holds the FILE_ID of the file being read. It tags every source and material record
            // and indexes mLINEID.
            int iD3 = 0;
            double x1 = 0;
            double y1 = 0;
            double z1 = 0;
            double psizeN = 0;
            int nORTH_DIR = 0;
            // Counts END-POINT lines inside the current component. It is reset to 0 at each
            // header, so the first END-POINT gets node type 1 and each later one gets type 2.
            int j = 0;
            int k;
            string[] z;
            string[] sLines;

            // dEL_NODE and nPOS are the node removed and the node kept during one merge pass. nDEL
            // is a running counter that is reused for material IDs, merge IDs and node-name IDs in
            // turn.
            int dEL_NODE = 0;
            int nPOS = 0,
            nDEL = 0,
            nNODE = 0,
            nMAT = 0,
            rR = 0,
            merged = 0;
            string mati = "", psch = "", l1 = "";
            string msg = "";
            bool splitOK = false;
            string fluid = "", serial = "";
            int grp;

            int maxlen;
            // Holds one line ID per file, indexed by FILE_ID. FILE_ID values must therefore stay
            // below the number of reference files. Entries for files that supply no line ID stay
            // null.
            string[] mLINEID = new string[REF_FILES_TBLs.Count()];

            string ActID, attLineID, chkArea;

            // ActID picks the line ID source. 0 reads fluid and line attributes on each component
            // (step 13). 1 uses PIPELINE-REFERENCE. 2 uses the attribute line that starts with
            // ATT_PCF_LINEID. Both 0 and 1 also store PIPELINE-REFERENCE, so a switch from 0 to 1
            // later still has a value.
            ActID = config_SGen.OPT_PCF_LINEID;
            attLineID = config_SGen.ATT_PCF_LINEID;
            string cOMP_PCF_RATI = config_SGen.COMP_PCF_RATI;
            string cOMP_PCF_FLUID = config_SGen.COMP_PCF_FLUID;
            string cOMP_PCF_LINE = config_SGen.COMP_PCF_LINE;
            string cOMP_PCF_AREA = config_SGen.COMP_PCF_AREA;
            chkArea = config_SGen.CHK_PCF_AREA;

            // Only the exact text "-X" gives 0. Any other setting, including an empty one, gives
            // 1. The value is passed to every GetCoordinatesFromString_PCF call.
            if (config_SGen.NORTH_DIR == "-X")
            {
                nORTH_DIR = 0;
            }
            else
            {
                nORTH_DIR = 1;
            }

            // Compares each axis on its own, so the tolerance region is a cube, not a sphere. With
            // MM the limit is 1. Otherwise it is 1/25.4, which is the same length in inches.
            // Example in MM: (0,0,0) and (0.8,0.9,0) match, but (0,0,0) and (1.5,0,0) do not.
            Func<double, double, double, double, double, double, string, bool> isSamePoint = (xA, yA, zA, xB, yB, zB, units) =>
            {
                double dislimit = (units == "MM" ? 1 : 0.03937007874015748);
                return Math.Abs(xA - xB) <= dislimit && Math.Abs(yA - yB) <= dislimit && Math.Abs(zA - zB) <= dislimit;
            };

            // Every table is rebuilt from scratch, so a second run does not add onto the results
            // of the first.
            SOURCE_TBLs.Clear();
            REF_MATL_TBLs.Clear();
            CII_COOR_TBLs.Clear();
            MERG_TBLs.Clear();
            REF_NODENAME_TBLs.Clear();

            //'Read files
            Status = "Converting Text to DB (Step-1/15)...";
            // Each step reports progress and then returns at once if cancellation is pending. A
            // cancelled run leaves the tables partly filled.
            var worker = sender as BackgroundWorker;
            //*************
            Progress = 10;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { return; }
            //*************

            foreach (var files in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "PCF"))
            {
                iD3 = files.FILE_ID;
                if (files.FILE_TYPE == "PCF")
                {
                    // A plain PCF file is read from disk as UTF-8. Other PCF-sourced entries take
                    // their lines from the attached SPDF object.
                    sLines = File.ReadAllLines(files.FILE_PATH, System.Text.Encoding.UTF8);
                }
                else
                {
                    sLines = (files.sPDF as SPDF).ISOSource_LStrings;
                }

                // Stays at the line count unless a MATERIALS header is found. In that case the
                // material loop below starts at the MATERIALS line instead of running over
                // nothing.
                maxlen = sLines.Length;

                for (k = 0; k < sLines.Length; k++)
                {
                    s1 = sLines[k];

                    // A line is a header when its first four characters are not blank and it does
                    // not start with "!". Indented lines are attributes of the last header. Header
                    // lines are never stored as source records themselves.
                    if (s1.Left(4).Trim() != "" && s1.Left(1) != "!")
                    {
                        s1_1 = s1.Trim();

                        // Everything after MATERIALS belongs to the material list and is read by
                        // the second loop, not here.
                        if (s1_1 == "MATERIALS")
                        {
                            maxlen = k;
                            break;
                        }

                        // Each header opens a new component number and restarts the END-POINT
                        // counter.
                        iD += 1;
                        j = 0;

                        l1_1A = "UNITS-BORE";
                        if (s1.InStr(l1_1A) != 0)
                        {
                            uNITS_BORE = s1.Replace(l1_1A, "").Trim();
                            config_SGen.UNITS_PCF_BORE = uNITS_BORE;
                        }
                        else
                        if (s1.InStr("PIPELINE-REFERENCE ") != 0)
                        {
                            // The header keeps only the bare keyword as its category, so lines
                            // below it get a stable SOUR_CATE. The rest of the text is the
                            // pipeline name.
                            l1_1A = s1.Replace("PIPELINE-REFERENCE ", "").Trim();
                            s1_1 = "PIPELINE-REFERENCE";
                            if (ActID.ToInt32() == 1 || ActID.ToInt32() == 0)
                            {
                                mLINEID[iD3] = l1_1A;
                            }
                        }

                        l1_1A = "UNITS-CO-ORDS";
                        if (s1.InStr(l1_1A) != 0)
                        {
                            // Setting UNITS-CO-ORDS also decides the output unit system. MM,
                            // compared without regard to case, selects SI-KPA, and any other value
                            // selects ENGLISH. isSamePoint later compares the same string exactly
                            // against "MM".
                            uNITS_CO_ORDS = s1.Replace(l1_1A, "").Trim();
                            config_SGen.UNITS_PCF_CO_ORDS = uNITS_CO_ORDS;
                            if (uNITS_CO_ORDS.Equals("MM", StringComparison.OrdinalIgnoreCase))
                            {
                                config_SGen.UNITS_CII = "SI-KPA";
                            }
                            else
                            {
                                config_SGen.UNITS_CII = "ENGLISH";
                            }
                        }

                        // The trailing space makes a line such as "UNITS-WEIGHT-X" fail to match.
                        l1_1A = "UNITS-WEIGHT ";
                        if (s1.InStr(l1_1A) != 0)
                        {
                            uNITS_WEIGHT = s1.Replace(l1_1A, "").Trim();
                            config_SGen.UNITS_PCF_WEIGHT = uNITS_WEIGHT;
                        }
                    }
                    else
                    if (!(s1.InStr("ITEM-CODE") == 0 && s1.InStr("WEIGHT") == 0 && s1.InStr("-POINT") == 0
                        && s1.InStr("-ATTRIBUTE2") == 0 && s1.InStr("PIPING-SPEC") == 0
                        && s1.InStr("TAG") == 0 && s1.InStr("CO-ORDS") == 0 && s1.InStr("SKEY") == 0
                        && s1.InStr("CONNECTION-REFERENCE") == 0 && s1.InStr("ITEM-DESCRIPTION") == 0
                        && s1.InStr("ATTRIBUTE") == 0
                        && s1.InStr("SUPPORT-TYPE") == 0
                        && s1.InStr("CONTINUATION") == 0
                        && s1.InStr("SUPPORT-DIRECTION") == 0
                        && s1.InStr("MATERIAL-LIST") == 0
                        && s1.InStr("MATERIAL-IDENTIFIER") == 0
                        && !s1.Trim().StartsWith("TEXT "))
                        || s1.Trim().StartsWith("NAME "))
                    {
                        // An indented line is stored when it contains any listed keyword, starts
                        // with "TEXT ", or starts with "NAME ". Other indented lines are dropped.
                        // The category is the trimmed text of the last header line, and SOUR_LN is
                        // the 1-based line number in the file.
                        SOURCE_TBLs.Add(new SOURCE_TBL());
                        var K = SOURCE_TBLs.Last();
                        K.SOUR_FID = iD3;
                        K.SOUR_LN = k + 1;
                        K.SOUR_COMP_NO = iD;
                        K.SOUR_CATE = s1_1;
                        K.SOUR_CATEN = -1;

                        // The space after "-POINT" keeps PORT-POINT1 and PORT-POINT2 out of this
                        // branch, because a digit follows POINT there.
                        if (s1.InStr("-POINT ") != 0)
                        {
                            string OrgName = "";

                            K.SOUR_CONTENTS = TrimPoint_PCF(s1, ref OrgName);
                            K.SOUR_PCF_CONN = OrgName;

                            z = s1.Split(new string[] { "-POINT" }, StringSplitOptions.None);

                            // The text before "-POINT" names the point kind. For example,
                            // "END-POINT 0 0 0 150" gives "END", "BRANCH1-POINT ..." gives type 4,
                            // and kinds such as BRANCH2 fall to type 5.
                            switch (z[0].Trim())
                            {
                                case "END":
                                    if (j == 0)
                                    {
                                        j = 1;
                                    }
                                    else
                                    {
                                        j = 2;
                                    }
                                    break;

                                case "CENTRE":
                                    j = 3;
                                    break;

                                case "BRANCH1":
                                    j = 4;
                                    break;

                                default:
                                    j = 5;
                                    break;
                            }

                            K.SOUR_NODE_TYPE = j;
                        }
                        else
                        if (s1.InStr("PORT-POINT") != 0)
                        {
                            // TrimPoint_PCF gives the point text to store and fills OrgName, which
                            // is kept as SOUR_PCF_CONN.
                            string OrgName = "";
                            K.SOUR_CONTENTS = TrimPoint_PCF(s1, ref OrgName);
                            K.SOUR_PCF_CONN = OrgName;

                            // Port 1 and port 2 are treated like the first and second ends. Any
                            // other port number becomes type 4, like a branch.
                            if (s1.InStr("PORT-POINT1") != 0)
                            {
                                j = 1;
                            }
                            else
                            if (s1.InStr("PORT-POINT2") != 0)
                            {
                                j = 2;
                            }
                            else
                            {
                                j = 4;
                            }

                            K.SOUR_NODE_TYPE = j;
                        }
                        else
                        {
                            // Attribute lines without a point keep their trimmed text. Lines made
                            // only of spaces are stored as null.
                            K.SOUR_CONTENTS = s1.Trim() != "" ? s1.Trim() : null;

                            // In mode 2 the line ID of the file is the text after the configured
                            // attribute name. A later matching line in the same file replaces an
                            // earlier one.
                            if (ActID.ToInt32() == 2 && K.SOUR_CONTENTS.StartsWith(attLineID))
                            {
                                mLINEID[iD3] = K.SOUR_CONTENTS.Replace(attLineID, "").Trim();
                            }

                        }
                    }
                }
                //'Read Materials
                k = maxlen;
                // Runs from the MATERIALS line to the end of the file.
                for (; k < sLines.Length; k++)
                {
                    // A result of 1 is taken as a match at the very start of the raw line, so
                    // indented ITEM-CODE lines do not open a material record here.
                    if (sLines[k].InStr("ITEM-CODE ") == 1 || sLines[k].InStr("MATERIAL-IDENTIFIER ") == 1)
                    {
                        REF_MATL_TBLs.Add(new REF_MATL_TBL());
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = iD3;
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = k + 1;
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = sLines[k].Replace("ITEM-CODE ", "").Replace("MATERIAL-IDENTIFIER ", "").Trim();
                    }
                    else
                    if (sLines[k].Trim().InStr("DESCRIPTION ") == 1 && REF_MATL_TBLs.Count > 0)
                    {
                        // Unlike ITEM-CODE, DESCRIPTION is tested after trimming. It fills the
                        // most recent material record, with quotes removed.
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = sLines[k].Replace("DESCRIPTION ", "").Trim().Replace("'", "");
                    }
                }
            }

            var colz = from r in SOURCE_TBLs.Where(r => r.SOUR_CATE.EndsWith("-3WAY") && r.SOUR_NODE_TYPE == 2)
                       group r by r.SOUR_COMP_NO into gr
                       select new { SOUR_COMP_NO = gr.Key, MAXLN = gr.Max(r => r.SOUR_LN) };

            foreach (var r5 in colz)
            {
                var dataq = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r5.SOUR_COMP_NO && r.SOUR_LN > r5.MAXLN);
                foreach (var d in dataq)
                {
                    d.SOUR_NODE_TYPE = 4;
                }
            }

            // Runs only when no MATERIALS section gave records. A material is then built from an
            // ITEM-CODE line that is directly followed, in the same file, by an ITEM-DESCRIPTION
            // line.
            if (REF_MATL_TBLs.Count == 0)
            {
                var colz2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                            join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on new { r1.SOUR_FID, SOUR_LN = r1.SOUR_LN }
                            equals new { r2.SOUR_FID, SOUR_LN = r2.SOUR_LN - 1 }
                            select new { r1.SOUR_FID, r1.SOUR_LN, CONTENTS1 = r1.SOUR_CONTENTS, CONTENTS2 = r2.SOUR_CONTENTS };

                foreach (var r5 in colz2)
                {
                    REF_MATL_TBLs.Add(new REF_MATL_TBL());
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = r5.SOUR_FID;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = r5.SOUR_LN;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = r5.CONTENTS1.Replace("ITEM-CODE ", "").Trim();
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = r5.CONTENTS2.Replace("ITEM-DESCRIPTION ", "").Trim().Replace("'", "");
                }
            }

            Progress = 13;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Step 2 is skipped only when the first reference file's path equals this literal.
            // Otherwise every line of each PIPE component that has no PIPING-SPEC line is removed.
            if (REF_FILES_TBLs.First().FILE_PATH != "E:\\28. Cii Maker\\Samples\\PCF\\WP-Sample\\BENTLEY-TEST.PCF")
            {
                Status = "Converting Text to DB (Step-2/15)...";
                worker.ReportProgress(Progress, Status);
                if (worker.CancellationPending) return;

                // PIPE components without a piping spec
                var colzNoSpec = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE")
                                 join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC ")) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO into r2D
                                 from r2A in r2D.DefaultIfEmpty()
                                 where r2A == null
                                 select r1.SOUR_COMP_NO;

                // The whole component goes, end points included, so its coordinates never get a
                // node.
                if (colzNoSpec.Count() > 0)
                {
                    var del_COMP_NO = colzNoSpec.ToList();
                    SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
                }
            }

            Status = "Converting Text to DB (Step-3/15)...";
            Progress = 16;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Repeated ITEM-CODE lines inside one component, the last one is kept
            var colzItem = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                           join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                           on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                           where r1.SOUR_LN < r2.SOUR_LN
                           select new { r1.SOUR_COMP_NO, r1.SOUR_FID, r1.SOUR_LN };

            if (colzItem.Count() > 0)
            {
                List<string> del_FID_SOUR_LN = new List<string>();
                foreach (var r5 in colzItem)
                {
                    del_FID_SOUR_LN.Add(r5.SOUR_FID + "_" + r5.SOUR_LN);
                }

                SOURCE_TBLs.RemoveAll(r => del_FID_SOUR_LN.Contains(r.SOUR_FID + "_" + r.SOUR_LN));
            }

            Status = "Converting Text to DB (Step-4.1/15)...";
            Progress = 19;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Renaming these lines makes bolt codes and descriptions match the ITEM-CODE and
            // ITEM-DESCRIPTION joins in the steps that follow. Step 3 has already run, so renamed
            // bolt codes were not part of its duplicate check.
            foreach (var rb in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-DESCRIPTION") || r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-CODE")))
            {
                if (rb.SOUR_CONTENTS.InStr("BOLT-ITEM-DESCRIPTION") != 0)
                {
                    rb.SOUR_CONTENTS = rb.SOUR_CONTENTS.Replace("BOLT-ITEM-DESCRIPTION", "ITEM-DESCRIPTION");
                }
                else if (rb.SOUR_CONTENTS.InStr("BOLT-ITEM-CODE") != 0)
                {
                    rb.SOUR_CONTENTS = rb.SOUR_CONTENTS.Replace("BOLT-ITEM-CODE", "ITEM-CODE");
                }
            }

            // Del-DUPLICATE MATERIAL
            Status = "Converting Text to DB (Step-4.2/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Lists every material record whose item code appears more than once in its file,
            // ordered by file, code and description.
            var grp_col = from r1 in (from r in REF_MATL_TBLs
                                      group r by new { r.MATL_FID, r.MATL_ITEM_CODE } into gr
                                      where gr.Count() > 1
                                      select new { gr.Key.MATL_FID, gr.Key.MATL_ITEM_CODE, CNT = gr.Count() })
                          join r2 in REF_MATL_TBLs on new { r1.MATL_FID, r1.MATL_ITEM_CODE } equals new { r2.MATL_FID, r2.MATL_ITEM_CODE }
                          orderby r1.MATL_FID, r1.MATL_ITEM_CODE, r2.MATL_DESC
                          select new { r1.MATL_FID, r1.MATL_ITEM_CODE, r2.MATL_DESC };

            // nDEL is reset only when the file changes, so IDs keep rising across different codes
            // in the same file. Example: in file 1, code A with descriptions X and Y gives A/X → 1
            // and A/Y → 2, then code B with X gives 3.
            grp = -1;
            foreach (var r4 in grp_col)
            {
                if (grp != r4.MATL_FID)
                {
                    nDEL = 0;
                }
                grp = r4.MATL_FID;
                nDEL++;

                // All records that share file, code and description get the same ID. Identical
                // rows come through the join once each, so they end up with the last number given
                // to them.
                var dataq1 = REF_MATL_TBLs.Where(r => r.MATL_FID == r4.MATL_FID && r.MATL_ITEM_CODE == r4.MATL_ITEM_CODE && r.MATL_DESC == r4.MATL_DESC);
                foreach (var d1 in dataq1) { d1.MATL_ID = nDEL; }


                // A component gets this ID when its ITEM-CODE and its ITEM-DESCRIPTION, with
                // quotes removed, match the material record. Every line of that component then
                // carries SOUR_MATL_ID, which later joins use.
                var colz3 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_FID == r4.MATL_FID && r.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() == r4.MATL_ITEM_CODE)
                            join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION") && r.SOUR_CONTENTS.Replace("ITEM-DESCRIPTION", "").Trim().Replace("'", "") == r4.MATL_DESC)
                            on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                            select new { r1.SOUR_FID, r1.SOUR_COMP_NO };

                foreach (var r5 in colz3)
                {
                    var dataq2 = SOURCE_TBLs.Where(r => r.SOUR_FID == r5.SOUR_FID && r.SOUR_COMP_NO == r5.SOUR_COMP_NO);
                    foreach (var d2 in dataq2)
                    {
                        d2.SOUR_MATL_ID = nDEL;
                    }
                }
            }

            Status = "Converting Text to DB (Step-4.3/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Finds records that are still identical in file, material ID and code after
            // numbering, which means both code and description were repeated.
            var colz4 = from r1 in REF_MATL_TBLs
                        group r1 by new { r1.MATL_FID, r1.MATL_ID, r1.MATL_ITEM_CODE } into r2
                        where r2.Count() > 1
                        select new { r2.Key.MATL_FID, r2.Key.MATL_ID, r2.Key.MATL_ITEM_CODE, MINLN = r2.Min(r => r.MATL_LN) };

            if (colz4.Count() > 0)
            {
                List<string> del_FID_ID_LN = new List<string>();
                foreach (var r4 in colz4)
                {
                    var colz5 = REF_MATL_TBLs.Where(r => r.MATL_FID == r4.MATL_FID && r.MATL_ID == r4.MATL_ID && r.MATL_ITEM_CODE == r4.MATL_ITEM_CODE && r.MATL_LN == r4.MINLN)
                                             .Select(r => new { r.MATL_FID, r.MATL_ID, r.MATL_LN });
                    foreach (var r5 in colz5)
                    {
                        del_FID_ID_LN.Add(r5.MATL_FID + "_" + r5.MATL_ID + "_" + r5.MATL_LN);
                    }
                }

                // Only the lines with the lowest line number in each group are removed. A pair
                // therefore keeps its later entry, and a group of three still keeps two.
                REF_MATL_TBLs.RemoveAll(r => del_FID_ID_LN.Contains(r.MATL_FID + "_" + r.MATL_ID + "_" + r.MATL_LN));
            }

            Status = "Converting Text to DB (Step-4.4/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            //*****
            if (REF_MATL_TBLs.Count > 0)
            {
                // Finds the category of each material by joining it to a source ITEM-CODE line, or
                // failing that a MATERIAL-IDENTIFIER line, with the same file, code and material
                // ID. Materials with no matching component get a null category and are skipped
                // below.
                var colzMat = from r1 in REF_MATL_TBLs.Where(r => r.MATL_DESC != null).Select(r => new { r.MATL_FID, r.MATL_ID, r.MATL_ITEM_CODE, r.MATL_DESC }).Distinct()
                              join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")).Select(r => new { r.SOUR_CATE, r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() }).Distinct()
                                  on new { FID = r1.MATL_FID, CODE = r1.MATL_ITEM_CODE, ID = r1.MATL_ID }
                                  equals new { FID = r2.SOUR_FID, CODE = r2.ITEM_CODE, ID = r2.SOUR_MATL_ID }
                                  into r2AD
                              from r2A in r2AD.DefaultIfEmpty()
                              join r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")).Select(r => new { r.SOUR_CATE, r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim() }).Distinct()
                                  on new { FID = r1.MATL_FID, CODE = r1.MATL_ITEM_CODE, ID = r1.MATL_ID }
                                  equals new { FID = r3.SOUR_FID, CODE = r3.ITEM_CODE, ID = r3.SOUR_MATL_ID }
                                  into r2BD
                              from r2B in r2BD.DefaultIfEmpty()
                              select new { r1.MATL_FID, r1.MATL_ID, r1.MATL_ITEM_CODE, r1.MATL_DESC, SOUR_CATE = r2A != null ? r2A.SOUR_CATE : r2B != null ? r2B.SOUR_CATE : null };

                List<string> del_MATL_DESCs = new List<string>();
                foreach (var r in colzMat.Where(r => r.SOUR_CATE != null))
                {
                    switch (r.SOUR_CATE)
                    {
                        case "PIPE":
                            // For pipe, GetMATL_ID_PSCH reads the description and fills nMAT and
                            // psch. The material code goes on every record with this file, ID and
                            // code, and the schedule goes on only when it is not empty.
                            GetMATL_ID_PSCH(r.MATL_DESC, ref nMAT, ref mati, ref psch);
                            var dataq2 = REF_MATL_TBLs.Where(r1 => r1.MATL_FID == r.MATL_FID && r1.MATL_ID == r.MATL_ID && r1.MATL_ITEM_CODE == r.MATL_ITEM_CODE);
                            foreach (var d2 in dataq2)
                            {
                                d2.MATL_CATE = r.SOUR_CATE;
                                d2.MATL_MATCODE = nMAT;
                                if (psch != "") d2.MATL_PSCH = psch;
                            }
                            break;

                        case "GASKET":
                        case "BOLT":
                            // Gasket and bolt materials are only collected here. Records with
                            // these descriptions are removed after the loop, so the enumeration is
                            // not changed while it runs.
                            del_MATL_DESCs.Add(r.MATL_DESC.Replace("'", ""));
                            continue;

                        default:
                            // Only categories that start with one of these prefixes get a rating.
                            // A rating of 0 or less read from the description leaves the record
                            // unchanged.
                            if (r.SOUR_CATE.InStr("FLANGE") == 1 || r.SOUR_CATE.InStr("VALVE") == 1 || r.SOUR_CATE.InStr("INSTRUMENT") == 1 || r.SOUR_CATE.InStr("MISC-") == 1)
                            {
                                GetRating(r.MATL_DESC, ref rR);

                                if (rR > 0)
                                {
                                    var dataq3 = REF_MATL_TBLs.Where(r1 => r1.MATL_FID == r.MATL_FID && r1.MATL_ID == r.MATL_ID && r1.MATL_ITEM_CODE == r.MATL_ITEM_CODE);
                                    foreach (var d3 in dataq3)
                                    {
                                        d3.MATL_CATE = r.SOUR_CATE;
                                        d3.MATL_RATI = rR;
                                    }
                                }
                            }

                            break;
                    }
                }

                REF_MATL_TBLs.RemoveAll(r => del_MATL_DESCs.Contains(r.MATL_DESC));
            }

            //***

            Progress = 21;
            Status = "Converting Text to DB (Step-5/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Groups first and second end points by their exact text, with welds left out. Equal
            // text means one node. The groups are ordered by first component and then line, so
            // numbering follows the order of the files.
            var con0 = SOURCE_TBLs.Where(r => (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && r.SOUR_CATE != "WELD").GroupBy(r1 => r1.SOUR_CONTENTS)
                .OrderBy(gr => gr.Min(r => r.SOUR_COMP_NO)).ThenBy(gr => gr.Min(r => r.SOUR_LN))
                .Select(gr => new { SOUR_CONTENTS = gr.Key, MIN_FID = gr.Min(r => r.SOUR_FID) });

            nDEL = 0;

            var con1 = new List<COOR_CONTENT>();

            foreach (var r5 in con0)
            {
                // The counter grows even when parsing fails. Example: starting from 0, the first
                // distinct end point gets 10 and the next gets 20, even if a line between them
                // could not be parsed.
                mAXNODE = mAXNODE + 10;

                // A return value of 1 means x1, y1, z1 and psizeN were filled. Other values leave
                // the point without a node.
                if (GetCoordinatesFromString_PCF(r5.SOUR_CONTENTS, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    con1.Add(new COOR_CONTENT() { FID = r5.MIN_FID, NODE = mAXNODE, CONTENT = r5.SOUR_CONTENTS, PSIZEN = psizeN });

                    CII_COOR_TBLs.Add(new CII_COOR_TBL());

                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = x1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = y1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = z1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = psizeN;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = r5.MIN_FID;
                }
            }

            //All Source records with ENDs or BRANCHs should assign nodes
            var colz10 = SOURCE_TBLs.Where(r => (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && r.SOUR_NODE == null)
                .Join(con1, r1 => r1.SOUR_CONTENTS, r2 => r2.CONTENT, (r1, r2) => new { sOURCE_TBL = r1, r2.NODE, r2.PSIZEN });


            // Gives the node and bore to every end record with the same text, welds included. Text
            // that differs only in format, such as "100" and "100.0", gets separate nodes, which
            // step 6 can merge.
            foreach (var r10 in colz10)
            {
                r10.sOURCE_TBL.SOUR_NODE = r10.NODE;
                r10.sOURCE_TBL.SOUR_PSIZEN = r10.PSIZEN;
            }

            Progress = 24;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            Status = "Converting Text to DB (Step-5.5/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Tap connections get their own node, and every source line with the same text shares
            // it.
            var colz20 = from r in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TAP-CONNECTION" && r.SOUR_NODE == null)
                         select r;

            foreach (var r5 in colz20)
            {
                mAXNODE = mAXNODE + 10;
                if (GetCoordinatesFromString_PCF(r5.SOUR_CONTENTS, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = x1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = y1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = z1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = psizeN;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = r5.SOUR_FID;

                    var dataq = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == r5.SOUR_CONTENTS);
                    foreach (var d in dataq)
                    {
                        d.SOUR_NODE = mAXNODE;
                        d.SOUR_PSIZEN = psizeN;
                    }
                }
            }

            Progress = 24;
            Status = "Converting Text to DB (Step-6/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            string cO_ORDS = uNITS_CO_ORDS;

            // Pairs coordinate rows from the same file that lie within tolerance, lower node
            // first. Rows with no file id set never take part. Each pair becomes a merge row with
            // a new ID.
            var colz30 = from r1 in CII_COOR_TBLs
                         join r2 in CII_COOR_TBLs on r1.COOR_FID equals r2.COOR_FID
                         where r1.COOR_NODE < r2.COOR_NODE
                            && isSamePoint(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, cO_ORDS)
                         select new { NODE1 = r1.COOR_NODE, X1 = r1.COOR_X, Y1 = r1.COOR_Y, Z1 = r1.COOR_Z, NODE2 = r2.COOR_NODE, X2 = r2.COOR_X, Y2 = r2.COOR_Y, Z2 = r2.COOR_Z };

            nDEL = 0;

            foreach (var r5 in colz30)
            {
                nDEL++;
                MERG_TBLs.Add(new MERG_TBL());
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_ID = nDEL;
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_FROM1 = r5.NODE1;
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_FROM2 = r5.NODE2;
            }

            string cO_UNITS = uNITS_CO_ORDS;

            // Merges one pair per pass until no active pair is left whose two nodes both still
            // exist and still match.
            do
            {
                merged = 0;
                // Example: nodes 10, 20 and 30 all close gives rows (10,20), (10,30) and (20,30).
                // Pass 1 removes 20, and row (20,30) can no longer join because node 20 is gone.
                // Pass 2 removes 30, so only node 10 remains.
                var zp = (from r1 in MERG_TBLs.Where(r => r.MERG_FROM2 > 0)
                          join r2A in CII_COOR_TBLs on r1.MERG_FROM1 equals r2A.COOR_NODE
                          join r2B in CII_COOR_TBLs on r1.MERG_FROM2 equals r2B.COOR_NODE
                          where isSamePoint(r2A.COOR_X, r2A.COOR_Y, r2A.COOR_Z, r2B.COOR_X, r2B.COOR_Y, r2B.COOR_Z, cO_UNITS)
                          select new
                          {
                              r1.MERG_ID,
                              r1.MERG_FROM1,
                              r1.MERG_FROM2
                          }).FirstOrDefault();

                if (zp != null)
                {
                    // The higher node is removed and its source lines are renumbered to the lower
                    // node it merged into.
                    dEL_NODE = zp.MERG_FROM2;
                    nPOS = zp.MERG_FROM1;
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == dEL_NODE);

                    //** 'Update nodes
                    var colz10AA = SOURCE_TBLs.Where(r => r.SOUR_NODE == dEL_NODE);
                    foreach (var zp1 in colz10AA)
                    {
                        zp1.SOUR_NODE = nPOS;
                    }

                    // A merge row is switched off by setting MERG_FROM2 to 0, which the next query
                    // filters out.
                    var colz10A = MERG_TBLs.Where(r => r.MERG_ID == zp.MERG_ID);
                    foreach (var zp1 in colz10A)
                    {
                        zp1.MERG_FROM2 = 0;
                    }

                    // Rows that pointed at the removed node now point at the kept node, so chains
                    // of merges still end on a node that exists.
                    var colz10B = MERG_TBLs.Where(r => r.MERG_FROM2 == dEL_NODE);
                    foreach (var zp1 in colz10B)
                    {
                        zp1.MERG_FROM2 = nPOS;
                    }

                    merged = 1;
                }

                if (worker.CancellationPending) return;
            } while (merged == 1);
            // '**************
            Progress = 27;
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;
            // '**************


            var colzx = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "WELD" && r.SOUR_NODE_TYPE == 1 && r.SOUR_NODE != null)
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "WELD" && r.SOUR_NODE_TYPE == 2 && r.SOUR_NODE != null) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                        where (r1.SOUR_NODE != r2.SOUR_NODE)
                        select r1.SOUR_COMP_NO;

            // Keeps only weld components whose two ends have different nodes. After merging, a
            // weld whose ends fell on the same node, or that lacks an end node, is removed.
            List<int> aVAIL_COMP_NO = colzx.ToList();

            SOURCE_TBLs.RemoveAll(r => r.SOUR_CATE == "WELD" && !aVAIL_COMP_NO.Contains(r.SOUR_COMP_NO));

            Status = "Converting Text to DB (Step-7/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Centre points get nodes except on plain VALVE, INSTRUMENT and MISC-COMPONENT items.
            // Their -3WAY forms and any category ending in -ANGLE are still included. The order is
            // file, then line.
            var colz11 = SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3
                                      && (!((r.SOUR_CATE.StartsWith("VALVE")
                                      || r.SOUR_CATE.StartsWith("INSTRUMENT")
                                      || r.SOUR_CATE.Contains("MISC-COMPONENT"))
                                      && !r.SOUR_CATE.EndsWith("-3WAY"))
                                      || r.SOUR_CATE.EndsWith("-ANGLE"))).OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN);

            foreach (var r11 in colz11)
            {
                //Get Node
                if (GetCoordinatesFromString_PCF(r11.SOUR_CONTENTS, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    // Here an existing node is reused only on exact coordinate equality. The
                    // tolerance test is not used.
                    var zp = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (zp != null)
                    {
                        r11.SOUR_NODE = zp.COOR_NODE;
                    }
                    else
                    {
                        mAXNODE = mAXNODE + 10;
                        // New centre nodes are created without a file id, so step 6 merging, which
                        // joins on file id, never sees them.
                        CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = mAXNODE, COOR_X = x1, COOR_Y = y1, COOR_Z = z1, COOR_REF_PSIZEN = psizeN });
                        r11.SOUR_NODE = mAXNODE;
                    }
                }
            }

            // Mid points between PORT-POINT1 and PORT-POINT2
            var colz12 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && r.SOUR_CONTENTS.Contains("PORT-POINT1"))
                         join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals (int?)r2.COOR_NODE
                         join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CONTENTS.Contains("PORT-POINT2")) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                         join r4 in CII_COOR_TBLs on r3.SOUR_NODE equals (int?)r4.COOR_NODE
                         orderby r1.SOUR_FID, r1.SOUR_LN
                         select new
                         {
                             SOUR_FID = r1.SOUR_FID,
                             SOUR_LN = r1.SOUR_LN,
                             SOUR_CATE = r1.SOUR_CATE,
                             SOUR_COMP_NO = r1.SOUR_COMP_NO,
                             SOUR_NODE = r1.SOUR_NODE,
                             COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN,
                             X1 = r2.COOR_X,
                             Y1 = r2.COOR_Y,
                             Z1 = r2.COOR_Z,
                             X2 = r4.COOR_X,
                             Y2 = r4.COOR_Y,
                             Z2 = r4.COOR_Z
                         };

            // Example: ports at (0,0,0) and (100,0,0) give a node at (50,0,0), with the bore of
            // port 1.
            foreach (var r12 in colz12)
            {
                mAXNODE = mAXNODE + 10;
                CII_COOR_TBLs.Add(new RalleTro.Tools.CII_COOR_TBL()
                {
                    COOR_NODE = mAXNODE,
                    COOR_X = 0.5 * (r12.X1 + r12.X2),
                    COOR_Y = 0.5 * (r12.Y1 + r12.Y2),
                    COOR_Z = 0.5 * (r12.Z1 + r12.Z2),
                    COOR_REF_PSIZEN = r12.COOR_REF_PSIZEN
                });

                SOURCE_TBLs.Add(new RalleTro.Tools.SOURCE_TBL());
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_FID = r12.SOUR_FID;
                // A negated line number cannot collide with a real 1-based line. Type 3 and the
                // "-" content mark this as a made-up centre record.
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_LN = -1 * r12.SOUR_LN;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = r12.SOUR_CATE;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COMP_NO = r12.SOUR_COMP_NO;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_NODE = mAXNODE;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_NODE_TYPE = 3;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CONTENTS = "-";
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATEN = -1;
            }

            Progress = 28;
            Status = "Converting Text to DB (Step-8/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Branch and other points without a node are handled in line-number order. Each one
            // reuses the first coordinate row within tolerance, or gets a new node.
            var colzs = SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE >= 4 && r.SOUR_NODE == null).OrderBy(r => r.SOUR_LN);
            foreach (var r3 in colzs)
            {
                if (GetCoordinatesFromString_PCF(r3.SOUR_CONTENTS, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    r3.SOUR_PSIZEN = psizeN;
                    cO_ORDS = uNITS_CO_ORDS;

                    var zp = CII_COOR_TBLs.Where(r => isSamePoint(r.COOR_X, r.COOR_Y, r.COOR_Z, x1, y1, z1, cO_ORDS)).FirstOrDefault();

                    if (zp != null)
                    {
                        r3.SOUR_NODE = zp.COOR_NODE;
                        // A shared node keeps the largest bore of the points that map to it.
                        if (zp.COOR_REF_PSIZEN < psizeN) zp.COOR_REF_PSIZEN = psizeN;
                    }
                    else
                    {
                        mAXNODE = mAXNODE + 10;

                        CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = mAXNODE, COOR_X = x1, COOR_Y = y1, COOR_Z = z1, COOR_REF_PSIZEN = psizeN });
                        r3.SOUR_NODE = mAXNODE;
                    }
                }
            }

            // Closed end positions are linked only to an existing node at exactly the same
            // coordinates. If none exists, no node is created.
            var colzClosed = SOURCE_TBLs.Where(r => r.SOUR_CATE == "END-POSITION-CLOSED" && r.SOUR_CONTENTS.StartsWith("CO-ORDS"));
            foreach (var rc in colzClosed)
            {
                nNODE = 0;
                if (GetCoordinatesFromString_PCF(rc.SOUR_CONTENTS, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    var zp = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (zp != null)
                    {
                        nNODE = zp.COOR_NODE;
                        rc.SOUR_NODE = nNODE;
                    }
                }
            }

            Status = "Converting Text to DB (Step-9/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Pairs each nozzle or equipment-end CO-ORDS line with its CONNECTION-REFERENCE line
            // in the same component. When there is none, CONT2 is empty.
            var colzz = from r1 in SOURCE_TBLs.Where(r => (r.SOUR_CATE == "NOZZLE" || r.SOUR_CATE == "END-CONNECTION-EQUIPMENT") && r.SOUR_CONTENTS.StartsWith("CO-ORDS"))
                        join r2 in SOURCE_TBLs.Where(r => (r.SOUR_CATE == "NOZZLE" || r.SOUR_CATE == "END-CONNECTION-EQUIPMENT")
                                             && r.SOUR_CONTENTS.StartsWith("CONNECTION-REFERENCE ")) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                        into uni
                        from r2D in uni.DefaultIfEmpty()
                        where !(r1.SOUR_LN == (r2D == null ? 0 : r2D.SOUR_LN))

                        select new { CONT1 = r1.SOUR_CONTENTS, CONT2 = r2D == null ? "" : r2D.SOUR_CONTENTS };

            foreach (var r9 in colzz)
            {
                // Looks for an exact coordinate match first and then one within tolerance. l1 is
                // set only when a node is found.
                nNODE = 0;
                if (GetCoordinatesFromString_PCF(r9.CONT1, ref x1, ref y1, ref z1, nORTH_DIR, ref psizeN, uNITS_BORE) == 1)
                {
                    var zp = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();

                    if (zp != null)
                    {
                        nNODE = zp.COOR_NODE;
                        l1 = r9.CONT2.Replace("CONNECTION-REFERENCE", "").Trim();
                    }
                    else
                    {
                        double dislimit = (uNITS_CO_ORDS == "MM" ? 1 : 0.03937007874015748);
                        var zp1 = CII_COOR_TBLs.Where(r => System.Math.Abs(r.COOR_X - x1) <= dislimit
                                     && System.Math.Abs(r.COOR_Y - y1) <= dislimit
                                     && System.Math.Abs(r.COOR_Z - z1) <= dislimit).FirstOrDefault();

                        if (zp1 != null)
                        {
                            nNODE = zp1.COOR_NODE;
                            l1 = r9.CONT2.Replace("CONNECTION-REFERENCE", "").Trim();
                        }
                    }
                }
                // When there is no connection reference, the text of a MESSAGE line in a component
                // that holds the same coordinate line is used as the name.
                if (nNODE > 0 && l1 == "")
                {
                    var dataq = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS == r9.CONT1)
                                join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "MESSAGE") on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                                where r1.SOUR_LN != r2.SOUR_LN
                                select new { r2.SOUR_CONTENTS };

                    var data1 = dataq.FirstOrDefault();
                    if (data1 != null)
                    {
                        l1 = data1.SOUR_CONTENTS;
                    }
                }

                // A node name is added only when a node was found. "NOZZLE" is used when no text
                // was found. The IDs continue from the last value nDEL held.
                if (nNODE > 0)
                {
                    nDEL = nDEL + 1;
                    REF_NODENAME_TBLs.Add(new RalleTro.Tools.REF_NODENAME_TBL()
                    {
                        NNAM_ID = nDEL,
                        NNAM_NODE = nNODE,
                        NNAM_NODE_ORG = nNODE,
                        NNAM_ORG = (l1 != "" ? l1 : "NOZZLE")
                    });
                }
            }

            // Components marked as excluded from the material list
            List<int> del_EXCL_COMP_NO = new List<int>();

            // Only components with a first end, a second end and a piping spec are checked.
            // Components missing any of these are never excluded.
            var colzEx = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("MATERIAL-LIST") && r.SOUR_CONTENTS.Contains(" EXCLUDE"))
                         join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                         join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                         join r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC")) on r1.SOUR_COMP_NO equals r4.SOUR_COMP_NO
                         select new { r1.SOUR_FID, r1.SOUR_COMP_NO, NODE1 = r2.SOUR_NODE, NODE2 = r3.SOUR_NODE, PIPING_SPEC = r4.SOUR_CONTENTS.Replace("PIPING-SPEC", "").Trim() };

            foreach (var r9A in colzEx)
            {
                // Lists components in the same file that touch either end node of the excluded
                // one.
                var exclude_COMP_NOs = SOURCE_TBLs.Where(r => r.SOUR_FID == r9A.SOUR_FID && r.SOUR_COMP_NO != r9A.SOUR_COMP_NO && r.SOUR_NODE != null
                                                          && (r.SOUR_NODE == r9A.NODE1 || r.SOUR_NODE == r9A.NODE2))
                                                  .Select(r => r.SOUR_COMP_NO).ToList();

                var colzSpec = from r1 in SOURCE_TBLs.Where(r => exclude_COMP_NOs.Contains(r.SOUR_COMP_NO))
                               join r2 in SOURCE_TBLs.Where(r => r.SOUR_FID == r9A.SOUR_FID && r.SOUR_CONTENTS.StartsWith("PIPING-SPEC"))
                                                     .Select(r => new { r.SOUR_COMP_NO, PIPING_SPEC = r.SOUR_CONTENTS.Replace("PIPING-SPEC", "").Trim() })
                               on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                               where r2.PIPING_SPEC == r9A.PIPING_SPEC
                               select r2;

                // The excluded component is removed only when a neighbour shares its exact piping
                // spec. Otherwise it stays.
                if (colzSpec.Count() > 0)
                {
                    del_EXCL_COMP_NO.Add(r9A.SOUR_COMP_NO);
                }
            }

            SOURCE_TBLs.RemoveAll(r => del_EXCL_COMP_NO.Contains(r.SOUR_COMP_NO));

            Progress = 29;
            Status = "Converting Text to DB (Step-10/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Components with a line that is exactly CONTINUATION are removed whole, except
            // instruments, welds and gaskets.
            var delCOMP_NO = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE > 0 && !r.SOUR_CATE.StartsWith("INSTRUMENT") && r.SOUR_CATE != "WELD" && r.SOUR_CATE != "GASKET").Distinct()
                              join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == "CONTINUATION") on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                              select r1.SOUR_COMP_NO).Distinct();

            if (delCOMP_NO.Count() > 0)
            {
                var DELList = delCOMP_NO.ToList();
                SOURCE_TBLs.RemoveAll(r => DELList.Contains(r.SOUR_COMP_NO));
            }


            var colzxx = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE > 0 && r.SOUR_CATE == "GASKET").Distinct()
                          join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == "CONTINUATION") on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                          select r1.SOUR_COMP_NO).Distinct();

            // A gasket marked CONTINUATION is removed only when no other component uses any of its
            // nodes. A gasket between two connected parts stays.
            foreach (int r10_1A in colzxx.ToList())
            {
                {
                    var cabNODES = from r in SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r10_1A && r.SOUR_NODE != null) select r.SOUR_NODE;

                    var colTA = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r10_1A && r.SOUR_NODE != null && cabNODES.Contains(r.SOUR_NODE));

                    if (colTA.Count() == 0)
                    {
                        SOURCE_TBLs.RemoveAll(r => r.SOUR_COMP_NO == r10_1A);
                    }
                }
            }

            Progress = 29;
            Status = "Converting Text to DB (Step-11/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Collects first and second end nodes for each instrument. The two queries are the
            // same and are crossed with each other.
            var colzy = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CATE.StartsWith("INSTRUMENT")) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                        select new { COMP1 = r1.SOUR_COMP_NO, COMP1_NODE1 = r1.SOUR_NODE, COMP1_NODE2 = r2.SOUR_NODE };

            var colzy2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                         join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CATE.StartsWith("INSTRUMENT")) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                         select new { COMP2 = r1.SOUR_COMP_NO, COMP2_NODE1 = r1.SOUR_NODE, COMP2_NODE2 = r2.SOUR_NODE };

            // A later instrument with the same end nodes as an earlier one, in either direction,
            // is listed for removal. Example: component 5 with nodes (10,20) and component 9 with
            // (20,10) means component 9 is removed.
            var colz2_A = from r1 in colzy
                          from r2 in colzy2
                          where r1.COMP1 < r2.COMP2 &&
                          ((r1.COMP1_NODE1 == r2.COMP2_NODE1 && r1.COMP1_NODE2 == r2.COMP2_NODE2) ||
                           (r1.COMP1_NODE1 == r2.COMP2_NODE2 && r1.COMP1_NODE2 == r2.COMP2_NODE1))
                          select r2.COMP2;

            if (colz2_A.Count() > 0)
            {
                var DELList = colz2_A.ToList();
                SOURCE_TBLs.RemoveAll(r => DELList.Contains(r.SOUR_COMP_NO));
            }

            // '***
            Status = "Converting Text to DB (Step-13/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // In mode 0 the line number is built from component attributes. LineIDfromCompData
            // stays true only if some component has all the required attributes.
            if (ActID.ToInt32() == 0)
            {
                LineIDfromCompData = true;
                if (chkArea.ToBool())
                {
                    // When the area check is on, a component needs fluid, line and area attribute
                    // lines. Its line number is the fluid value, a dash and the line value.
                    // Example: fluid "CW" and line "1001" give "CW-1001".
                    var p = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_FLUID))
                            join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_LINE)) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                            join r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_AREA)) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                            select new
                            {
                                r1.SOUR_COMP_NO,
                                CONT1 = r1.SOUR_CONTENTS,
                                CONT2 = r2.SOUR_CONTENTS,
                                CONT3 = r3.SOUR_CONTENTS
                            };

                    if (p.Count() != 0)
                    {
                        foreach (var r in p)
                        {
                            var dataq = SOURCE_TBLs.Where(r2 => r2.SOUR_COMP_NO == r.SOUR_COMP_NO);
                            foreach (var d in dataq)
                            {
                                d.SOUR_LINENO = r.CONT1.Replace(cOMP_PCF_FLUID + " ", "").Trim() + "-" + r.CONT2.Replace(cOMP_PCF_LINE + " ", "").Trim();
                                d.SOUR_AREA = r.CONT3.Replace(cOMP_PCF_AREA + " ", "").Trim();
                            }
                        }
                    }
                    else
                    {
                        // When the full keys match nothing, they are retried with "COMPONENT-"
                        // removed. Only a failed retry makes LineIDfromCompData false.
                        cOMP_PCF_AREA = cOMP_PCF_AREA.Replace("COMPONENT-", "");
                        cOMP_PCF_FLUID = cOMP_PCF_FLUID.Replace("COMPONENT-", "");
                        cOMP_PCF_LINE = cOMP_PCF_LINE.Replace("COMPONENT-", "");

                        var p1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_FLUID))
                                 join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_LINE)) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                                 join r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_AREA)) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                                 select new
                                 {
                                     r1.SOUR_FID,
                                     r1.SOUR_COMP_NO,
                                     CONT1 = r1.SOUR_CONTENTS,
                                     CONT2 = r2.SOUR_CONTENTS,
                                     CONT3 = r3.SOUR_CONTENTS
                                 };

                        if (p1.Count() != 0)
                        {
                            foreach (var r in p1)
                            {
                                var dataq = SOURCE_TBLs.Where(r2 => r2.SOUR_FID == r.SOUR_FID && r2.SOUR_COMP_NO == r.SOUR_COMP_NO);
                                foreach (var d in dataq)
                                {
                                    d.SOUR_LINENO = r.CONT1.Replace(cOMP_PCF_FLUID + " ", "").Trim() + "-" + r.CONT2.Replace(cOMP_PCF_LINE + " ", "").Trim();
                                    d.SOUR_AREA = r.CONT3.Replace(cOMP_PCF_AREA + " ", "").Trim();
                                }
                            }
                        }
                        else
                        {
                            LineIDfromCompData = false;
                        }
                    }

                }
                else
                {
                    // Same as above but without area, so only fluid and line attributes are
                    // needed.
                    var p = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_FLUID))
                            join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_LINE)) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                            select new
                            {
                                r1.SOUR_COMP_NO,
                                CONT1 = r1.SOUR_CONTENTS,
                                CONT2 = r2.SOUR_CONTENTS
                            };
                    if (p.Count() != 0)
                    {
                        foreach (var r in p)
                        {
                            var dataq = SOURCE_TBLs.Where(r2 => r2.SOUR_COMP_NO == r.SOUR_COMP_NO);
                            foreach (var d in dataq)
                            {
                                d.SOUR_LINENO = r.CONT1.Replace(cOMP_PCF_FLUID + " ", "").Trim() + "-" + r.CONT2.Replace(cOMP_PCF_LINE + " ", "").Trim();
                            }
                        }
                    }
                    else
                    {
                        cOMP_PCF_FLUID = cOMP_PCF_FLUID.Replace("COMPONENT-", "");
                        cOMP_PCF_LINE = cOMP_PCF_LINE.Replace("COMPONENT-", "");

                        var p1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_FLUID))
                                 join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_LINE)) on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                                 select new
                                 {
                                     r1.SOUR_FID,
                                     r1.SOUR_COMP_NO,
                                     CONT1 = r1.SOUR_CONTENTS,
                                     CONT2 = r2.SOUR_CONTENTS
                                 };

                        if (p1.Count() != 0)
                        {
                            foreach (var r in p1)
                            {
                                var dataq = SOURCE_TBLs.Where(r2 => r2.SOUR_FID == r.SOUR_FID && r2.SOUR_COMP_NO == r.SOUR_COMP_NO);
                                foreach (var d in dataq)
                                {
                                    d.SOUR_LINENO = r.CONT1.Replace(cOMP_PCF_FLUID + " ", "").Trim() + "-" + r.CONT2.Replace(cOMP_PCF_LINE + " ", "").Trim();
                                }
                            }
                        }
                        else
                        {
                            LineIDfromCompData = false;
                        }
                    }
                }
            }
            else
            {
                LineIDfromCompData = false;
            }

            Status = "Converting Text to DB (Step-14/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // "N/A" turns this step off. Otherwise a component's rating attribute sets MATL_RATI
            // on the material linked by its file and material ID.
            if (cOMP_PCF_RATI != "N/A")
            {
                var colzRati = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith(cOMP_PCF_RATI))
                               join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")) on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO } into r2AD
                               from r2A in r2AD.DefaultIfEmpty()
                               join r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")) on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r3.SOUR_FID, r3.SOUR_COMP_NO } into r2BD
                               from r2B in r2BD.DefaultIfEmpty()
                               select new
                               {
                                   CONT1 = r1.SOUR_CONTENTS,
                                   SOUR_FID = r2A != null ? r2A.SOUR_FID : r2B != null ? r2B.SOUR_FID : -1,
                                   ITEM_CODE = r2A != null ? r2A.SOUR_CONTENTS : r2B != null ? r2B.SOUR_CONTENTS : null,
                                   SOUR_MATL_ID = r2A != null ? r2A.SOUR_MATL_ID : r2B != null ? r2B.SOUR_MATL_ID : -1
                               };

                // Rows whose component has neither an ITEM-CODE nor a MATERIAL-IDENTIFIER line
                // carry file id -1 and are skipped.
                foreach (var r in colzRati.Where(r => !(r.SOUR_FID == -1)))
                {
                    // Example: "CL300" or "300#" gives "300". Numeric values outside the listed
                    // classes are ignored.
                    l1_1A = r.CONT1.Replace(cOMP_PCF_RATI + " ", "").Replace("CL", "").Replace("LB", "").Replace("#", "").Trim();
                    if (l1_1A.IsNumeric())
                    {
                        switch (l1_1A.ToInt32())
                        {
                            case 150:
                            case 300:
                            case 600:
                            case 800:
                            case 900:
                            case 1500:
                            case 2500:
                                var dataq = REF_MATL_TBLs.Where(r2 => r2.MATL_FID == r.SOUR_FID && r2.MATL_ID == r.SOUR_MATL_ID);
                                foreach (var d in dataq)
                                {
                                    d.MATL_RATI = l1_1A.ToInt32();
                                }
                                break;
                        }
                    }
                }
            }

            Status = "Converting Text to DB (Step-15/15)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) return;

            // Categories not defined in the library
            var colzCate = from r1 in SOURCE_TBLs.Select(r => new { r.SOUR_CATE }).Distinct()
                           join r2 in LIB_PCF_CATES.PCF_CATES_TBLs on r1.SOUR_CATE equals r2.PCFC_CLASS into r2D
                           from r2A in r2D.DefaultIfEmpty()
                           where r2A == null
                           select r1.SOUR_CATE;

            // Builds a list such as "[A], [B]" from the categories not found as PCFC_CLASS in the
            // category library.
            foreach (string cate in colzCate)
            {
                if (msg == "")
                {
                    msg = "[" + cate + "]";
                }
                else
                {
                    msg = msg + ", [" + cate + "]";
                }
            }

            if (msg != "")
            {
                List<string> mis_SOUR_CATE = colzCate.ToList();
                msg = "There are undefined categories " + msg + " in this system.";
                msg += "\rThis could cause some disconnections.\r(Normally for small bore piping)";
                if (IsSPECDBAvailable())
                {
                    msg += "\rPlease give information to S-Gen Admin.";
                }
                msg += "\r\rThe files with these items are:";

                // Lists the name of each file that holds an undefined category. "\r" separates the
                // lines of the warning.
                var colzFiles = from r1 in SOURCE_TBLs.Where(r => mis_SOUR_CATE.Contains(r.SOUR_CATE)).Select(r => new { r.SOUR_FID }).Distinct()
                                join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                                select new { r2.FILE_NAME };

                foreach (var f in colzFiles)
                {
                    msg = msg + "\r" + f.FILE_NAME;
                }

                MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // When component attributes gave no line number, the mode becomes 1 and is saved to
            // config_SGen, so the PIPELINE-REFERENCE values stored during reading are used below.
            if (ActID.ToInt32() == 0 && !LineIDfromCompData)
            {
                ActID = "1";
                config_SGen.OPT_PCF_LINEID = ActID;
                msg = "Line numbers are NOT included in COMPONENT-ATTRIBUTE.";
                msg += "\rLine numbers should be extracted from PIPELINE-REFERENCE";
                MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Configuration for splitting each file's line ID: field indexes for fluid, serial and
            // area, the delimiter, whether to split a single field, and the start and lengths used
            // when splitting.
            String flu = config_SGen.LINE_ID_FLUID_PCF;
            String ser = config_SGen.LINE_ID_SERIAL_PCF;
            String are = config_SGen.LINE_ID_AREA_PCF;
            string selDelim = config_SGen.LINE_ID_DELIMITER;
            string selSplit = config_SGen.LINE_ID_SPLIT;
            string selStart = config_SGen.LINE_ID_START;
            string selLength = config_SGen.LINE_ID_LENGTH;
            string selLength2 = config_SGen.LINE_ID_LENGTH2;

            if (ActID.ToInt32() == 1 || ActID.ToInt32() == 2)
            {
                var com = from r0 in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "PCF")
                          select r0;

                foreach (var r1 in com)
                {
                    iD3 = r1.FILE_ID;
                    // Splits each file's line ID into fields with the delimiter. A fluid or serial
                    // index past the end falls back to the last field, and so does an area index
                    // past the end. A file with no line ID leaves a null entry here.
                    z = mLINEID[iD3].Split2(selDelim);

                    r1.FLUID = flu.ToInt32() < z.Count() ? z[flu.ToInt32()] : z.Last();
                    r1.SERIAL = ser.ToInt32() < z.Count() ? z[ser.ToInt32()] : z.Last();
                    if (IsAreaUsedAsKey) r1.AREA = are.ToInt32() < z.Count() ? z[are.ToInt32()] : z.Last();

                    // The extra split runs only when fluid and serial come from the same field and
                    // splitting is on. If the split fails, the field values set above stay.
                    if (flu == ser && selSplit.ToBool())
                    {
                        if (IsAreaUsedAsKey && flu == are)
                        {
                            int actorder = config_SGen.CMBLINE_ID_ORDER.ToInt32();
                            String mt1 = "_";
                            // mt1 starts as "_" and receives the area when the three-way split
                            // succeeds.
                            bool inC = config_SGen.OPT_PCF_LINEID == "3";

                            MyFunctions.SplitFluidAndSerialAndArea(z[flu.ToInt32()], inC, actorder, selStart.ToInt32(), selLength.ToInt32(), selLength2.ToInt32(), ref splitOK, ref fluid, ref serial, ref mt1);
                            if (splitOK)
                            {
                                r1.FLUID = fluid;
                                r1.SERIAL = serial;
                                r1.AREA = mt1;
                            }
                        }
                        else
                        {
                            MyFunctions.SplitFluidAndSerial(z[flu.ToInt32()], selStart.ToInt32(), selLength.ToInt32(), ref splitOK, ref fluid, ref serial);

                            if (splitOK)
                            {
                                r1.FLUID = fluid;
                                r1.SERIAL = serial;
                            }
                        }
                    }
                }
            }

            // Removes PIPE components that have two lines on the same node, such as a pipe whose
            // ends were merged into one node in step 6.
            var colz8 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE" && r.SOUR_NODE != null)
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE" && r.SOUR_NODE != null)
                        on new { r1.SOUR_NODE, r1.SOUR_COMP_NO } equals new { r2.SOUR_NODE, r2.SOUR_COMP_NO }
                        where r1.SOUR_LN < r2.SOUR_LN
                        select r1.SOUR_COMP_NO;


            if (colz8.Count() > 0)
            {
                var dBL = colz8.ToList();
                SOURCE_TBLs.RemoveAll(r => dBL.Contains(r.SOUR_COMP_NO));
            }


            // *** Remove Equal NODES
            REF_NODENAME_TBL.RemoveDuplcate(REF_NODENAME_TBLs);
        }
    }
}
