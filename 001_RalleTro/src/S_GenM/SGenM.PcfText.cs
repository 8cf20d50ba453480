/*
 * Turns the PCF lines in lStrings into the shared tables for file FILE_ID: SOURCE_TBLs,
 * REF_MATL_TBLs, CII_COOR_TBLs, CONTINUATION_TBLs and REF_NODENAME_TBLs are rebuilt, and rows are
 * appended to MERG_TBLs. The header part is read into attribute rows tagged with a running
 * component number and category, and the MATERIALS part into material rows; duplicate item codes
 * then get material ids and ratings. Point lines are parsed into coordinates and numbered nodes,
 * and coordinates within distance 2 are merged so that rows point at one surviving node. Later
 * steps derive continuation and node-name rows and drop whole components by component number, so
 * the order of the steps matters.
 */
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Bibliography;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Presentation;
using Microsoft.Win32;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using File = System.IO.File;

namespace RalleTro.S_GenM
{
    using System.Windows.Documents;
    using System.Windows.Input;
    public partial class SGenM
    {
        #region SaveTextFileToDB_PCF_M
        /// <summary>
        /// mAXNODE is the last node number already used; every new node takes mAXNODE + 10, and the
        /// caller gets the final value back. uNITS_BORE is set only if a UNITS-BORE header exists;
        /// otherwise the caller's value goes to every coordinate parse. The coordinate parses all
        /// run after the header loop, so the header may appear anywhere before MATERIALS.
        /// </summary>
        public void SaveTextFileToDB_PCF_M(ref int mAXNODE, ref string uNITS_BORE, ref string uNITS_CO_ORDS, ref string uNITS_WEIGHT)
        {
            var source = new Tools.SOURCE_TBL();
            string s = "", cate = "";
            int cO_MPNO = 0, sour_ln = FILE_ID, i = 0, j, k, rept = 0, rating = 0, dEL_NODE = 0;
            double x1 = 0, y1 = 0, z1 = 0, iSO_UNIT = 0;
            int zEROGAP, n, m = 0;
            string scode = "";
            string[] tmp;


            x1 = 0.0;
            y1 = 0.0;
            z1 = 0.0;
            // zEROGAP is only handed on to GetCoordinatesFromString_PCF. It is 0 when NorthDir is
            // exactly "-X" and 1 for any other value.
            if (NorthDir == "-X")
            {
                zEROGAP = 0;
            }
            else
            {
                zEROGAP = 1;
            }

            // These five tables are emptied so that each call rebuilds them from lStrings alone.
            // MERG_TBLs is not cleared and only has rows appended further down.
            SOURCE_TBLs.Clear();
            REF_MATL_TBLs.Clear();
            CII_COOR_TBLs.Clear();
            REF_NODENAME_TBLs.Clear();
            CONTINUATION_TBLs.Clear();
            sour_ln = FILE_ID;
            // n starts as the line count. If no MATERIALS header is met, the materials loop below
            // starts at the end and reads nothing.
            n = lStrings.Length;
            for (var ix = 0; ix < lStrings.Length; ix++)
            {
                s = lStrings[ix];

                // A line whose Left(4) trims to empty, or whose Left(1) is "!", is an attribute of
                // the current component. Any other line opens a new component block. A blank line
                // lands here but matches no keyword, so it adds nothing.
                if (s.Left(4).Trim() == "" || s.Left(1) == "!")
                {
                    // The keywords are matched as substrings anywhere in the line, so a line whose
                    // value merely contains one of them, for example "TAG", is stored too.
                    // Attribute lines matching none of them are dropped.
                    if (s.InStr("ITEM-CODE") != 0 || s.InStr( "WEIGHT") != 0 ||
                        s.InStr("-POINT") != 0 || s.InStr("-ATTRIBUTE2") != 0 ||
                        s.InStr("PIPING-SPEC") != 0 || s.InStr("TAG") != 0 ||
                        s.InStr("CO-ORDS") != 0 || s.InStr("SKEY") != 0 ||
                        s.InStr("CONNECTION-REFERENCE") != 0 ||  s.InStr("ITEM-DESCRIPTION") != 0 ||
                        s.InStr("COMPONENT-ATTRIBUTE") != 0 ||
                        s.InStr("SUPPORT-TYPE") != 0 || 
                        s.InStr("CONTINUATION") != 0 || s.InStr("SUPPORT-DIRECTION") != 0 ||
                        s.InStr("MATERIAL-LIST") != 0 || s.InStr("MATERIAL-IDENTIFIER") != 0 ||
                        s.Trim().StartsWith("TEXT ") || s.Trim().StartsWith("NAME ")
                        )
                    {
                       
                        SOURCE_TBLs.Add(new Tools.SOURCE_TBL());

                        // The row takes the current component number and category from the last
                        // header. Its line number is 1-based (ix + 1), so real rows are always
                        // positive and unique per file.
                        source = SOURCE_TBLs.Last();
                        source.SOUR_FID = FILE_ID;
                        source.SOUR_LN = ix + 1;
                        source.SOUR_COMP_NO = cO_MPNO;
                        source.SOUR_CATE = cate;
                        source.SOUR_CATEN = -1;

                        // The trailing space keeps "PORT-POINT1" and "PORT-POINT2" out of this
                        // branch, because a digit follows "-POINT". A bare "PORT-POINT " line
                        // splits to "PORT" and gets type 5. Only this branch checks for END,
                        // CENTRE and BRANCH1.
                        if (s.InStr("-POINT ") != 0)
                        {
                            string add = "";
                            source.SOUR_CONTENTS = TrimPoint_PCF(s, ref add);
                            source.SOUR_PCF_CONN = add;
                            tmp = s.Split(new[] { "-POINT" }, StringSplitOptions.None);
                            switch (tmp[0].Trim())
                            {
                                case "END":
                                    // i is reset to 0 at each header, so the first END-POINT of a
                                    // component gets type 1 and every later one gets type 2. A
                                    // component with three END-POINT lines gets 1, 2, 2.
                                    if (i == 0) { i = 1; }
                                    else { i = 2; } break;
                                case "CENTRE":
                                    i = 3; break;
                                case "BRANCH1":
                                    i = 4; break;
                                default:
                                    i = 5; break;
                            }

                            source.SOUR_NODE_TYPE = i; ;
                        }
                        else if (s.InStr("PORT-POINT") != 0)
                        {
                            string add = "";
                            source.SOUR_CONTENTS = TrimPoint_PCF(s, ref add);
                            source.SOUR_PCF_CONN = add;
                            // PORT-POINT1 maps to end type 1 and PORT-POINT2 to end type 2. Any
                            // other PORT-POINT variant gets the branch type 4.
                            if (s.InStr("PORT-POINT1") != 0) { i = 1; }
                            else if (s.InStr("PORT-POINT2") != 0)  { i = 2; }
                            else  { i = 4; }

                            source.SOUR_NODE_TYPE = i;
                        }
                        else
                        {
                            // A keyword line that trims to empty is stored with null contents
                            // rather than an empty string.
                            source.SOUR_CONTENTS = s.Trim() != "" ? s.Trim() : null;
                        }
                    }
                }
                else
                {
                    // The trimmed header becomes the category for every attribute row until the
                    // next header.
                    cate = s.Trim();
                    if (cate == "MATERIALS")
                    {
                        // n keeps the index of the MATERIALS line, and the loop stops there. The
                        // materials loop below starts at this index, so no later line becomes a
                        // component row.
                        n = ix;
                        break;
                    }

                    // Every header counts as a component, including UNITS- and PIPELINE-REFERENCE
                    // headers, so numbers run 1, 2, 3 in file order. i is cleared so the next
                    // END-POINT starts again at type 1.
                    cO_MPNO = cO_MPNO + 1;
                    i = 0;

                    if (s.InStr("UNITS-BORE") != 0)
                    {
                        // Replace removes the keyword wherever it occurs, and the rest is trimmed.
                        // "UNITS-BORE MM" yields "MM". The field keeps a copy for other methods.
                        uNITS_BORE = s.Replace("UNITS-BORE", "").Trim();
                        UNITS_PCF_BORE = uNITS_BORE;
                    }
                    else if (s.InStr( "PIPELINE-REFERENCE ") != 0)
                    {
                        // The category is cut back to the bare keyword, so attribute rows of that
                        // block do not carry the reference name in SOUR_CATE.
                        cate = "PIPELINE-REFERENCE";
                    }
                    if (s.InStr("UNITS-CO-ORDS") != 0)
                    {

                        uNITS_CO_ORDS = s.Replace("UNITS-CO-ORDS", "").Trim();
                        UNITS_PCF_CO_ORDS = uNITS_CO_ORDS;
                        // Only here is "MM" compared without regard to case. Any other co-ordinate
                        // unit, including a missing value, selects "ENGLISH" for UNITS_CII.
                        if (uNITS_CO_ORDS.Equals("MM", StringComparison.OrdinalIgnoreCase))
                        {
                            UNITS_CII = "SI-KPA";
                        }
                        else { UNITS_CII = "ENGLISH"; }
                    }
                }
            }

            for (var ix = n; ix < lStrings.Length; ix++)
            {
                s = lStrings[ix];

                // Each ITEM-CODE or MATERIAL-IDENTIFIER line found by the InStr check opens a new
                // material row. MATL_FID takes sour_ln, which holds FILE_ID.
                if (s.InStr("ITEM-CODE ") == 1 || s.InStr("MATERIAL-IDENTIFIER ") == 1)
                {
                    REF_MATL_TBLs.Add(new Tools.REF_MATL_TBL());
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = sour_ln;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = ix + 1;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = s.Replace("ITEM-CODE ", "").Replace("MATERIAL-IDENTIFIER ", "").Trim();
                }
                else if (s.Trim().InStr("DESCRIPTION ") == 1 && REF_MATL_TBLs.Count > 0)
                {
                    // A DESCRIPTION line is attached to the most recent material row, with
                    // apostrophes stripped. A DESCRIPTION before any material row is ignored by
                    // the Count check.
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = s.Replace("DESCRIPTION ", "").Trim().Replace("'", "");
                }
            }

 
            var r5_16 = from r in SOURCE_TBLs
                        where r.SOUR_CATE.EndsWith("-3WAY") && r.SOUR_NODE_TYPE == 2
                        group r by r.SOUR_COMP_NO into gr
                        select new { SOUR_COMP_NO = gr.Key, SOUR_LN = (from r in gr select r.SOUR_LN).Max() };

            foreach (var r5 in r5_16)
            {
                foreach(
                var el in SOURCE_TBLs.Where(r => r.SOUR_FID == FILE_ID && r.SOUR_COMP_NO == r5.SOUR_COMP_NO && r.SOUR_LN < r5.SOUR_LN)
                )
                {
                    el.SOUR_NODE_TYPE = 4;
                }
            }


            // When the MATERIALS part gave no rows, materials are built from header rows instead.
            // An ITEM-CODE row pairs with an ITEM-DESCRIPTION row only when the description sits
            // exactly one line below it in the same file.
            if (REF_MATL_TBLs.Count == 0)
            {
                var qqq = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                          join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on new { r1.SOUR_FID, r1.SOUR_LN } equals new { r2.SOUR_FID, SOUR_LN = r2.SOUR_LN - 1 }
                          select new { r1.SOUR_FID, r1.SOUR_LN, CONTENTS1 = r1.SOUR_CONTENTS, CONTENTS2 = r2.SOUR_CONTENTS };

                foreach (var s12 in qqq)
                {
                    REF_MATL_TBLs.Add(new Tools.REF_MATL_TBL());
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = s12.SOUR_FID;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = s12.SOUR_LN;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = s12.CONTENTS1.Replace("ITEM-CODE ", "").Trim();
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = s12.CONTENTS2.Replace("ITEM-DESCRIPTION ", "").Trim().Replace("'", "");
                }
            }

            // A self-join on file and component finds ITEM-CODE rows that have a later ITEM-CODE
            // row in the same non-SUPPORT component. All of those rows are removed, so only the
            // last ITEM-CODE of each component remains.
            var r4_1 = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")) on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                        where r1.SOUR_LN < r2.SOUR_LN
                        select new { COMP_NO = r1.SOUR_COMP_NO, FID = r1.SOUR_FID, SOUR_LN = r1.SOUR_LN }).ToList();

