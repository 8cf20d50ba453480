/*
 * Reads restraint rows out of a marker-sectioned text block, maps direction names or codes to unit
 * vectors, resizes slip-on flange rigids to their library length, and tests whether a point lies
 * near an elbow or reducer of the same size. Most members read or change tables shared across the
 * partial class, such as ORI_REST_TBLs, the CII_ coordinate, element and rigid tables, BendNodes
 * and ReducerNodes. The flange update moves node coordinates and element deltas in place, so later
 * readers of those tables see the shifted geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        public void TableFill_ORI_REST_TBL_PerString(string strData)
        {
            // The table is cleared before the empty-input check, so an empty string leaves it
            // empty rather than keeping old rows.
            ORI_REST_TBLs.Clear();
            if (strData == "")
                return;
            string strBlock;
            List<string> lineData = new List<string>() { };
            List<int> noEquals = new List<int>() { };
            List<string> strTags = new List<string>() { };
            int countA, rowStart;

            // A literal backslash-t in the input becomes a real tab, because the tag and type
            // lists below are split on tabs.
            lineData = strData.Replace(@"\t", "\t").Split2("\r\n").ToList();
            for (countA = 0; countA < lineData.Count; countA++)
            {
                // Lines starting with four asterisks are section headers; their indexes bound the
                // data rows of each section.
                if (lineData[countA].Left(4) == "****")
                    noEquals.Add(countA);
            }

            // A section is read only when another header follows it, so rows after the last header
            // are ignored.
            for (countA = 0; countA < noEquals.Count - 1; countA++)
            {
                switch (lineData[noEquals[countA]])
                {
                    case "****ORI_REST_TBL":
                        {
                            rowStart = noEquals[countA] + 1;
                            while (rowStart < noEquals[countA + 1])
                            {
                                strBlock = lineData[rowStart];
                                // Fields are separated by semicolons, and the first six are
                                // required. Fields 6 to 9 fall back to 0 when absent. The types
                                // are sorted as strings before conversion, so "2\t10" yields [10,
                                // 2].
                                strTags = strBlock.Split(';').ToList();
                                ORI_REST_TBLs.Add(new ORI_REST_TBL()
                                {
                                    REST_NODE = strTags[0].ToInt32(),
                                    REST_X = strTags[1].ToDouble(),
                                    REST_Y = strTags[2].ToDouble(),
                                    REST_Z = strTags[3].ToDouble(),
                                    REST_TAGs = strTags[4].Split2("\t").OrderBy(r => r).ToList(),
                                    REST_TYPEs = strTags[5].Split2("\t").OrderBy(r => r).Select(r => r.ToInt32()).ToList(),
                                    REST_PSIZEN = strTags.Count > 6 ? strTags[6].ToDouble() : 0,
                                    REST_EL_VX = strTags.Count > 7 ? strTags[7].ToDouble() : 0,
                                    REST_EL_VY = strTags.Count > 8 ? strTags[8].ToDouble() : 0,
                                    REST_EL_VZ = strTags.Count > 9 ? strTags[9].ToDouble() : 0
                                });

                                rowStart++;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a direction name or one of its two numeric codes to an axis vector. With "-X" NORTH
        /// is (-1,0,0), EAST (0,0,-1) and WEST (0,0,1). Otherwise NORTH is (0,0,-1), EAST (1,0,0)
        /// and WEST (-1,0,0). UP and DOWN are the same in both cases. Any other string returns the
        /// opposite of NORTH.
        /// </summary>
        public static Vector3D GetVectorDummmy_M(string north_Dir, string sOUR_DIR)
        {
            if (north_Dir == "-X")
            {
                switch (sOUR_DIR)
                {
                    case "NORTH":
                    case "102":
                    case "1102": return new Vector3D(-1, 0, 0);
                    case "EAST":
                    case "302":
                    case "1302": return new Vector3D(0, 0, -1);
                    case "WEST":
                    case "402":
                    case "1402": return new Vector3D(0, 0, 1);
                    case "UP":
                    case "502":
                    case "1502": return new Vector3D(0, 1, 0);
                    case "DOWN":
                    case "602":
                    case "1602": return new Vector3D(0, -1, 0);
                    default: return new Vector3D(1, 0, 0);
                }
            }
            else
            {
                switch (sOUR_DIR)
                {
                    case "NORTH":
                    case "102":
                    case "1102": return new Vector3D(0, 0, -1);
                    case "EAST":
                    case "302":
                    case "1302": return new Vector3D(1, 0, 0);
                    case "WEST":
                    case "402":
                    case "1402": return new Vector3D(-1, 0, 0);
                    case "UP":
                    case "502":
                    case "1502": return new Vector3D(0, 1, 0);
                    case "DOWN":
                    case "602":
                    case "1602": return new Vector3D(0, -1, 0);
                    default: return new Vector3D(0, 0, 1);
                }
            }

        }

        /// <summary>
        /// For each slip-on flange rigid with a matching library row, sets its length to RB_REF2
        /// and gives the difference to the one neighbouring element, so the combined length of the
        /// two is kept.
        /// </summary>
        public void TableUpdate_for_SlipOn_Flanges()
        {
            // Library lengths are taken as millimetres and divided by 25.4 when the model uses
            // inches.
            double fac = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 / 25.4 : 1;
            // The library row is matched on both pipe size and rating, and only library rows with
            // RB_REF2 set take part.
            foreach (var tp1a in from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "SO")
                                 join r2 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO > 0) on r1.RIGI_ID equals r2.EL_RBAUX
                                 join r3 in LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2.HasValue) on new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI } equals new { RIGI_REF_PSIZE = r3.RB_PSIZE, RIGI_REF_RATI = r3.RB_RATI }
                                 select new { r1.RIGI_ID, r1.RIGI_REF_NODE, r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI, r2.EL_FROM, r2.EL_TO, r2.EL_REF_RBL, r2.EL_ID, r2.EL_DX, r2.EL_DY, r2.EL_DZ, r3.RB_REF1, r3.RB_REF2 })
            {
                int nODE_W = 0;
                double x = fac * tp1a.RB_REF2.Value;
                CII_EL_TBL cII_EL_TBL_W = CII_EL_TBLs.First(tp1d => tp1d.EL_ID == tp1a.EL_ID);
                double y0 = MyFunctions.Len(cII_EL_TBL_W.EL_DX, cII_EL_TBL_W.EL_DY, cII_EL_TBL_W.EL_DZ);
                // The far end of the flange element, away from the rigid's own node, is the node
                // that gets moved.
                if (tp1a.RIGI_REF_NODE == tp1a.EL_FROM)
                    nODE_W = tp1a.EL_TO;
                else
                    nODE_W = tp1a.EL_FROM;
                var tp1f = CII_EL_TBLs.Where(tp1g => tp1g.EL_ID != tp1a.EL_ID && (tp1g.EL_FROM == nODE_W || tp1g.EL_TO == nODE_W) && !(tp1g.EL_BENDAUX + tp1g.EL_ID == 0));
                // The flange is left alone unless exactly one other element meets that node. Rows
                // whose EL_BENDAUX plus EL_ID equals zero are not counted.
                if (tp1f.Count() != 1)
                    continue;
                var r1_2 = tp1f.First();
                double y1 = MyFunctions.Len(r1_2.EL_DX, r1_2.EL_DY, r1_2.EL_DZ);
                // The new flange length must fit in the two elements together. For example, with
                // y0 = 100 and y1 = 400, x = 150 leaves 350 for the neighbour, while x = 600 skips
                // the flange.
                if (x > y0 + y1)
                    continue;
                // When the neighbour ends at the moved node, its start stays fixed and the node is
                // placed (y0+y1-x) along the neighbour's direction from it. Otherwise the node is
                // placed the same distance back from the neighbour's end.
                if (r1_2.EL_TO == nODE_W)
                {
                    CII_COOR_TBL cII_COOR_TBL0 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_2.EL_FROM).First();
                    CII_COOR_TBL cII_COOR_TBL1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE_W).First();
                    cII_COOR_TBL1.COOR_X = cII_COOR_TBL0.COOR_X + (y0 + y1 - x) * r1_2.EL_REF_VX;
                    cII_COOR_TBL1.COOR_Y = cII_COOR_TBL0.COOR_Y + (y0 + y1 - x) * r1_2.EL_REF_VY;
                    cII_COOR_TBL1.COOR_Z = cII_COOR_TBL0.COOR_Z + (y0 + y1 - x) * r1_2.EL_REF_VZ;
                }
                else
                {
                    CII_COOR_TBL cII_COOR_TBL0 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_2.EL_TO).First();
                    CII_COOR_TBL cII_COOR_TBL1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE_W).First();
                    cII_COOR_TBL1.COOR_X = cII_COOR_TBL0.COOR_X - (y0 + y1 - x) * r1_2.EL_REF_VX;
                    cII_COOR_TBL1.COOR_Y = cII_COOR_TBL0.COOR_Y - (y0 + y1 - x) * r1_2.EL_REF_VY;
                    cII_COOR_TBL1.COOR_Z = cII_COOR_TBL0.COOR_Z - (y0 + y1 - x) * r1_2.EL_REF_VZ;
                }
                // The flange and neighbour deltas are rebuilt from their EL_REF_V direction values
                // scaled by the new lengths, so they agree with the moved node.
                cII_EL_TBL_W.EL_DX = x * cII_EL_TBL_W.EL_REF_VX;
                cII_EL_TBL_W.EL_DY = x * cII_EL_TBL_W.EL_REF_VY;
                cII_EL_TBL_W.EL_DZ = x * cII_EL_TBL_W.EL_REF_VZ;
                cII_EL_TBL_W.EL_REF_RBL = x;
                r1_2.EL_DX = (y0 + y1 - x) * r1_2.EL_REF_VX;
                r1_2.EL_DY = (y0 + y1 - x) * r1_2.EL_REF_VY;
                r1_2.EL_DZ = (y0 + y1 - x) * r1_2.EL_REF_VZ;
                // The rigid row keeps the same new length as its element's EL_REF_RBL.
                var cII_RIGID_TBL_W = CII_RIGID_TBLs.Where(tp1d => tp1d.RIGI_ID == tp1a.RIGI_ID).First();
                cII_RIGID_TBL_W.RIGI_REF_RBL = x;
            }
        }

        /// <summary>
        /// The search radius is min(12m, max(4m, 0.5m·size)), with m as mulitply. For m = 1, size
        /// 10 gives 5, size 4 gives 4, and size 30 is capped at 12.
        /// </summary>
        public bool GetMatchingElbowPerSizenCoordinates(CII_COOR_TBL cII_COOR_TBL, Vector3D v1, Vector3D v2, double mulitply)
        {
            bool rgNO = false;
            var rs1_1 = this.CII_COOR_TBLs.Where(r => this.BendNodes.Contains(r.COOR_NODE)).Where(r1 => r1.COOR_REF_PSIZEN == cII_COOR_TBL.COOR_REF_PSIZEN && MyFunctions.Dis(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, cII_COOR_TBL.COOR_X, cII_COOR_TBL.COOR_Y, cII_COOR_TBL.COOR_Z) < Math.Min(12 * mulitply, Math.Max(4 * mulitply, 0.5 * mulitply * r1.COOR_REF_PSIZEN))).FirstOrDefault();
            bool rgNO2 = rs1_1 != null;
            // Any bend node of the same size inside the radius counts as a match, whatever v1 and
            // v2 are.
            if (rgNO2) { rgNO = true; return rgNO; }
            // Only sizes up to 3 fall back to finding a direction change between a non-bend
            // element and the next element in EL_REF_SORT order.
            if (cII_COOR_TBL.COOR_REF_PSIZEN <= 3)
            {
                // A change counts when the absolute dot product of the two directions is below
                // 0.8, roughly a turn of more than 37 degrees.
                var rs1_21 = from r1 in this.CII_COOR_TBLs.Where(r => r.COOR_REF_PSIZEN == cII_COOR_TBL.COOR_REF_PSIZEN).Join(this.CII_EL_TBLs.Where(r => r.EL_BENDAUX == 0), r1 => r1.COOR_NODE, r2 => r2.EL_FROM, (r1, r2) => new { r1, r2 })
                             join r3 in this.CII_EL_TBLs on r1.r2.EL_REF_SORT + 1 equals r3.EL_REF_SORT
                             let y = new { r1, r3 }
                             where MyFunctions.Dis(y.r1.r1.COOR_X, y.r1.r1.COOR_Y, y.r1.r1.COOR_Z, cII_COOR_TBL.COOR_X, cII_COOR_TBL.COOR_Y, cII_COOR_TBL.COOR_Z) < Math.Min(12 * mulitply, Math.Max(4 * mulitply, 0.5 * mulitply * y.r1.r1.COOR_REF_PSIZEN)) && Math.Abs(y.r1.r2.EL_REF_VX * y.r3.EL_REF_VX + y.r1.r2.EL_REF_VY * y.r3.EL_REF_VY + y.r1.r2.EL_REF_VZ * y.r3.EL_REF_VZ) < 0.8
                             select new { x5 = new Vector3D(y.r1.r2.EL_REF_VX, y.r1.r2.EL_REF_VY, y.r1.r2.EL_REF_VZ), x6 = new Vector3D(y.r3.EL_REF_VX, y.r3.EL_REF_VY, y.r3.EL_REF_VZ) };
                // Only the first candidate found is tested against v1 and v2; later candidates are
                // never checked.
                var rs1_2 = rs1_21.FirstOrDefault(
                    );

                if (rs1_2 != null)
                {
                    // A match needs v1 along the incoming direction and v2 along the outgoing one,
                    // or the reverse path with v1 opposite the outgoing and v2 opposite the
                    // incoming, each within a dot product of 0.99.
                    if ((Vector3D.DotProduct(v1, rs1_2.x5) > 0.99 && Vector3D.DotProduct(v2, rs1_2.x6) > 0.99) || (Vector3D.DotProduct(v1, rs1_2.x6) < -0.99 && Vector3D.DotProduct(v2, rs1_2.x5) < -0.99))
                    {
                        rgNO = true;
                    }
                }
            }

            return rgNO;
        }

        /// <summary>
        /// Uses the same size-dependent radius as the elbow check and takes the first reducer node
        /// found inside it.
        /// </summary>
        public bool GetMatchingReducerPerSizenCoordinates(CII_COOR_TBL cII_COOR_TBL, double mulitply)
        {
            bool rgNO = false;
            var rs1_1 = this.CII_COOR_TBLs.Where(r => this.ReducerNodes.Contains(r.COOR_NODE)).Where(r1 => r1.COOR_REF_PSIZEN == cII_COOR_TBL.COOR_REF_PSIZEN && MyFunctions.Dis(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, cII_COOR_TBL.COOR_X, cII_COOR_TBL.COOR_Y, cII_COOR_TBL.COOR_Z) < Math.Min(12 * mulitply, Math.Max(4 * mulitply, 0.5 * mulitply * r1.COOR_REF_PSIZEN))).FirstOrDefault();
            if (rs1_1 != null)
            {
                // The two COOR_VH axes must be within about 53 degrees of parallel, in either
                // sense, because the absolute dot product is compared.
                if (Math.Abs(Vector3D.DotProduct(cII_COOR_TBL.COOR_VH, rs1_1.COOR_VH)) > 0.6)
                {
                    rgNO = true;
                }
            }
            return rgNO;
        }

        /// <summary>
        /// Widens the given list with every element whose EL_REF_SORT lies strictly between the
        /// segment's lowest and highest sort values. Elements from other segments in that range are
        /// included. Min throws when the list has no element of that segment.
        /// </summary>
        public void AddMiddleELIDsForASegment(int sEGNO, List<CII_EL_TBL> cII_EL_TBLs)
        {
            int minSort = cII_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGNO).Min(r => r.EL_REF_SORT);
            int maxSort = cII_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGNO).Max(r => r.EL_REF_SORT);
            var rs1_1A = from r in this.CII_EL_TBLs.Where(r => !cII_EL_TBLs.Contains(r) && r.EL_REF_SORT > minSort && r.EL_REF_SORT < maxSort)
                         select r.EL_ID;
            if (rs1_1A.Count() > 0)
            {
                cII_EL_TBLs.AddRange(this.CII_EL_TBLs.Where(r => rs1_1A.Contains(r.EL_ID)));
            }
        }
    }
}
