/*
 * Brings the piping model's coordinate and element tables into a consistent state before output,
 * working on collections shared across the partial SGen class. One routine rebuilds each node's
 * horizontal direction from element reference vectors. Another groups connected reference segments
 * into parts and flags one start node per part for reference printing. The rest settle a single
 * length unit and convert the X and Z offsets to it, format temperatures and pressures for a given
 * unit system, look up C2 and AP weights in the RB library table, and copy pipe thicknesses from
 * the option table onto elements.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ADODB;
using System.Windows.Media.Converters;

namespace S_Gen
{
    public partial class SGen
    {
        #region S_Gen

        public void TableUpdate_CII_COORDS_COOR_for_COOR_VH()
        {
            // Clears the X and Z of every node's COOR_VH first, so only nodes that receive a
            // vector below keep a nonzero direction; Y is never touched here.
            foreach (CII_COOR_TBL r in CII_COOR_TBLs.Where(r => r.COOR_VH.X != 0 || r.COOR_VH.Z != 0))
            {
                r.COOR_VH.X = 0;
                r.COOR_VH.Z = 0;
            }

            // Union and Distinct collapse identical node and vector tuples, because anonymous
            // types compare by value; one node can still appear with different vectors, and the
            // last one processed wins.
            var query = CII_EL_TBLs.Where(r => r.EL_REF_VX != 0 || r.EL_REF_VX != 0)
                .Select(r => new { COOR = r.EL_FROM, VX = r.EL_REF_VX, VY = r.EL_REF_VY, VZ = r.EL_REF_VZ })
                .Union(
                    CII_EL_TBLs.Where(r => r.EL_REF_VX != 0 || r.EL_REF_VZ != 0)
                    .Select(r => new { COOR = r.EL_FROM, VX = r.EL_REF_VX, VY = r.EL_REF_VY, VZ = r.EL_REF_VZ })
                )
                .Distinct();

            foreach (var r2 in query)
            {
                // Only the first coordinate row with the element's FROM node is updated, and nodes
                // with no coordinate row are skipped.
                CII_COOR_TBL r1 = CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == r2.COOR);
                if (r1 != null)
                {
                    r1.COOR_VH.X = r2.VX;
                    r1.COOR_VH.Z = r2.VZ;
                    r1.COOR_VH.Normalize();
                }
            }
        }

        /// <summary>
        /// Flags nodes whose COOR_REF_PRINT should be 1, one per segment part; CAEPIPE sources are
        /// left untouched, even their flags.
        /// </summary>
        public void TableUpdate_CII_COORDS_COOR_REF_PRINT(SGenRunModes sGenRunMode)
        {
            if (SourceFileType == FileTypes.CAEPIPE)
                return;

            int SEGM_PART = 0;
            int COUNT = 0;
            List<REF_SEGM_TBL> REF_SEGM_TBLs1 = REF_SEGM_TBLs;

            // Both PCF run modes work on PCF_SEGM_TBLs, and every other mode uses REF_SEGM_TBLs.
            if (sGenRunMode == SGenRunModes.PCC_PCF || sGenRunMode == SGenRunModes.PCC_CII_HTML_PCF)
            {
                REF_SEGM_TBLs1 = PCF_SEGM_TBLs;
            }

            foreach (CII_COOR_TBL r in CII_COOR_TBLs.Select(r => r))
            {
                r.COOR_REF_PRINT = 0;
            }

            // Rebuilds SEGM_PART by flood fill. A COUNT of 0 means the last pass added nothing, so
            // a new part is seeded with the lowest SEGM_SORT unassigned segment. A positive COUNT
            // keeps the current part growing from a fresh query. The loop stops once no available
            // non-equipment segment is left with part 0.
            if (SourceFileType != FileTypes.DataBase && SourceFileType != FileTypes.CAEPIPE
                && config_SGen.CHKCUTOFF2.ToBool())
            {
                foreach (REF_SEGM_TBL r in REF_SEGM_TBLs1.Select(r => r))
                {
                    r.SEGM_PART = 0;
                }

                SEGM_PART = 0;

                do
                {
                    if (COUNT == 0)
                    {
                        REF_SEGM_TBL first = REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == 0)
                            .OrderBy(r => r.SEGM_SORT).FirstOrDefault();

                        if (first != null)
                        {
                            SEGM_PART += 1;
                            first.SEGM_PART = SEGM_PART;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // After any member adds segments the foreach breaks, so the newly added
                    // members are seen on the next pass; COUNT is reset per member, so reaching
                    // the end with 0 means the part is complete.
                    foreach (REF_SEGM_TBL r1 in REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == SEGM_PART)
                        .OrderBy(r => r.SEGM_SORT))
                    {
                        COUNT = 0;

                        // Equipment segments are not excluded here, so they can join a part
                        // through a connection even though they never seed one.
                        foreach (REF_SEGM_TBL r in REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL && r.SEGM_PART == 0
                            && r.SEGM_ID != r1.SEGM_ID && REF_SEGM_TBL.IsConnected(r1.SEGM_MEMO, r.SEGM_MEMO)))
                        {
                            COUNT += 1;
                            r.SEGM_PART = r1.SEGM_PART;
                        }

                        // Header types 9 and 19 also join when the member's memo holds their start
                        // node plus one between dashes; for example, a start node of 4 matches a
                        // memo containing "-5-".
                        foreach (REF_SEGM_TBL r in REF_SEGM_TBLs1.Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19) && r.SEGM_REF_AVAIL && r.SEGM_PART == 0
                            && r.SEGM_ID != r1.SEGM_ID && r1.SEGM_MEMO.Contains("-" + (r.SEGM_SNODE + 1).ToString() + "-")))
                        {
                            COUNT += 1;
                            r.SEGM_PART = r1.SEGM_PART;
                        }

                        if (COUNT > 0)
                        {
                            break;
                        }
                    }

                } while (REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == 0).Count() > 0);
            }

            // DataBase sources skip the regrouping above and use the SEGM_PART values already
            // stored. The element with the smallest EL_ID in each part marks its FROM node, and
            // First throws if that element or its coordinate row is missing.
            if (SourceFileType == FileTypes.DataBase)
            {
                var query1 = CII_EL_TBLs.Join(REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL),
                    r1 => r1.EL_REF_SEGNO,
                    r2 => r2.SEGM_ID,
                    (r1, r2) => new { EL_ID = r1.EL_ID, SEGM_PART = r2.SEGM_PART }
                    )
                    .GroupBy(r => r.SEGM_PART)
                    .Select(gr => new { SEGM_PART = gr.Key, EL_ID = gr.Min(x => x.EL_ID) })
                    .OrderBy(r => r.EL_ID);

                foreach (var r2 in query1)
                {
                    CII_EL_TBL r2_1 = CII_EL_TBLs.First(r => r.EL_ID == r2.EL_ID);

                    CII_COOR_TBL r1 = CII_COOR_TBLs.First(r => r.COOR_NODE == r2_1.EL_FROM);

                    r1.COOR_REF_PRINT = 1;
                }
            }
            else
            {
                // Takes each part's smallest SEGM_SORT and joins back on SEGM_SORT to get its
                // start node. The join is not limited to the same part, so every available segment
                // sharing that sort value also marks its start node.
                var query1 = REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_PART).Select(g => new { SEGM_PART = g.Key, MIN_SORT = g.Min(r => r.SEGM_SORT) });

                var query = query1
                    .Join(REF_SEGM_TBLs1.Where(r => r.SEGM_REF_AVAIL),
                        r1 => r1.MIN_SORT,
                        r2 => r2.SEGM_SORT,
                        (r1, r2) => new { SEGM_SNODE = r2.SEGM_SNODE }
                    );

                foreach (var r2 in query)
                {
                    IEnumerable<CII_COOR_TBL> queryCOOR_TBL = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2.SEGM_SNODE);
                    foreach (CII_COOR_TBL r1 in queryCOOR_TBL)
                    {
                        r1.COOR_REF_PRINT = 1;
                    }
                }
            }
        }

        public void Read_OffSet_And_Unit(ref double oS_X, ref double oS_Z, ref string cOOR_UNIT_L)
        {
            string OS_X = "";
            string OS_Z = "";
            string OFFSET_UNIT = "";

            #region Read_OffSet_And_Unit

            if (OS_X.InStr("INCH") != 0)
            {
                OFFSET_UNIT = "INCH";
            }
            else
            {
                OFFSET_UNIT = "MM";
            }

            oS_X = Convert.ToDouble(OS_X.Replace(OFFSET_UNIT, ""));
            oS_Z = Convert.ToDouble(OS_Z.Replace(OFFSET_UNIT, ""));

            #endregion

            #region Update CII_EL_TBL_CII_COOR_TBL_COOR_UNIT_L

            // Picks the most frequent COOR_UNIT_L. On a tie, the group first seen in the table
            // wins, because GroupBy keeps first-occurrence order and OrderByDescending is stable.
            // With no coordinates, cOOR_UNIT_L keeps the caller's value.
            var query = CII_COOR_TBLs.GroupBy(r => r.COOR_UNIT_L).Select(g => new { COOR_UNIT_L = g.Key, COUNT = g.Count() })
                .OrderByDescending(g => g.COUNT);

            if (query.Count() > 0)
            {
                var r1 = query.FirstOrDefault();
                cOOR_UNIT_L = r1.COOR_UNIT_L;

                if (query.Count() > 1)
                {
                    foreach(var r in CII_COOR_TBLs.Where(r => r.COOR_UNIT_L != r1.COOR_UNIT_L))
                    {
                        r.COOR_UNIT_L = r1.COOR_UNIT_L;
                    }
                }
            }

            #endregion

            #region Unit Change

            // Converts offsets only when their unit differs from the coordinate unit, using 25.4
            // mm per inch; for example, 50.8 MM becomes 2 INCH.
            if (OFFSET_UNIT.ToUpper() == "MM" && cOOR_UNIT_L.ToUpper() == "INCH")
            {
                oS_X = oS_X / 25.4;// INCH
                oS_Z = oS_Z / 25.4;// INCH
            }
            else if (OFFSET_UNIT.ToUpper() == "INCH" & cOOR_UNIT_L.ToUpper() == "MM")
            {
                oS_X = oS_X * 25.4;// MM
                oS_Z = oS_Z * 25.4;// MM
            }

            #endregion
        }


        /// <summary>
        /// SI unit systems turn deg F into whole deg C, for example 212 becomes "100". Other
        /// systems turn deg C into whole deg F, for example 100 becomes "212". Any other pairing
        /// returns the value unrounded.
        /// </summary>
        public static string ShowTemp(double val, string unitFrom, string cII_UNIT)
        {
            switch (cII_UNIT)
            {
                case "SI-KPA":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                    switch (unitFrom)
                    {
                        case "deg F":
                            return ((val - 32) * 5 / 9).ToString("0");
                    }
                    break;
                default:
                    switch (unitFrom)
                    {
                        case "deg C":
                            return (val * 9 / 5 + 32).ToString("0");
                    }
                    break;
            }

            return val.ToString();
        }

        /// <summary>
        /// SI-KPA and unknown systems print whole numbers, while SI-MPA, SI-BAR and SI-KG print two
        /// decimals, so 1.234 shows as "1.23".
        /// </summary>
        public static string ShowPress(double val, string cII_UNIT)
        {
            switch (cII_UNIT)
            {
                case "SI-KPA":
                    return val.ToString("0");
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                    return val.ToString("0.00");
                default:
                    return val.ToString("0");
            }
        }

        /// <summary>
        /// Both weights are reset to 0 and stay 0 when nothing matches all four keys. If several
        /// rows share a category, the last one in table order sets the weight.
        /// </summary>
        public void FindC2nAP_WGT(string rB_TAG, string rB_CONN, string rB_PSIZE, int rB_RATI, ref double wGT_C2, ref double wGT_AP)
        {
            wGT_C2 = 0;
            wGT_AP = 0;

            var query = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == rB_TAG && r.RB_CONN == rB_CONN && r.RB_PSIZE == rB_PSIZE && r.RB_RATI == rB_RATI);

            foreach (DB_RB_TBL r1 in query)
            {
                if (r1.RB_CATE == "C2")
                {
                    wGT_C2 = r1.RB_WGT;
                }
                else if (r1.RB_CATE == "AP")
                {
                    wGT_AP = r1.RB_WGT;
                }
            }
        }

        public void Update_CII_EL_TBL_EL_THK()
        {
            var query = OPT_PIPE_TBLs.Select(r => r);

            foreach (OPT_PIPE_TBL r1 in query)
            {
                // Option rows without a line number apply only to elements that also have none,
                // matched on spec and size. Rows with a line number must also match line number
                // and area. Later option rows overwrite EL_THK set by earlier ones.
                if (r1.PIPE_LINENO == null)
                {
                    foreach (CII_EL_TBL r in CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC == r1.PIPE_PIPESPEC
                        && r.EL_REF_PSIZE == r1.PIPE_PSIZE && r.EL_REF_LINENO == null))
                    {
                        r.EL_THK = r1.PIPE_PTHK;
                    }
                }
                else
                {
                    foreach (CII_EL_TBL r in CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC == r1.PIPE_PIPESPEC
                        && r.EL_REF_PSIZE == r1.PIPE_PSIZE && r.EL_REF_LINENO == r1.PIPE_LINENO && r.EL_REF_AREA == r1.PIPE_AREA))
                    {
                        r.EL_THK = r1.PIPE_PTHK;
                    }
                }
            }
        }

        #endregion

    }
}