            if (r4_1.Count() > 0)
            {
                var idel = new List<string>();
                foreach (var r4 in r4_1)
                {
                    // Rows are keyed as "file_line" strings. This works because the line number is
                    // unique within a file.
                    idel.Add(r4.FID + "_" + r4.SOUR_LN);
                }
                SOURCE_TBLs.RemoveAll(r => idel.Contains(r.SOUR_FID + "_" + r.SOUR_LN));
            }

            // Bolt codes and descriptions are renamed after the ITEM-CODE cleanup and the material
            // fallback, so neither of those steps sees them. The matching, rating and later steps
            // treat them as ordinary ITEM-CODE and ITEM-DESCRIPTION rows.
            var r9 = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-DESCRIPTION") || r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-CODE"));
            foreach (var r2 in r9) {
                if (r2.SOUR_CONTENTS.InStr("BOLT-ITEM-DESCRIPTION") != 0)
                {
                    r2.SOUR_CONTENTS = r2.SOUR_CONTENTS.Replace("BOLT-ITEM-DESCRIPTION", "ITEM-DESCRIPTION");
                }
                else if (r2.SOUR_CONTENTS.InStr("BOLT-ITEM-CODE") != 0)
                {
                    r2.SOUR_CONTENTS = r2.SOUR_CONTENTS.Replace("BOLT-ITEM-CODE", "ITEM-CODE");
                }
            }

            // Lists each row of an item code that occurs more than once per file, ordered by file,
            // code and description. m only resets when the file changes and grows by one per
            // listed row. Example: code A with descriptions X and Y gives ids 1 and 2; code B
            // listed twice with description P gives 3, then 4, and both B rows end with id 4.
            var r4_2 = (from r1 in (from r in REF_MATL_TBLs group r by new { r.MATL_FID, r.MATL_ITEM_CODE } into gr where gr.Count() > 1 select new { MATL_FID = gr.Key.MATL_FID, MATL_ITEM_CODE = gr.Key.MATL_ITEM_CODE, cnt = gr.Count() })
                        join r2 in REF_MATL_TBLs on new { r1.MATL_FID, r1.MATL_ITEM_CODE } equals new { r2.MATL_FID, r2.MATL_ITEM_CODE }
                        orderby r1.MATL_FID, r1.MATL_ITEM_CODE, r2.MATL_DESC
                        select new { r1.MATL_FID, r1.MATL_ITEM_CODE, r2.MATL_DESC }).ToList();
            rept = -1;
            foreach (var r4 in r4_2)
            {
                if (rept != r4.MATL_FID)
                {
                    m = 0;
                }
                rept = r4.MATL_FID;
                m++;
                foreach (var r3 in REF_MATL_TBLs.Where(r => r.MATL_FID == r4.MATL_FID && r.MATL_ITEM_CODE == r4.MATL_ITEM_CODE && r.MATL_DESC == r4.MATL_DESC))
                {
                    r3.MATL_ID = m;
                }

                // Components are matched by suffix, using EndsWith on the ITEM-CODE and
                // ITEM-DESCRIPTION texts. Every row of a matching component then takes the same id
                // through SOUR_MATL_ID.
                foreach (var r5 in
                    from r in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r.SOUR_FID == r4.MATL_FID && r.SOUR_CONTENTS.EndsWith(r4.MATL_ITEM_CODE))
                    join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION ") && r.SOUR_FID == r4.MATL_FID && r.SOUR_CONTENTS.EndsWith(r4.MATL_DESC)) on new { r.SOUR_FID, r.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                    select new { r.SOUR_FID, r.SOUR_COMP_NO })
                {
                    foreach (var r6 in SOURCE_TBLs.Where(r => r.SOUR_FID == r5.SOUR_FID && r.SOUR_COMP_NO == r5.SOUR_COMP_NO))
                    {
                        r6.SOUR_MATL_ID = m;
                    }
                }
            }

            // Material rows that agree on file, id and item code are duplicates. Only the row with
            // the smallest MATL_LN of each group is kept. In the example, the two B rows share id
            // 4, so only the earlier line survives. A and its two descriptions keep separate rows.
            var r2s = from r in REF_MATL_TBLs
                      group r by new { r.MATL_FID, r.MATL_ID, r.MATL_ITEM_CODE } into gr
                      where gr.Count() > 1
                      select new { MATL_FID = gr.Key.MATL_FID, MATL_ID = gr.Key.MATL_ID, MATL_ITEM_CODE = gr.Key.MATL_ITEM_CODE, MATL_LN = gr.Min(r => r.MATL_LN) };

            if (r2s.Count() > 0)
            {
                var del_FID_ID_LN = new List<string>();
                foreach (var r2 in r2s)
                {
                    foreach (var r4 in REF_MATL_TBLs.Where(r => 
                                r.MATL_FID == r2.MATL_FID 
                                && r.MATL_ID == r2.MATL_ID 
                                && r.MATL_ITEM_CODE == r2.MATL_ITEM_CODE
                                && r.MATL_LN != r2.MATL_LN)
                                .Select(r => new { r.MATL_FID, r.MATL_ID, r.MATL_LN }))
                    {
                        del_FID_ID_LN.Add(r4.MATL_FID + "_" + r4.MATL_ID + "_" + r4.MATL_LN);
                    }
                }
                REF_MATL_TBLs.RemoveAll(r => del_FID_ID_LN.Contains(r.MATL_FID + "_" + r.MATL_ID + "_" + r.MATL_LN));
            }

            if (REF_MATL_TBLs.Count > 0)
            {
                // Left-joins each described material to ITEM-CODE rows, and then to
                // MATERIAL-IDENTIFIER rows, on file, code and material id. The category comes from
                // the ITEM-CODE match when there is one, otherwise from the MATERIAL-IDENTIFIER
                // match. Materials with no match keep a null category and are skipped below.
                var sch = REF_MATL_TBLs.Where(r=> r.MATL_DESC != null).Select(r => new { r.MATL_FID, r.MATL_ID, r.MATL_ITEM_CODE, r.MATL_DESC })
                .Distinct()
                .GroupJoin(
                           SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")).Select(r => new { CATE = r.SOUR_CATE, r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() })
                            .Distinct(),
                            r1 => new { FID = r1.MATL_FID, CODE = r1.MATL_ITEM_CODE, ID = r1.MATL_ID },
                            r2A => new { FID = r2A.SOUR_FID, CODE = r2A.ITEM_CODE, ID = r2A.SOUR_MATL_ID },
                            (r1, r2AD) => new { r1, r2AD }
                )
                .SelectMany(
                    a => a.r2AD.DefaultIfEmpty(),
                    (a, r2A) => new
                    {
                        a,
                        r2A
                    }
                )
                .GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")).Select(r => new { CATE = r.SOUR_CATE, r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim() })
                            .Distinct(),
                            r1 => new { FID = r1.a.r1.MATL_FID, CODE = r1.a.r1.MATL_ITEM_CODE, ID = r1.a.r1.MATL_ID },
                            r2B => new { FID = r2B.SOUR_FID, CODE = r2B.ITEM_CODE, ID = r2B.SOUR_MATL_ID },
                            (r1, r2BD) => new { r1, r2BD }
                )
                .SelectMany(
                    a => a.r2BD.DefaultIfEmpty(),
                    (a, r2B) => new
                    {
                        a,
                        r2B
                    }
                )
                .Select(a => new
                {
                    a.a.r1.a.r1.MATL_FID,
                    a.a.r1.a.r1.MATL_ID,
                    a.a.r1.a.r1.MATL_ITEM_CODE,
                    a.a.r1.a.r1.MATL_DESC,
                    SOUR_CATE = a.a.r1.r2A != null ? a.a.r1.r2A.CATE : a.r2B != null ? a.r2B.CATE : null
                })
                ;

                foreach (var r20 in sch.Where(r => r.SOUR_CATE != null))
                {
                    switch (r20.SOUR_CATE)
                    {
                        case "PIPE":
                        case "GASKET":
                        case "BOLT":
                            break;
                        default:
                            // Only categories that begin with FLANGE, VALVE, INSTRUMENT or MISC-
                            // are rated. PIPE, GASKET and BOLT leave the material row untouched.
                            if (r20.SOUR_CATE.InStr("FLANGE") == 1
                            || r20.SOUR_CATE.InStr("VALVE") == 1
                            || r20.SOUR_CATE.InStr("INSTRUMENT") == 1
                            || r20.SOUR_CATE.InStr("MISC-") == 1)
                            {
                                // GetRating reads the description into rating. Category and rating
                                // are written to every matching material row only when the result
                                // is positive.
                                GetRating(r20.MATL_DESC, ref rating);

                                if (rating > 0)
                                {
                                    foreach (var r14 in REF_MATL_TBLs.Where(r => r.MATL_FID == r20.MATL_FID && r.MATL_ID == r20.MATL_ID && r.MATL_ITEM_CODE == r20.MATL_ITEM_CODE))
                                    {
                                        r14.MATL_CATE = r20.SOUR_CATE;
                                        r14.MATL_RATI = rating;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Groups end type 1 and 2 rows, excluding WELD rows, by their exact coordinate text.
            // Each distinct text is ordered by the first component and line that use it, so node
            // numbers follow file order.
            var coorContents = (from r1 in (from r in SOURCE_TBLs where (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && r.SOUR_CATE != "WELD" group r by r.SOUR_CONTENTS into gr select new { CONTENTS = gr.Key, COMP_NO = (from r in gr select r.SOUR_COMP_NO).Min(), SOUR_LN = (from r in gr select r.SOUR_LN).Min(), FID = (from r in gr select r.SOUR_FID).Min() })
                      orderby r1.COMP_NO, r1.SOUR_LN
                      select new { CONTENTS = r1.CONTENTS, FID = r1.FID, }
                      ).ToList();

            n = 0;
           
            var cOORDLIST = new List<COOR_CONTENT>();

            foreach (var r4 in coorContents)
            {
                // A number is taken before the parse, so a failed parse still uses one up.
                // Example: mAXNODE 0 on entry and three distinct texts, the second unparsable,
                // give nodes 10 and 30; 20 is unused.
                mAXNODE = mAXNODE + 10;
                if (GetCoordinatesFromString_PCF(r4.CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    // cOORDLIST remembers which text produced which node and size, so the join
                    // below can hand them out by text.
                    cOORDLIST.Add(new COOR_CONTENT() { FID = r4.FID, NODE = mAXNODE, CONTENT = r4.CONTENTS, PSIZEN = iSO_UNIT });
                    CII_COOR_TBLs.Add(new Tools.CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = x1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = y1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = z1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = iSO_UNIT;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = FILE_ID;
                }
            }

            // End rows without a node get the node whose text equals theirs. WELD end rows are
            // included here, so a weld gets a node only when another component has exactly the
            // same text.
            var qo = from r1 in SOURCE_TBLs.Where(r => (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && !r.SOUR_NODE.HasValue)
                     join r2 in cOORDLIST on r1.SOUR_CONTENTS equals r2.CONTENT
                     select new
                     {
                         SOURCE = r1,
                         NODE = r2.NODE,
                         PSIZEN = r2.PSIZEN
                     };

            foreach (var r2 in qo)
            {
                r2.SOURCE.SOUR_NODE = r2.NODE;
                r2.SOURCE.SOUR_PSIZEN = r2.PSIZEN;
            }

            // Each TAP-CONNECTION row without a node gets a fresh node, and all rows with the same
            // text share it. The query is evaluated lazily, so a later tap row with the same text
            // already has a node by the time it is tested and is skipped.
            var r6_1 = SOURCE_TBLs.Where(r => r.SOUR_CATE == "TAP-CONNECTION" && !r.SOUR_NODE.HasValue);
            foreach (var r5 in r6_1)
            {
                mAXNODE = mAXNODE + 10;
                n++;
                if (GetCoordinatesFromString_PCF(r5.SOUR_CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    CII_COOR_TBLs.Add(new Tools.CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = x1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = y1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = z1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = iSO_UNIT;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = FILE_ID;
                }
                foreach (var r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == r5.SOUR_CONTENTS))
                {
                    r4.SOUR_NODE = mAXNODE;
                    r4.SOUR_PSIZEN = iSO_UNIT;
                }
            }
            var uNI_qNIT = uNITS_CO_ORDS;
            // Pairs every coordinate with every other in the same file within distance 2, measured
            // by MyFunctions.Dis in the co-ordinate unit, lower node first. Each pair becomes a
            // merge row with FROM1 kept and FROM2 to be removed.
            var qqq3 = from r11 in CII_COOR_TBLs
                       join r12 in CII_COOR_TBLs on r11.COOR_FID equals r12.COOR_FID
                       where r11.COOR_NODE < r12.COOR_NODE && (Tools.MyFunctions.Dis(r11.COOR_X, r11.COOR_Y, r11.COOR_Z, r12.COOR_X, r12.COOR_Y, r12.COOR_Z) <= 2)
                       select new
                       {
                           NODE1 = r11.COOR_NODE,
                           X1 = r11.COOR_X,
                           Y1 = r11.COOR_Y,
                           Z1 = r11.COOR_Z,
                           NODE2 = r12.COOR_NODE,
                           X2 = r12.COOR_X,
                           Y2 = r12.COOR_Y,
                           Z2 = r12.COOR_Z,
                       };
            n = 0;
            j = 0;
            // j numbers the merge rows from 1. It keeps counting later, when node-name rows are
            // added.
            foreach(var r21 in qqq3)
            {
                j++;
                MERG_TBLs.Add(new Tools.MERG_TBL());
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_ID = j;
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_FROM1 = r21.NODE1;
                MERG_TBLs[MERG_TBLs.Count - 1].MERG_FROM2 = r21.NODE2;
            }

            // Repeatedly takes the first merge row whose two nodes both still exist, and folds
            // FROM2 into FROM1. The loop ends because each pass deletes one coordinate row.
            // Example: 10 near 20 and 20 near 30, but not 10 near 30: 20 is folded into 10, and 30
            // stays separate. If all three are near each other, 20 and then 30 are folded into 10.
            do
            {
                n = 0;
                var r7 = (from r1 in MERG_TBLs
                          where r1.MERG_FROM2 > 0
                          join r2 in CII_COOR_TBLs on r1.MERG_FROM1 equals r2.COOR_NODE
                          join r3 in CII_COOR_TBLs on r1.MERG_FROM2 equals r3.COOR_NODE
                          select new { r1.MERG_ID, r1.MERG_FROM1, r1.MERG_FROM2 }).FirstOrDefault();

                if (r7 != null)
                {
                   
                    dEL_NODE = r7.MERG_FROM2;
                    k = r7.MERG_FROM1;
                    var ggg = CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == dEL_NODE);
                    foreach (var r5 in SOURCE_TBLs.Where(r => r.SOUR_NODE == dEL_NODE))
                    {
                        r5.SOUR_NODE = k;
                    }
                    // Rows whose FROM2 was the deleted node get FROM2 = 0, so the where clause
                    // never picks them again.
                    foreach (var r6 in MERG_TBLs.Where(r => r.MERG_FROM2 == dEL_NODE))
                    {
                        r6.MERG_FROM2 = 0;
                    }
                    // Rows whose FROM1 was the deleted node now point FROM2 at the kept node.
                    // Their FROM1 no longer has a coordinate row, though, so the join drops them
                    // from later passes.
                    foreach (var r6 in MERG_TBLs.Where(r => r.MERG_FROM1 == dEL_NODE))
                    {
                        r6.MERG_FROM2 = k;
                    }
                    n = 1;
                }
            } while (n == 1);

            // A WELD component whose type 1 and type 2 rows both have nodes, and whose two nodes
            // differ after merging, is removed entirely. Welds whose ends merged into one node, or
            // that lack a node, stay.
            var cIIno = from r5 in (from r1 in SOURCE_TBLs
                                    where r1.SOUR_CATE == "WELD"
                                    && r1.SOUR_NODE_TYPE == 1
                                    && r1.SOUR_NODE.HasValue

                                    join r2 in SOURCE_TBLs on new { r1.SOUR_COMP_NO } equals new { r2.SOUR_COMP_NO }
                                    where r2.SOUR_CATE == "WELD"
                                    && r2.SOUR_NODE_TYPE == 2
                                    && r2.SOUR_NODE.HasValue
                                    select new { r1, r2 })
                                    where r5.r1.SOUR_NODE != r5.r2.SOUR_NODE
                                    select r5.r1.SOUR_COMP_NO;
            var aVAIL_COMP_NO = cIIno.ToList();
            SOURCE_TBLs.RemoveAll(r => aVAIL_COMP_NO.Contains(r.SOUR_COMP_NO));
         
            // Selects centre rows (type 3). Valve, instrument and MISC-COMPONENT categories are
            // skipped unless they end with -3WAY or -ANGLE. So "ELBOW", "VALVE-3WAY" and
            // "VALVE-ANGLE" are handled here, while "VALVE" is not.
            var grr = from r1 in SOURCE_TBLs
                      where r1.SOUR_NODE_TYPE == 3 && (!((r1.SOUR_CATE.StartsWith("VALVE") || r1.SOUR_CATE.StartsWith("INSTRUMENT") || r1.SOUR_CATE.Contains("MISC-COMPONENT")) && !r1.SOUR_CATE.EndsWith("-3WAY")) || r1.SOUR_CATE.EndsWith("-ANGLE"))
                      orderby r1.SOUR_FID, r1.SOUR_LN
                      select r1;
            n = 0;
            foreach (var r2 in grr)
            {
                if (GetCoordinatesFromString_PCF(r2.SOUR_CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    n++;
                    // An exact coordinate match reuses that node and leaves its size as it is.
                    var r3a = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (r3a != null)
                    {
                        r2.SOUR_NODE = r3a.COOR_NODE;
                    }
                    else
                    {
                        // Otherwise the first coordinate within distance 2 is reused, and its size
                        // is raised to the larger of the two.
                        var r3B = CII_COOR_TBLs.Where(r => Tools.MyFunctions.Dis(x1, y1, z1, r.COOR_X, r.COOR_Y, r.COOR_Z) <= 2).FirstOrDefault();
                        if (r3B != null)
                        {
                            r2.SOUR_NODE = r3B.COOR_NODE;
                            if (r3B.COOR_REF_PSIZEN < iSO_UNIT)
                                r3B.COOR_REF_PSIZEN = iSO_UNIT;
                        }
                        else
                        {
                            // With no nearby coordinate, a new node is created. Only this path
                            // sets COOR_UNIT_L.
                            mAXNODE = mAXNODE + 10;
                            CII_COOR_TBLs.Add(new Tools.CII_COOR_TBL()
                            {
                                COOR_NODE = mAXNODE,
                                COOR_X = x1,
                                COOR_Y = y1,
                                COOR_Z = z1,
                                COOR_REF_PSIZEN = iSO_UNIT,
                                COOR_FID = FILE_ID,
                                COOR_UNIT_L = uNITS_CO_ORDS
                            });
                            r2.SOUR_NODE = mAXNODE;
                        }

                    }
                }
            }

            // Finds components with a PORT-POINT1 end and a PORT-POINT2 end that both have
            // coordinates. The orderby buffers the whole result on the first MoveNext, so the loop
            // can add to SOURCE_TBLs and CII_COOR_TBLs without disturbing the enumeration.
            var r90 = from r1 in SOURCE_TBLs
                      where r1.SOUR_NODE_TYPE == 1 && r1.SOUR_CONTENTS.Contains("PORT-POINT1")
                      join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals r2.COOR_NODE
                      join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CONTENTS.Contains("PORT-POINT2"))
                      on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                      join r4 in CII_COOR_TBLs on r3.SOUR_NODE equals r4.COOR_NODE
                      orderby r1.SOUR_FID, r1.SOUR_LN
                      select new
                      {
                          r1.SOUR_FID,
                          r1.SOUR_LN,
                          r1.SOUR_CATE,
                          r1.SOUR_COMP_NO,
                          r1.SOUR_NODE,
                          r2.COOR_REF_PSIZEN,
                          X1 = r2.COOR_X,
                          Y1 = r2.COOR_Y,
                          Z1 = r2.COOR_Z,
                          X2 = r4.COOR_X,
                          Y2 = r4.COOR_Y,
                          Z2 = r4.COOR_Z
                      };
            foreach (var r109 in r90)
            {
                mAXNODE = mAXNODE + 10;
                // The new node sits midway between the two ports and takes the size of the first
                // port. Ends at (0,0,0) and (100,0,0) give (50,0,0).
                CII_COOR_TBLs.Add(new Tools.CII_COOR_TBL()
                {
                    COOR_NODE = mAXNODE,
                    COOR_X = 0.5 * (r109.X1 + r109.X2),
                    COOR_Y = 0.5 * (r109.Y1 + r109.Y2),
                    COOR_Z = 0.5 * (r109.Z1 + r109.Z2),
                    COOR_REF_PSIZEN = r109.COOR_REF_PSIZEN,
                    COOR_FID = FILE_ID
                });
                // A synthetic centre row links the component to the midpoint node. Its contents
                // "-" match no keyword test used afterwards.
                SOURCE_TBLs.Add(new Tools.SOURCE_TBL());
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_FID = r109.SOUR_FID;
                // The negated line number cannot clash with a real 1-based line number, so
                // "file_line" keys stay unique.
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_LN = (-1) * r109.SOUR_LN;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = r109.SOUR_CATE;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COMP_NO = r109.SOUR_COMP_NO;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_NODE = mAXNODE;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_NODE_TYPE = 3;
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CONTENTS = "-";
                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATEN = -1;
            }

            // Branch and other point rows (type 4 or more) that still have no node are handled in
            // line order. Only rows whose text parses get a node.
            var w4 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE >= 4 && !r.SOUR_NODE.HasValue).OrderBy(r => r.SOUR_LN)
                     select r1;
            foreach (var r4 in w4)
            {
                if (GetCoordinatesFromString_PCF(r4.SOUR_CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    r4.SOUR_PSIZEN = iSO_UNIT;
                    // An exact match reuses the node and raises its size. There is no distance
                    // tolerance here, so a point near, but not equal to, a node gets a new node.
                    var r3 = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (r3 != null)
                    {
                        r4.SOUR_NODE = r3.COOR_NODE;
                        if (r3.COOR_REF_PSIZEN < iSO_UNIT)
                            r3.COOR_REF_PSIZEN = iSO_UNIT;
                    }
                    else
                    {
                        mAXNODE = mAXNODE + 10;
                        CII_COOR_TBLs.Add(new Tools.CII_COOR_TBL()
                        {
                            COOR_NODE = mAXNODE,
                            COOR_X = x1,
                            COOR_Y = y1,
                            COOR_Z = z1,
                            COOR_REF_PSIZEN = iSO_UNIT,
                            COOR_FID = FILE_ID
                        });
                        r4.SOUR_NODE = mAXNODE;
                    }

                }
            }

            // Pairs the CO-ORDS row and the CONNECTION-REFERENCE row of each
            // END-CONNECTION-PIPELINE component, neither having a node. The reference text without
            // its keyword becomes the continuation label.
            var qqq5 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "END-CONNECTION-PIPELINE" && r.SOUR_CONTENTS.StartsWith("CO-ORDS ") && !r.SOUR_NODE.HasValue)
                       join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "END-CONNECTION-PIPELINE" && r.SOUR_CONTENTS.StartsWith("CONNECTION-REFERENCE ") && !r.SOUR_NODE.HasValue)
                       on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                       select new { r1.SOUR_CONTENTS, CONT_ISO = r2.SOUR_CONTENTS.Replace("CONNECTION-REFERENCE ", "").Trim() };

            foreach (var r8 in qqq5)
            {
                if (GetCoordinatesFromString_PCF(r8.SOUR_CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    // Exact double equality is used, so a node is found only when the parse yields
                    // the same values as an existing coordinate row.
                    var r4 = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (r4 != null)
                    {
                        var nODE_REF = r4.COOR_NODE;
                        // Looks for a NOZZLE centre row at that node whose component also has a
                        // MATERIAL-LIST row containing "EXCLUDE" and a type 4 row. The type 4
                        // row's node becomes the continuation point in the non-TEE branch.
                        var r4_3 = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "NOZZLE" && r.SOUR_NODE_TYPE == 3 && r.SOUR_NODE == r4.COOR_NODE)
                                    join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-LIST ") && r.SOUR_CONTENTS.Contains("EXCLUDE"))
                                    on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                                    join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                                    select new { r1.SOUR_CATE, r1.SOUR_COMP_NO, r1.SOUR_NODE_TYPE, COMP_NODE_TYPE = r3.SOUR_NODE_TYPE, SOUR_NODE_REF = r3.SOUR_NODE }
                                    ).FirstOrDefault();
                        if (r4_3 != null)
                        {
                            if (r4_3.SOUR_CATE == "TEE")
                            {
                                // For a TEE, uses the node of a type 2 row that shares its node
                                // with a type 1 row sitting at the matched node.
                                var r4_2A = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != null && r.SOUR_NODE_TYPE == 1 && r.SOUR_NODE.HasValue && r.SOUR_NODE == nODE_REF)
                                             join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE != null && r.SOUR_NODE_TYPE == 2 && r.SOUR_NODE.HasValue) on r1.SOUR_NODE equals r2.SOUR_NODE
                                             select r2).FirstOrDefault();
                                if (r4_2A != null)
                                {
                                    CONTINUATION_TBLs.Add(new Tools.CONTINUATION_TBL()
                                    {
                                        CONTI_NODE = r4_2A.SOUR_NODE.Value,
                                        CONTI_ISO = r8.CONT_ISO
                                    });
                                }
                            }
                            else
                            {
                                CONTINUATION_TBLs.Add(new Tools.CONTINUATION_TBL()
                                {
                                    CONTI_NODE = r4_3.SOUR_NODE_REF.Value,
                                    CONTI_ISO = r8.CONT_ISO
                                });
                            }
                        }
                        else
                        {
                            // With no such nozzle, the continuation is placed on the matched
                            // coordinate node itself.
                            CONTINUATION_TBLs.Add(new Tools.CONTINUATION_TBL()
                            {
                                CONTI_NODE = nODE_REF,
                                CONTI_ISO = r8.CONT_ISO
                            });
                        }
                    }
                }
            }

            // Left-joins each NOZZLE or END-CONNECTION-EQUIPMENT CO-ORDS row with the
            // CONNECTION-REFERENCE rows of its component. A row with no reference gets an empty
            // string in place of the reference.
            var qqq6 = from r in (from r1 in SOURCE_TBLs
                                  where (r1.SOUR_CATE == "NOZZLE" || r1.SOUR_CATE == "END-CONNECTION-EQUIPMENT") && r1.SOUR_CONTENTS.StartsWith("CO-ORDS")
                                  join r2 in SOURCE_TBLs.Where(r =>
                                      (r.SOUR_CATE == "NOZZLE" || r.SOUR_CATE == "END-CONNECTION-EQUIPMENT")
                                      && r.SOUR_CONTENTS.StartsWith("CONNECTION-REFERENCE "))
                                  on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO into r2D
                                  from r2 in r2D.DefaultIfEmpty()
                                  select new { r1, r2 })
                       where r.r1.SOUR_LN != (r.r2 == null ? 0 : r.r2.SOUR_LN)
                       select new { r.r1.SOUR_CONTENTS, CONNECTION_REFERENCE = (r.r2 == null ? "" : r.r2.SOUR_CONTENTS) };
            foreach (var r6 in qqq6)
            {
                // nODE is reset for each row. It becomes positive only on the branches that also
                // set scode, so any scode left over from an earlier row is overwritten before it
                // is used.
                var nODE = 0;
                if (GetCoordinatesFromString_PCF(r6.SOUR_CONTENTS, ref x1, ref y1, ref z1, zEROGAP, ref iSO_UNIT, uNITS_BORE) == 1)
                {
                    var r4 = CII_COOR_TBLs.Where(r => r.COOR_X == x1 && r.COOR_Y == y1 && r.COOR_Z == z1).FirstOrDefault();
                    if (r4 != null)
                    {
                        nODE = r4.COOR_NODE;
                        scode = r6.CONNECTION_REFERENCE.Replace("CONNECTION-REFERENCE", "").Trim();
                    }
                    else
                    {

                        // The per-axis tolerance is 1.0 only when uNITS_CO_ORDS is exactly "MM".
                        // This comparison is case-sensitive, unlike the header check, so any other
                        // spelling uses the smaller fixed value.
                        var dislim = uNITS_CO_ORDS == "MM" ? 1.0 : 0.03937007874015748;
                        var r42 = CII_COOR_TBLs.Where(r => Math.Abs( x1 - r.COOR_X) <= dislim
                        && Math.Abs(y1 - r.COOR_Y) <= dislim
                        && Math.Abs(z1 - r.COOR_Z) <= dislim
                        ).FirstOrDefault();
                        if (r42 != null)
                        {
                            nODE = r42.COOR_NODE;
                            scode = r6.CONNECTION_REFERENCE.Replace("CONNECTION-REFERENCE", "").Trim();
                        }
                    }
                }

                // When the reference text is empty, the name is taken from a MESSAGE component
                // whose non-SUPPORT component has a CO-ORDS row with exactly the same text. The
                // whole message row text is used.
                if (nODE > 0 && (scode == ""))
                {
                    var r7 = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("CO-ORDS ") && r.SOUR_CONTENTS == r6.SOUR_CONTENTS)
                              join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "MESSAGE") on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                              where r1.SOUR_LN != r2.SOUR_LN
                              select new { CONTENTS = r2.SOUR_CONTENTS }).FirstOrDefault();
                    if (r7 != null)
                    {
                        scode = r7.CONTENTS;
                    }
                }
                if (nODE > 0)
                {
                    // Node-name ids continue after the merge ids. With five merge rows, the first
                    // name gets id 6. A matched nozzle without a reference or message is named
                    // "NOZZLE".
                    j++;

                    REF_NODENAME_TBLs.Add(new Tools.REF_NODENAME_TBL()
                    {
                        NNAM_ID = j,
                        NNAM_NODE = nODE,
                        NNAM_NODE_ORG = nODE,
                        NNAM_ORG = scode != "" ? scode : "NOZZLE"
                    }
                    );

                }

            }

            var del_COMP_NOs = new List<int>();

            // Finds components that have type 1 and type 2 rows, a non-SUPPORT MATERIAL-LIST row
            // containing " EXCLUDE", and a PIPING-SPEC row. The two end nodes and the spec text
            // are kept for the test below.
            var r4_5 = from r1 in (from r1 in SOURCE_TBLs
                                   where r1.SOUR_NODE_TYPE == 2
                                   join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("MATERIAL-LIST") && r.SOUR_CONTENTS.Contains(" EXCLUDE")) on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                                   join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1) on new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r3.SOUR_FID, r3.SOUR_COMP_NO }
                                   select new { r1, r2, r3 })
                       join r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC"))
                       on r1.r1.SOUR_COMP_NO equals r4.SOUR_COMP_NO
                       select new { r1.r1.SOUR_FID, r1.r1.SOUR_COMP_NO, SOUR_NODE_1 = r1.r3.SOUR_NODE, SOUR_NODE_2 = r1.r1.SOUR_NODE, SPEC = r4.SOUR_CONTENTS.Replace("PIPING-SPEC", "").Trim() };
            foreach (var r4 in r4_5)
            {
                // Components that have a type 4 row at either end node of the excluded component
                // are left out of the comparison.
                var  excludes_COMPNOs = (from r in SOURCE_TBLs.Where(r =>
                                    r.SOUR_NODE_TYPE == 4 && r.SOUR_FID == r4.SOUR_FID &&
                                    (r.SOUR_NODE == r4.SOUR_NODE_1 || r.SOUR_NODE == r4.SOUR_NODE_2)
                                    )
                               select r.SOUR_COMP_NO).ToList();

                // Counts PIPING-SPEC rows of the other components in the file whose spec differs
                // from this one. Example: an excluded component with spec A is deleted when an
                // unattached component elsewhere has spec B, and kept when every compared spec is
                // A.
                var ccount = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC") && r.SOUR_FID == r4.SOUR_FID && !excludes_COMPNOs.Contains(r.SOUR_COMP_NO))
                              join r2 in (from r in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC"))
                                          select new { r.SOUR_COMP_NO, SPEC = r.SOUR_CONTENTS.Replace("PIPING-SPEC", "").Trim() })
                              on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                              where r4.SPEC != r2.SPEC
                              select new { r2 });

                if (ccount.Count() > 0)
                {
                    del_COMP_NOs.Add(r4.SOUR_COMP_NO);
                    
                }


            }
            SOURCE_TBLs.RemoveAll(r => del_COMP_NOs.Contains(r.SOUR_COMP_NO));


            // Any component that has a row with contents exactly "CONTINUATION" and a node-type
            // row outside the INSTRUMENT, WELD and GASKET categories is removed whole. The
            // category is per component, so instrument, weld and gasket components survive this
            // step.
            var qqqva = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE > 0 && !r.SOUR_CATE.StartsWith("INSTRUMENT") && r.SOUR_CATE != "WELD" && r.SOUR_CATE != "GASKET").Distinct()
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == "CONTINUATION")
                        on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                        select r1.SOUR_COMP_NO;

            var qqqv = qqqva.Distinct();

            if (qqqv.Count() > 0) {
                var delCOMP_NO = qqqv.ToList();
                var ggg = SOURCE_TBLs.RemoveAll(r => delCOMP_NO.Contains(r.SOUR_COMP_NO));
            }


            var qva = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE > 0 && r.SOUR_CATE == "GASKET").Distinct()
                      join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == "CONTINUATION") on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                      select r1.SOUR_COMP_NO;

            var qq = qva.Distinct();

            if (qq.Count() > 0)
            {
                // qq is copied with ToList before the loop, so RemoveAll inside it does not
                // disturb the enumeration.
                foreach (var r55 in qq.ToList())
                {
                    // A gasket component with a CONTINUATION row is removed when no other
                    // component uses any of its nodes. Gasket nodes 40 and 50 shared with a flange
                    // at 50 keep it; if nothing else touches 40 or 50, it goes.
                    var ssNODe = from r1 in SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r55 && r.SOUR_NODE.HasValue) select r1.SOUR_NODE;
                    var nTL12 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r55 && r.SOUR_NODE.HasValue && ssNODe.Contains(r.SOUR_NODE))
                                select r1;
                    if (nTL12.Count() == 0)
                    {
                        SOURCE_TBLs.RemoveAll(r => r.SOUR_COMP_NO == r55);
                    }
                }
            }

            var qq1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                      join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                      on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                      select new { COMP1 = r1.SOUR_COMP_NO, COMP1_NODE1 = r1.SOUR_NODE, COMP1_NODE2 = r2.SOUR_NODE };
            var rs11_12 = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                           join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2 && r.SOUR_CATE.StartsWith("INSTRUMENT"))
                           on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                           select new { COMP2 = r1.SOUR_COMP_NO, COMP2_NODE1 = r1.SOUR_NODE, COMP2_NODE2 = r2.SOUR_NODE }).ToList();

            // Two instrument components with the same pair of end nodes, in either order, are
            // duplicates, and the higher component number is removed. Components 7 (10 to 20) and
            // 12 (20 to 10) leave 7. Three such components 3, 5 and 8 leave only 3.
            var r10_11 = (from r1a in qq1
                          from r2 in rs11_12
                          where
                          r1a.COMP1 < r2.COMP2 &&

                                    ((r1a.COMP1_NODE1 == r2.COMP2_NODE1 && r1a.COMP1_NODE2 == r2.COMP2_NODE2)
                                    || (r1a.COMP1_NODE1 == r2.COMP2_NODE2 && r1a.COMP1_NODE2 == r2.COMP2_NODE1))
                          select r2.COMP2).ToList();
            if (r10_11.Count() > 0)
            {
                var del_COMP_NO = r10_11.ToList();
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }


            var noDel_COMP_NOs = (from r1 in SOURCE_TBLs
                                  where r1.SOUR_CONTENTS.StartsWith("ITEM-CODE ")
                                  join r2 in REF_MATL_TBLs on r1.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() equals r2.MATL_ITEM_CODE into r1_2
                                  select r1.SOUR_COMP_NO).Distinct().ToList();

            del_COMP_NOs = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
                            join r2 in REF_MATL_TBLs on r1.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() equals r2.MATL_ITEM_CODE into r1_2
                            from r2 in r1_2.DefaultIfEmpty()
                            where r2 == null && !noDel_COMP_NOs.Contains(r1.SOUR_COMP_NO)
                            select r1.SOUR_COMP_NO).ToList();

            SOURCE_TBLs.RemoveAll(r => del_COMP_NOs.Contains(r.SOUR_COMP_NO));

            // A PIPE component with two rows on the same node, for example both ends merged into
            // node 10, is removed as a whole.
            var qw = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE" && r.SOUR_NODE.HasValue)
                     join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE" && r.SOUR_NODE.HasValue) on new { r1.SOUR_NODE, r1.SOUR_COMP_NO } equals new { r2.SOUR_NODE, r2.SOUR_COMP_NO }
                     where r1.SOUR_LN < r2.SOUR_LN
                     select r1.SOUR_COMP_NO;
            if (qw.Count() > 0)
            {
                var del_COMP_NO = qw.ToList();
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }
        }
        #endregion
    }
}
