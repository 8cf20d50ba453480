/*
 * Splits pipe elements longer than a maximum length into equal segments, adding element rows and
 * intermediate node coordinates to the shared CII tables. The limit is parsed from text with a
 * unit suffix and converted to model units. Candidate elements are joined with bend data at both
 * ends and with the coordinates of their from node. Bend lengths at either end can lower the
 * segment count, and the original element row is reused as the last segment.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        public void TableUpdate_to_Split_Element(string uNITS_CO_ORDS , string sPLITEL)
        {
            // Converts millimetres to model units: INCH models scale by 1/25.4, and any other unit
            // text treats coordinates as millimetres.
            var _toMM = uNITS_CO_ORDS == "INCH" ? 1 / 25.4 : 1;

            double maxEL = 3100 * _toMM;    //Default 3.1 meter

            int newNode = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            int newFrom = CII_EL_TBLs.Max(r => r.EL_ID);
            // New component numbers are counted down from the smallest existing one. If that is
            // -3, new elements get -4, -5 and so on; if none is negative, the first new one gets
            // -1.
            int refComp_No = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));

            var num = 0;

            sPLITEL = sPLITEL.ToUpper().Trim();
            if (sPLITEL.EndsWith(".")) sPLITEL = sPLITEL.Left(sPLITEL.Length - 1);

            // MM must be tested before M because "MM" also ends with M. Text with no recognized
            // suffix keeps the 3.1 m default.
            if (sPLITEL.ToUpper().EndsWith("MM")) maxEL = sPLITEL.Val() * _toMM;
            else if (sPLITEL.ToUpper().EndsWith("M") || sPLITEL.ToUpper().EndsWith("METER") || sPLITEL.ToUpper().EndsWith("METERS")) maxEL = sPLITEL.Val() * 1000 * _toMM;
            else if (sPLITEL.ToUpper().EndsWith("INCH") || sPLITEL.ToUpper().EndsWith("IN")) maxEL = sPLITEL.Val() * 25.4 * _toMM;
            else if (sPLITEL.ToUpper().EndsWith("FT") || sPLITEL.ToUpper().EndsWith("FEET")) maxEL = sPLITEL.Val() * 12 * 25.4 * _toMM;

            // The bend tables are left-joined, so a missing bend gives zeros. The coordinate join
            // is an inner join, so elements whose from node has no coordinate row are not split.
            var pairs = from r1 in (CII_EL_TBLs.Where(r => r.EL_LEN > maxEL && r.EL_REDAUX == 0 && r.EL_RBAUX == 0))
                        join r2 in CII_BEND_TBLs on r1.EL_FROM equals r2.BEND_REF_NODE into r2D
                        from r2 in r2D.DefaultIfEmpty()
                        join r3 in CII_BEND_TBLs on r1.EL_TO equals r3.BEND_REF_NODE into r3D
                        from r3 in r3D.DefaultIfEmpty()
                        join r4 in CII_COOR_TBLs on r1.EL_FROM equals r4.COOR_NODE
                        select new
                        {
                            r1,
                            BEND_R_FROM = r2 != null ? r2.BEND_R : 0,
                            BEND_DEG_FROM = r2 != null ? r2.BEND_DEG : 0,
                            BEND_R_TO = r3 != null ? r3.BEND_R : 0,
                            BEND_DEG_TO = r3 != null ? r3.BEND_DEG : 0,
                            r4.COOR_REF_PSIZEN,
                            r4.COOR_X,
                            r4.COOR_Y,
                            r4.COOR_Z,
                            r4.COOR_FID,
                        };

            // ToList materializes the query before the loop adds rows to CII_EL_TBLs and
            // CII_COOR_TBLs, which the query reads. Enumerating lazily would see those lists
            // change mid-loop.
            foreach (var r in pairs.ToList())
            {
                // The 1.01 factor gives a 1% tolerance. With maxEL 3100, a length of 7000 gives 3
                // segments of 2333.3, 6200 gives 2 segments of 3100, and 3120 gives 1, so it is
                // not split.
                var num2 = (int)(r.r1.EL_LEN / (maxEL * 1.01)) + 1;   //Total split.
                double elen_New = r.r1.EL_LEN / num2;        //New element length.



                var bendLen = 0.0;
                if (r.BEND_DEG_FROM > 0) bendLen = CII_BEND_TBL.Get_Bend_Len(r.BEND_R_FROM, r.BEND_DEG_FROM);
                if (r.BEND_DEG_TO > 0) bendLen = Math.Max(bendLen, CII_BEND_TBL.Get_Bend_Len(r.BEND_R_TO, r.BEND_DEG_TO));
                // Example: 7000 in 3 segments of 2333 with a bend length of 3000 tries 2 segments.
                // Since 3500 ≥ 3000, 2 segments are used.
                if (elen_New < bendLen)
                {
                    num = num2 - 1;
                    //Find how many segments the element can be divided into with each segment not shorter than the bend length
                    for (; num >= 1; num--)
                    {
                        if (r.r1.EL_LEN / num >= bendLen)
                        {
                            num2 = num;
                            elen_New = r.r1.EL_LEN / num2;
                            break;
                        }
                    }
                }
                if (num2 == 1) { }  //Can not split
                else   //Can split
                {
                    var last_from = r.r1.EL_FROM;
                    // Creates num2-1 leading segments chained from the original from node. Each
                    // ends at a new node numbered 10 above the previous one, for example 260 and
                    // 270 after a maximum node of 250.
                    for (num = 0; num < num2 - 1; num++)
                    {
                        refComp_No--; newFrom++; newNode = newNode + 10;
                        CII_EL_TBLs.Add(new CII_EL_TBL());
                        var elNew = CII_EL_TBLs.Last(); CII_EL_TBL.CopyFieldValues(r.r1, elNew);

                        elNew.EL_ID = newFrom;
                        elNew.EL_FROM = last_from;
                        elNew.EL_TO = newNode;
                        elNew.EL_DX = elen_New * r.r1.EL_REF_VX;
                        elNew.EL_DY = elen_New * r.r1.EL_REF_VY;
                        elNew.EL_DZ = elen_New * r.r1.EL_REF_VZ;
                        elNew.EL_REF_CLASS = "PIPE";
                        elNew.EL_REF_COMP_NO = refComp_No;
                        elNew.EL_REF_BRAN = 0;
                        // Only the first new segment, which starts at the original from node, can
                        // keep a branch flag, and CheckIfBranch recomputes it. The other segments
                        // get 0.
                        if (r.r1.EL_REF_BRAN == 1 && elNew.EL_FROM == r.r1.EL_FROM)
                        {
                            elNew.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, elNew.EL_FROM
                                                        , elNew.EL_REF_VX, elNew.EL_REF_VY, elNew.EL_REF_VZ);
                        }

                        elNew.EL_BENDAUX = 0;



                        last_from = newNode;

                        CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = newNode, COOR_FID = r.COOR_FID });
                        var csNew = CII_COOR_TBLs.Last();
                        // The new node lies (num+1) segment lengths from the original from node,
                        // along the element's reference direction components.
                        csNew.COOR_X = r.COOR_X + (num + 1) * elen_New * r.r1.EL_REF_VX;
                        csNew.COOR_Y = r.COOR_Y + (num + 1) * elen_New * r.r1.EL_REF_VY;
                        csNew.COOR_Z = r.COOR_Z + (num + 1) * elen_New * r.r1.EL_REF_VZ;
                        csNew.COOR_REF_PSIZEN = r.COOR_REF_PSIZEN;
                    }

                    // The original row becomes the final segment, running from the last new node
                    // to its own to node. It keeps its ID and its to-end data.
                    r.r1.EL_FROM = newNode;
                    r.r1.EL_DX = elen_New * r.r1.EL_REF_VX;
                    r.r1.EL_DY = elen_New * r.r1.EL_REF_VY;
                    r.r1.EL_DZ = elen_New * r.r1.EL_REF_VZ;
                    if (r.r1.EL_REF_BRAN == 1)
                    {
                        r.r1.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, r.r1.EL_TO
                                                   , r.r1.EL_REF_VX, r.r1.EL_REF_VY, r.r1.EL_REF_VZ);
                    }
                }
            }
        }
    }
}
