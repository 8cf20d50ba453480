/*
 * Inserts a three-line end-connection block into an in-memory list of source lines, next to lines
 * tagged with a given node that have a line on each side. The block is a fixed header, the result
 * of GetCO_ORDs on the node line's text, and a reference line naming a file. Room is made by
 * moving existing line numbers up by three. The text of the line before the node line decides
 * where the block goes.
 */
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Drawing.Charts;
using Xbim.Ifc;
using RalleTro.Tools;

using HelixToolkit.Wpf;
using SkiaSharp;

using System.IO.Ports;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// Edits sOURCE_TBLs in place; rEF_FILES_TBLs is only read, to turn a file id into a file
        /// name.
        /// </summary>
        public static void ModifySOURCE_TBLforEndNode(int nODE, List<SOURCE_TBL> sOURCE_TBLs, List<REF_FILES_TBL> rEF_FILES_TBLs)
        {
            // r2 is the row one line below the node row and r3 the row one line above, matched on
            // SOUR_LN alone. A node row at 10 pairs with rows at 9 and 11; a row with no neighbour
            // on either side drops out. Sorting buffers the matches before the loop runs, but the
            // projection reads fields as each one is yielded.
            var joinTable = (from r1 in sOURCE_TBLs.Where(r => r.SOUR_NODE == nODE)
                             join r2 in sOURCE_TBLs on r1.SOUR_LN equals r2.SOUR_LN + 1
                             select new { r1, r2 } into a
                             join r3 in sOURCE_TBLs on a.r1.SOUR_LN equals r3.SOUR_LN - 1
                             select new { a, r3 }
                             ).OrderByDescending(a => a.a.r1.SOUR_FID).
                                ThenByDescending(a => a.a.r1.SOUR_LN).
                                    Select(a => new { SOUR_FID = a.a.r1.SOUR_FID, SOUR_LN = a.a.r1.SOUR_LN, CONTENT = a.a.r1.SOUR_CONTENTS, COTENT_BEFORE = a.a.r2.SOUR_CONTENTS, CONTENT_AFTER = a.r3.SOUR_CONTENTS });

            var lN = 0;
            foreach (var r1 in joinTable)
            {
                switch (r1.COTENT_BEFORE)
                {
                    // After VALVE, PIPE or FLANGE, the block goes in front of that preceding line.
                    case "VALVE":
                    case "PIPE":
                    case "FLANGE":
                        lN = r1.SOUR_LN - 1;
                        foreach (var t in sOURCE_TBLs.Where(r => r.SOUR_LN >= lN).OrderByDescending(r => r.SOUR_LN))
                        {
                            t.SOUR_LN += 3;

                        }
                        var key1 = "END-CONNECTION-PIPELINE";
                        string key2 = GetCO_ORDs(r1.CONTENT);
                        var key3 = "";
                        // The file comes from the first SHOP or FIELD row in the whole list, not
                        // from the node row; with none, or no matching FILE_ID, key3 stays empty.
                        var src = sOURCE_TBLs.Where(r => r.COTENT_BEFORE == "SHOP" || r.COTENT_BEFORE == "FIELD").FirstOrDefault();
                        if (src != null)
                        {
                            var rf = rEF_FILES_TBLs.Where(r => r.FILE_ID == src.SOUR_FID).FirstOrDefault();
                            if (rf != null)
                            {
                                key3 = "    CONNECTION-REFERENCE  " + rf.FILE_NAME2;
                            }
                        }

                        // Rows are added only when both key2 and key3 are non-empty.
                        if (key2 != "" && key3 != "")
                        {
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN, SOUR_CONTENTS = key1 });
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 1, SOUR_CONTENTS = key2 });
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 2, SOUR_CONTENTS = key3 });
                        }
                        continue;
                }

                // Otherwise the block goes before the node's lowest row: rows at 20 and 21 give lN
                // 20, rows move to 23 and up, and the new rows fill 20 to 22.
                lN = 0;
                var r0 = sOURCE_TBLs.Where(r => r.SOUR_NODE == nODE).OrderBy(r => r.SOUR_LN).FirstOrDefault();

                if (r0 != null)
                {
                    lN = r0.SOUR_LN;
                    foreach (var t in sOURCE_TBLs.Where(r => r.SOUR_LN >= lN).OrderByDescending(r => r.SOUR_LN))
                    {
                        t.SOUR_LN += 3;

                    }
                }
                else
                {
                    // With no row still tagged with the node, the block goes one past the highest
                    // line.
                    lN = sOURCE_TBLs.Max(r => r.SOUR_LN) + 1;
                }

                var key1A = "END-CONNECTION-PIPELINE";
                string key2A = GetCO_ORDs(r1.CONTENT);
                var key3A = "";

                var srcA = sOURCE_TBLs.Where(r => r.COTENT_BEFORE == "SHOP" || r.COTENT_BEFORE == "FIELD").FirstOrDefault();
                if (srcA != null)
                {
                    var rA = rEF_FILES_TBLs.Where(r => r.FILE_ID == srcA.SOUR_FID).FirstOrDefault();
                    if (rA != null)
                    {
                        key3A = "    CONNECTION-REFERENCE  " + rA.FILE_NAME2;
                    }
                }

                if (key2A != "" && key3A != "")
                {
                    sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN, SOUR_CONTENTS = key1A });
                    sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 1, SOUR_CONTENTS = key2A });
                    sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 2, SOUR_CONTENTS = key3A });
                }
            }

        }

    }
}
