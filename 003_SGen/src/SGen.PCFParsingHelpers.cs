/*
 * Helpers for reading PCF point lines and cleaning the parsed SOURCE_TBLs rows. TrimPoint_PCF
 * splits a point line into its leading part and a two-character connection code, and
 * GetCoordinatesFromString_PCF reads x, y, z and a bore size from a space-separated coordinate
 * string. DeleteDuplicateComponets removes components whose node pair repeats that of a component
 * with a lower SOUR_FID. Return_NODES_ELBW_PCF lists the type-3 nodes of elbow, bend and
 * trap-angle components, leaving out those with an SKEY ending in "EL**" and an SW or SC
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Walks the trimmed line counting each place where a space is followed by a non-space,
        /// that is, each token start after the first. At the fifth such start it returns everything
        /// before it, trimmed, and puts two characters from there into sOUR_PCF_CONN. Example:
        /// "END-POINT 100 200 300 50 SW" returns "END-POINT 100 200 300 50" and sets "SW". With
        /// fewer than six tokens the whole trimmed line is returned and sOUR_PCF_CONN keeps its
        /// incoming value.
        /// </summary>
        public static string TrimPoint_PCF(string st1,ref string sOUR_PCF_CONN)
        {
            string st1_gg = "";
            int i1 = 0;
            int i3 = 0;
            string eL_COORD = "";
            st1_gg = st1.Trim();
            i3 = 0;
            eL_COORD = st1_gg;
            for (i1 = 2; i1 <= st1_gg.Length; i1++)
            {
                 
                // A run of several spaces counts once, because only the space-to-non-space edge
                // increments i3.
                if (StringExtensions.Mid(st1_gg, i1 - 1, 1) == " " && StringExtensions.Mid(st1_gg, i1, 1) != " ") { i3++; }
                if (i3 == 5 && StringExtensions.Mid(st1_gg, i1, 1) != " ")
                {
                    eL_COORD = StringExtensions.Left(st1_gg, i1 - 1).Trim();
                    sOUR_PCF_CONN = StringExtensions.Mid(st1_gg, i1, 2);
                     
                    break;
                }
             }
            return eL_COORD;
        }
        /// <summary>
        /// Token 0 is skipped, tokens 1 to 3 give the coordinates, and token 4, if present, gives
        /// the bore. A flag_COORD other than 0 or 1 leaves x1, y1 and z1 unchanged. The return
        /// value is always 1.
        /// </summary>
        public static int GetCoordinatesFromString_PCF(
          string eL_COORD,
          ref double x1,
          ref double y1,
          ref double z1,
          int flag_COORD,
          ref double pSIZEN,
          string uNITS_BORE)
        {
            int iNDEX = 1;
            string[] strArray = eL_COORD.SplitSpace(1);
            switch (flag_COORD)
            {
                // Example with tokens "P 100 200 300": x1 = -200, y1 = 300, z1 = -100.
                case 0:
                    x1 = strArray[2].ToDouble() * -1.0;
                    y1 = strArray[3].ToDouble();
                    z1 = strArray[1].ToDouble() * -1.0;
                    break;
                // The same tokens give x1 = 100, y1 = 300, z1 = -200.
                case 1:
                    x1 = strArray[1].ToDouble();
                    y1 = strArray[3].ToDouble();
                    z1 = strArray[2].ToDouble() * -1.0;
                    break;
            }
            // The bore needs at least five tokens; otherwise it is set to 0.
            if (strArray.Length - 1 >= 4)
            {
                switch (uNITS_BORE)
                {
                    case "INCH":
                        pSIZEN = strArray[4].ToDouble();
                        break;
                    default:
                        // A non-inch bore is read as an integer and converted through PSizeFromSI
                        // and then PSize_NPS_INCH.
                        pSIZEN = strArray[4].ToInt32().PSizeFromSI().PSize_NPS_INCH();
                        break;
                }
            }
            else
                pSIZEN = 0.0;
            return iNDEX;
        }
        /// <summary>
        /// Pairs each component's node-type 3 and 4 rows (same SOUR_FID and SOUR_COMP_NO) into a
        /// node pair. Where two components share a pair, every row of the one with the higher
        /// SOUR_FID is removed. A second pass does the same with node types 1 and 2 on what the
        /// first pass left.
        /// </summary>
        private void DeleteDuplicateComponets()
        {
            var Eqs_PIPE_SKEY =
                from r in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3)
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4)
                    on new { c1 = r.SOUR_FID, c2 = r.SOUR_COMP_NO } equals new { c1 = r2.SOUR_FID, c2 = r2.SOUR_COMP_NO }
                select new { r.SOUR_FID, NODE1 = r.SOUR_NODE, NODE2 = r2.SOUR_NODE, r.SOUR_COMP_NO };

            var Eqs_EL_SKEY =
                from r in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3)
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4)
                    on new { c1 = r.SOUR_FID, c2 = r.SOUR_COMP_NO } equals new { c1 = r2.SOUR_FID, c2 = r2.SOUR_COMP_NO }
                select new { r.SOUR_FID, NODE1 = r.SOUR_NODE, NODE2 = r2.SOUR_NODE, r.SOUR_COMP_NO };

            // The FID comparison keeps the lowest-FID component in each matching group and stops a
            // component from matching itself.
            var ED1 = Eqs_PIPE_SKEY.Join(Eqs_EL_SKEY, r1 => new { r1.NODE1, r1.NODE2 }, r2 => new { r2.NODE1, r2.NODE2 }, (r1, r2) => new { r1, r2 }).Where(a => a.r1.SOUR_FID < a.r2.SOUR_FID).Select(a => a.r2.SOUR_COMP_NO);

            

            if (ED1.Count() > 0)
            {
                // Materialised before RemoveAll so the set of component numbers is fixed before
                // SOURCE_TBLs changes.
                var del_COMP_NO = ED1.ToList();
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }

            var Eqs_EL_COORD =
                from r in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1)
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2)
                    on new { c1 = r.SOUR_FID, c2 = r.SOUR_COMP_NO } equals new { c1 = r2.SOUR_FID, c2 = r2.SOUR_COMP_NO }
                select new { r.SOUR_FID, NODE1 = r.SOUR_NODE, NODE2 = r2.SOUR_NODE, r.SOUR_COMP_NO };

            var Eqs_FT_COORD =
                from r in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1)
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2)
                    on new { c1 = r.SOUR_FID, c2 = r.SOUR_COMP_NO } equals new { c1 = r2.SOUR_FID, c2 = r2.SOUR_COMP_NO }
                select new { r.SOUR_FID, NODE1 = r.SOUR_NODE, NODE2 = r2.SOUR_NODE, r.SOUR_COMP_NO };

            var ED2 = Eqs_EL_COORD.Join(Eqs_FT_COORD, r1 => new { r1.NODE1, r1.NODE2 }, r2 => new { r2.NODE1, r2.NODE2 }, (r1, r2) => new { r1, r2 }).Where(a => a.r1.SOUR_FID < a.r2.SOUR_FID).Select(a => a.r2.SOUR_COMP_NO);
            if (ED2.Count() > 0)
            {
                var del_COMP_NO = ED2.ToList();
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }
        }
        private List<int> Return_NODES_ELBW_PCF(List<SOURCE_TBL> sOURCE_TBLs)
        {
            var NODES_ELBW = sOURCE_TBLs.Where(r => r.SOUR_CATE.Contains("ELBOW") || r.SOUR_CATE.Contains("BEND") || r.SOUR_CATE.Contains("TRAP-ANGLE"))
                .Where(r => r.SOUR_NODE_TYPE == 3 && r.SOUR_NODE != null)
                .Select(r => r.SOUR_NODE.Value).ToList();

            // Node values of type-3 rows in components that have an SKEY row ending in "EL**" and
            // a type-1 elbow, bend or trap-angle row with connection SW or SC.
            var PIPE_SKEY_ELBW = sOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY") && r.SOUR_CONTENTS.EndsWith("EL**"))
                .Join(sOURCE_TBLs.Where(r => (r.SOUR_CATE.Contains("ELBOW") || r.SOUR_CATE.Contains("BEND") || r.SOUR_CATE.Contains("TRAP-ANGLE")) 
                && r.SOUR_NODE_TYPE == 1 && (r.SOUR_PCF_CONN == "SW" || r.SOUR_PCF_CONN == "SC")), r1 => r1.SOUR_COMP_NO, r2 => r2.SOUR_COMP_NO,
                (r1, r2) => new { r1, r2                })
                .Join(sOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3 && r.SOUR_NODE != null), a => a.r1.SOUR_COMP_NO, r3 => r3.SOUR_COMP_NO, (a, r3) => new { r3.SOUR_NODE })
                .Select(r => r.SOUR_NODE);

            if (PIPE_SKEY_ELBW.Count() > 0)
            {
                // Drops every occurrence of each matching node, including duplicates.
                NODES_ELBW.RemoveAll(r => PIPE_SKEY_ELBW.Contains(r));
            }


            return NODES_ELBW;

        }
    }
}
