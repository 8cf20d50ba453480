/*
 * Helper checks and text routines for the SReport partial class. Several methods read instance
 * collections (PCF_EL_TBLs, PCF_RIGID_TBLs, RBNodes, RBwithZeroWgtNodes) that this code never
 * fills, so their answers depend on those being loaded first. The source-line helpers find and
 * rewrite a whitespace-delimited coordinate span inside SOURCE_TBL text. A search over shared
 * nodes decides whether two source files meet only at one node. A formatter pairs line numbers
 * with area codes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.InteropServices;
using RalleTro.Extensions;
using Xbim.Ifc4.Interfaces;

namespace RalleTro.Tools
{
    /// <summary>
    /// SReport
    /// </summary>
    public partial class SReport
    {
        public static string ThisVer = "64-bit V2.89";

        /// <summary>
        /// Joins elements touching nODE through a nonzero EL_RBAUX to rigids tagged "FLG" whose
        /// reference node differs from nODE. On the first match it outputs that element's ID and
        /// its far end, so an element 3→7 with nODE 3 sets flg_Node to 7. On no match it returns
        /// false and leaves both ref arguments unchanged.
        /// </summary>
        private bool IsWeldNodeForFange(int nODE, ref int flg_EL_ID, ref int flg_Node)
        {
            var ttt2 = PCF_EL_TBLs.Where(r => r.EL_RBAUX > 0 && (r.EL_FROM == nODE || r.EL_TO == nODE));
            var ttt1 = PCF_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_NODE != nODE);
            var cII_EL_TBL = ttt2.Join(ttt1, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r1).FirstOrDefault();
            if (cII_EL_TBL != null)
            {
                flg_EL_ID = cII_EL_TBL.EL_ID;
                if (cII_EL_TBL.EL_FROM == nODE)
                    flg_Node = cII_EL_TBL.EL_TO;
                else
                    flg_Node = cII_EL_TBL.EL_FROM;
                return true;
            }
            else
                return false;
        }

        public static string DFolder_Config { get; set; } = "";
        public static string C2Input_Echo { get; set; } = "";
        public static System.Collections.Generic.List<int> MinNodeNos { get; set; } = new System.Collections.Generic.List<int>();
        private bool IsRigidNodeAnchorLoad(LOADS_TBL r)
        {
            // True only for "ANC" loads whose node is one of RBNodes.
            return RBNodes.Contains(r.NODE) && r.TYPE == "ANC";
        }

        private bool IsRigidNodeAnchor(CII_REST_TBL r)
        {
            return RBNodes.Contains(r.REST_NODE) && r.REST_TYPE == 1;
        }

        private bool IsZeroWeightRigidCNodeAnchor(CII_REST_TBL r)
        {
            // Matches on REST_CNODE against RBwithZeroWgtNodes, whereas IsRigidNodeAnchor matches REST_NODE
            // against RBNodes.
            return RBwithZeroWgtNodes.Contains(r.REST_CNODE) && r.REST_TYPE == 1;
        }


        /// <summary>
        /// Counts each space followed by a non-space as a token start. A token at index 0 is not
        /// counted because the scan begins at index 1. The second such start is remembered, and the
        /// text from there up to the fifth start is cut with the Mid extension and trimmed. With
        /// fewer than five starts, the rest of the string from the second start is returned. With
        /// fewer than two, the whole trimmed string is returned.
        /// </summary>
        private static string GetCO_ORDs(string strInput)
        {
            char[] array = strInput.ToCharArray();
            int num = 0;
            int num2 = 0;
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i - 1] == ' ' && array[i] != ' ')
                {
                    num++;
                    if (num == 2)
                        num2 = i;
                    else
                    {
                        if (num == 5)
                        {
                            return strInput.Mid(num2 + 1, i - num2).Trim();
                        }
                    }
                }
            }
            return strInput.Mid(num2 + 1, strInput.Length - num2).Trim();
        }
        public static void ModifySOURCE_TBLforPCFNewCoordinate(SOURCE_TBL sOURCE_TBL, double x, double y, double z, string northdir, Unit_Ls cOOR_UNIT_L)
        {
            string str2 = GetCO_ORDs(sOURCE_TBL.SOUR_CONTENTS);
            string str1 = PCF_COOR2(x, y, z, northdir, cOOR_UNIT_L);
            // Replace swaps every occurrence of the old span, not only the first.
            sOURCE_TBL.SOUR_CONTENTS = sOURCE_TBL.SOUR_CONTENTS.Replace(str2, str1);
        }

        #region " IsFilesConnectedbyTheNodeOnly()"
        /// <summary>
        /// Returns true when the two files' node sets, reached through shared nodes, have no node
        /// in common. Each side's search ignores the other file and the node nODE itself.
        /// </summary>
        private bool IsFilesConnectedbyTheNodeOnly(System.Collections.Generic.List<SOURCE_TBL> sOURCE_TBLs, int f_ID1, int f_ID2, int nODE)
        {
            int iii;
            int c;
            var fids = new List<int>();
            fids.Add(f_ID1);
            // Nodes from CENTRE-POINT rows are never added to the sets, so those rows cannot link
            // files.
            var nODEs1 = sOURCE_TBLs
                .Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT"))
                .Select(r => r.SOUR_NODE.Value)
                .Distinct()
                .ToList();

            // Grows the file set from files that contain any collected node, then adds those
            // files' nodes. The loop stops once a pass finds no more files than the set already
            // holds.
            do
            {
                c = fids.Count();
                var fids1 = sOURCE_TBLs
                    .Where(r => r.SOUR_FID != f_ID2 && r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && nODEs1.Contains(r.SOUR_NODE.Value))
                    .Select(r => r.SOUR_FID)
                    .Distinct()
                    .ToList();
                
                if (fids1.Count > c)
                {
                    fids.Clear();
                    fids.AddRange(fids1);
                    nODEs1.AddRange(sOURCE_TBLs
                        .Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT"))
                        .Select(r => r.SOUR_NODE.Value)
                        .ToList());

                    nODEs1=nODEs1.Distinct().ToList();
                }

                iii = fids.Count() - c;

            } while (iii > 0);

            iii = 0;
            fids.Clear();
            fids.Add(f_ID2);
            var nODEs2 = sOURCE_TBLs
                .Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT"))
                .Select(r => r.SOUR_NODE.Value)
                .Distinct()
                .ToList();

            do
            {
                c = fids.Count();
                var fids1 = sOURCE_TBLs
                    .Where(r => r.SOUR_FID != f_ID1 && r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && nODEs2.Contains(r.SOUR_NODE.Value))
                    .Select(r => r.SOUR_FID)
                    .Distinct()
                    .ToList();

                if (fids1.Count > c)
                {
                    fids.Clear();

                    fids.AddRange(fids1);
                    nODEs2.AddRange(sOURCE_TBLs
                        .Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE != nODE && fids.Contains(r.SOUR_FID) && !r.SOUR_CONTENTS.Contains("CENTRE-POINT"))
                        .Select(r => r.SOUR_NODE.Value)
                        .ToList());

                    nODEs2 = nODEs2.Distinct().ToList();
                }
                iii = fids.Count() - c;

            } while (iii > 0);

            // An empty intersection means the two files connect only through nODE or not at all.
            if ((from r in nODEs1 where nODEs2.Contains(r) select r).Count() == 0)
                return true;
            else
                return false;


        }
        #endregion

        /// <summary>
        /// Pairs the line number and area at the same index as "area-line" and joins the pairs with
        /// commas. Line entries that are "", "_" or "N/A" are skipped. When isAreaUsed is false,
        /// lINE_NO is returned unchanged.
        /// </summary>
        private string ShowLineNoAndArea(string lINE_NO, string lINE_AREA, bool isAreaUsed)
        {
            string str = string.Empty;
            string[] strArray1 = lINE_NO.Split(new char[1] { ',' });
            int num = -1;
            if (isAreaUsed)
            {
                string[] strArray2 = lINE_AREA.Split(new char[1] { '|' });
                foreach (string str2 in strArray1)
                {
                    ++num;
                    if (str2 != "" && str2 != "_" && str2 != "N/A")
                    {
                        string str3 = str2;
                        // When there are fewer areas than line numbers, the first area is reused.
                        // For example, "L1,_,L3" with areas "A|" gives "A-L1,A-L3".
                        string str4 = num < strArray2.Count() ? strArray2[num] : strArray2.First();
                        // An empty or "_" area is shown as "N/A".
                        if (str4 == "" || str4 == "_")
                            str4 = "N/A";
                        if (str == "")
                        {
                            str = str4 + "-" + str3;
                        }
                        else
                        {
                            str = str + "," + str4 + "-" + str3;
                        }
                    }
                }
            }
            else
            {
                str = lINE_NO;
            }
            return str;
        }


    }
}
