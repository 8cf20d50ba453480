using RalleTro.Data.Tables;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Drawing.Charts;
using RalleTro.Data;
using RalleTro.ViewModels;
using Xbim.Ifc;
using Xbim.IO.Memory;
using RalleTro.Tools;
using RalleTro.Data.Models;

using HelixToolkit.Wpf;
using SkiaSharp;

using System.IO.Ports;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        public static string DFolder_Config { get; set; } = "";
        public static List<int> MinNodeNos { get; set; } = new List<int>();
        public static string C2Input_Echo { get; set; } = "";

        public static string ThisVer = "64-bit V2.86";

        /// <summary>
        /// Looks for an element at nODE whose auxiliary rigid is tagged "FLG" and is referenced at
        /// a different node. On a match it returns true, sets flg_EL_ID to that element and
        /// flg_Node to its other end. On no match both ref values are left as passed in.
        /// </summary>
        private bool IsWeldNodeForFange(int nODE, ref int flg_EL_ID, ref int flg_Node)
        {
            var jf = (from j in PCF_EL_TBLs.Where(r => r.EL_RBAUX > 0 && (r.EL_FROM == nODE || r.EL_TO == nODE))
                      join f in PCF_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_NODE != nODE) on j.EL_RBAUX equals f.RIGI_ID
                      select j).FirstOrDefault();

            if (jf != null)
            {
                flg_EL_ID = jf.EL_ID;
                // The element runs either way, so the far end is whichever end is not nODE.
                if (jf.EL_FROM == nODE) flg_Node = jf.EL_TO; else flg_Node = jf.EL_FROM;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts each space-to-non-space change as the start of a token. A line must be indented
        /// for its first word to count as token 1. The result runs from token 2 up to the start of
        /// token 5, i.e. the three values after the keyword. With fewer tokens it runs to the end
        /// of the line. With no second token, posStart stays 0 and the whole trimmed line comes
        /// back.
        /// </summary>
        private static string GetCO_ORDs(string strInput)
        {

            char[] chrList = strInput.ToCharArray();
            int flagCount = 0;
            int posStart = 0;
            for (int i = 1; i < chrList.Length; i++)
            {
                if (chrList[i - 1] == ' ' && chrList[i] != ' ')
                {
                    flagCount += 1;
                    if (flagCount == 2)
                        posStart = i; // starts with index = 0 -> element is count =1;
                    else if (flagCount == 5)
                        return strInput.Mid(posStart + 1, i - posStart).Trim();

                }
            }
            return strInput.Mid(posStart + 1, strInput.Length - posStart).Trim();
        }
        public static void ModifySOURCE_TBLforPCFNewCoordinate(SOURCE_TBL sOURCE_TBL, double x, double y, double z, string northdir, Unit_Ls cOOR_UNIT_L)
        {
            var coOrds = GetCO_ORDs(sOURCE_TBL.SOUR_CONTENTS);
            var newCoOrds = PCF_COOR2(x, y, z, northdir, cOOR_UNIT_L);

            // String.Replace swaps every occurrence of the old text, not just the coordinate
            // field. It throws if coOrds is empty.
            sOURCE_TBL.SOUR_CONTENTS = sOURCE_TBL.SOUR_CONTENTS.Replace(coOrds, newCoOrds);

        }
        /// <summary>
        /// For every line at nODE it inserts three lines: END-CONNECTION-PIPELINE, the node's
        /// coordinates, and a CONNECTION-REFERENCE naming a linked file. The inserted lines take
        /// fresh line numbers by shifting later lines down by 3.
        /// </summary>
        public static void ModifySOURCE_TBLforEndNode(int nODE, List<SOURCE_TBL> sOURCE_TBLs, List<REF_FILES_TBL> rEF_FILES_TBLs)
        {
            // r2 is the line just before r1 and r3 the line just after. The joins match on line
            // number alone, across all file ids.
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
                // When the line before the node is a component keyword, the block goes in ahead of
                // that keyword line.
                switch (r1.COTENT_BEFORE)
                {
                    case "VALVE":
                    case "PIPE":
                    case "FLANGE":
                        lN = r1.SOUR_LN - 1;
                        // Shifts in descending order, so each line moves to a number that has
                        // already been vacated.
                        foreach (var t in sOURCE_TBLs.Where(r => r.SOUR_LN > lN).OrderByDescending(r => r.SOUR_LN))
                        {
                            t.SOUR_LN += 3;

                        }
                        var key1 = "END-CONNECTION-PIPELINE";
                        string key2 = GetCO_ORDs(r1.CONTENT);
                        var key3 = "";
                        var src = sOURCE_TBLs.Where(r => r.COTENT_BEFORE == "SHOP" || r.COTENT_BEFORE == "FIELD").FirstOrDefault();
                        if (src != null)
                        {
                            var rf = rEF_FILES_TBLs.Where(r => r.FILE_ID == src.SOUR_FID).FirstOrDefault();
                            if (rf != null)
                            {
                                key3 = "    CONNECTION-REFERENCE  " + rf.FILE_NAME2;
                            }
                        }

                        // Nothing is inserted unless both the coordinates and a reference file
                        // name were found. The lines were still shifted, which leaves a gap of 3.
                        if (key2 != "" && key3 != "")
                        {
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN, SOUR_CONTENTS = key1 });
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 1, SOUR_CONTENTS = key2 });
                            sOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_FID = r1.SOUR_FID, SOUR_LN = lN + 2, SOUR_CONTENTS = key3 });
                        }
                        continue;
                }

                lN = 0;
                // In all other cases the block goes before the earliest line at the node, or after
                // the last line if there is none.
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

        /// <summary>
        /// Grows the set of files reachable from each file through shared nodes, never passing
        /// through nODE or the other file. CENTRE-POINT lines are ignored, since they are not real
        /// connections. Returns true when the two node sets share nothing, so nODE is the only
        /// link.
        /// </summary>
        private bool IsFilesConnectedbyTheNodeOnly(List<SOURCE_TBL> sOURCE_TBLs, int f_ID1, int f_ID2, int nODE)
        {
            var cnt = 0;
            var sub = 0;

            var fids = new List<int>();
            fids.Add(f_ID1);
            var nODEs1 = sOURCE_TBLs.Where(r => r.SOUR_NODE != null && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT")).Select(r => (int)r.SOUR_NODE).Distinct().ToList();

            do
            {
                cnt = fids.Count();
                // Takes every file, other than f_ID2, that touches a node collected so far.
                var fids1 = sOURCE_TBLs.Where(r => r.SOUR_FID != f_ID2 && r.SOUR_NODE != null && r.SOUR_NODE != nODE && nODEs1.Contains((int)r.SOUR_NODE)).Select(r => r.SOUR_FID).Distinct().ToList();
                if (fids1.Count() > cnt)
                {
                    fids.Clear();
                    fids.AddRange(fids1);

                    nODEs1.AddRange(sOURCE_TBLs.Where(r => r.SOUR_NODE != null && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT")).Select(r => (int)r.SOUR_NODE));
                    nODEs1 = nODEs1.Distinct().ToList();
                }

                // The loop stops once a pass adds no file.
                sub = fids.Count() - cnt;

            }
            while (sub > 0);

            fids.Clear();
            fids.Add(f_ID2);
            var nODEs2 = sOURCE_TBLs.Where(r => r.SOUR_NODE != null && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT")).Select(r => (int)r.SOUR_NODE).Distinct().ToList();

            do
            {
                cnt = fids.Count();
                var fids1 = sOURCE_TBLs.Where(r => r.SOUR_FID != f_ID1 && r.SOUR_NODE != null && r.SOUR_NODE != nODE && nODEs2.Contains((int)r.SOUR_NODE)).Select(r => r.SOUR_FID).Distinct().ToList();
                if (fids1.Count() > cnt)
                {
                    fids.Clear();
                    fids.AddRange(fids1);
                    nODEs2.AddRange(sOURCE_TBLs.Where(r => r.SOUR_NODE != null && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT")).Select(r => (int)r.SOUR_NODE));
                    nODEs2 = nODEs2.Distinct().ToList();
                }

                sub = fids.Count() - cnt;

            }
            while (sub > 0);

            if (nODEs1.Where(r => nODEs2.Contains(r)).Count() == 0) return true; else return false;
        }

        /// <summary>
        /// Prefixes each line number with the area at the same position. For example, "A1,B2" with
        /// areas "10|" gives "10-A1,N/A-B2".
        /// </summary>
        private string ShowLineNoAndArea(string lINE_NO, string lINE_AREA, bool isAreaUsed)
        {
            var UfLineNo = "";
            string[] splitLN = lINE_NO.Split(new char[] { ',' });

            int j = -1;
            if (isAreaUsed)
            {
                string[] removeArea = lINE_AREA.Split(new char[] { '|' });
                foreach (var s in splitLN)
                {
                    // j counts skipped entries too, so areas stay aligned with their line numbers.
                    j++;
                    if (s != "" && s != "_" && s != "N/A")
                    {
                        string sks = s;
                        // If there are fewer areas than line numbers, the first area is used.
                        var area = j < removeArea.Count() ? removeArea[j] : removeArea.First();
                        if (area == "" || area == "_") area = "N/A";

                        if (UfLineNo == "")
                        {
                            UfLineNo = area + "-" + sks;
                        }
                        else
                        {
                            UfLineNo = UfLineNo + "," + area + "-" + sks;
                        }
                    }
                }
            }
            else
            {
                UfLineNo = lINE_NO;
            }

            return UfLineNo;
        }
    }
}
