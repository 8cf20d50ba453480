/*
 * Repeatedly pairs nearby segment ends in the PCF segment table and merges each pair into one
 * segment. It also converts a segment's element diameters and lengths into a volume figure. The
 * merge method reads PCF_SEGM_TBLs and PCF_COOR_TBLs, rebuilds its candidate list after each batch
 * of merges, and hands the work to Segment_Reverse_C2PCF and Segment_Merge_C2PCF. Those two calls
 * and the rebuild depend on each other: each merge changes the tables, so the candidate list is
 * built again before another pair is used.
 */
using System;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Keeps merging until a rebuilt candidate query finds no pair of ends close enough to
        /// join.
        /// </summary>
        private void Segments_SEGM_MERGE2_C2PCF()
        {
            int iSEGMID1 = 0;
            int iSEGMID2 = 0;
            int iANC = 0;
            double XX = 0, YY = 0, ZZ = 0;

            // Holds the IDs merged in the current pass, dash-delimited (for example "-3-7-5-9-"),
            // so that no segment is used twice before the query is rebuilt.
            string strSEGMIDs = "";
            int iUNIT_CII = 0;

            // A unit flag of 0 selects the mm tolerance factor in the distance test below; every
            // other unit selects the 0.5 factor.
            if (COOR_UNIT_L == Unit_Ls.mm)
                iUNIT_CII = 0;
            else
                iUNIT_CII = 1;

            // iANC is set from the candidate count, so the loop runs again whenever the last query
            // returned any pair.
            do
            {
                // Lists every segment end of type 0 (DIR_FLAG1 0) and every start of type 0
                // (DIR_FLAG1 1), each with its node, size and vector.
                var rs2_1 =
                    (from r1 in PCF_SEGM_TBLs
                     where r1.SEGM_ETYPE == 0
                     select new
                     {
                         DIR_FLAG1 = 0,
                         SEGMID1 = r1.SEGM_ID,
                         NODE1 = r1.SEGM_ENODE,
                         SEGM_SIZE1 = r1.SEGM_EPSIZE,
                         SEGM_V1_X1 = r1.SEGM_EVX,
                         SEGM_V1_Y1 = r1.SEGM_EVY,
                         SEGM_V1_Z1 = r1.SEGM_EVZ
                     }).Union
                    (from r2 in PCF_SEGM_TBLs
                     where r2.SEGM_STYPE == 0
                     select new
                     {
                         DIR_FLAG1 = 1,
                         SEGMID1 = r2.SEGM_ID,
                         NODE1 = r2.SEGM_SNODE,
                         SEGM_SIZE1 = r2.SEGM_SPSIZE,
                         SEGM_V1_X1 = r2.SEGM_SVX,
                         SEGM_V1_Y1 = r2.SEGM_SVY,
                         SEGM_V1_Z1 = r2.SEGM_SVZ
                     });

                // Builds the same list as rs2_1 under other member names so the two lists can be
                // crossed.
                var rs1_1 =
                    (from r1 in PCF_SEGM_TBLs
                     where r1.SEGM_ETYPE == 0
                     select new
                     {
                         DIR_FLAG2 = 0,
                         SEGMID2 = r1.SEGM_ID,
                         NODE2 = r1.SEGM_ENODE,
                         SEGM_SIZE2 = r1.SEGM_EPSIZE,
                         SEGM_V2_X2 = r1.SEGM_EVX,
                         SEGM_V2_Y2 = r1.SEGM_EVY,
                         SEGM_V2_Z2 = r1.SEGM_EVZ
                     }).Union
                    (from r2 in PCF_SEGM_TBLs
                     where r2.SEGM_STYPE == 0
                     select new
                     {
                         DIR_FLAG2 = 1,
                         SEGMID2 = r2.SEGM_ID,
                         NODE2 = r2.SEGM_SNODE,
                         SEGM_SIZE2 = r2.SEGM_SPSIZE,
                         SEGM_V2_X2 = r2.SEGM_SVX,
                         SEGM_V2_Y2 = r2.SEGM_SVY,
                         SEGM_V2_Z2 = r2.SEGM_SVZ
                     });

                // The NODE1 < NODE2 test keeps only one ordering of each node pair, and the SEGMID
                // test stops a segment from pairing with itself.
                var rs2_2 =
                    from a in rs2_1
                    from r1 in rs1_1
                    where (a.NODE1 < r1.NODE2)
                    where a.SEGMID1 != r1.SEGMID2
                    select new
                    {
                        DIR_FLAG1 = a.DIR_FLAG1,
                        SEGMID1 = a.SEGMID1,
                        NODE1 = a.NODE1,
                        DIR_FLAG2 = r1.DIR_FLAG2,
                        SEGMID2 = r1.SEGMID2,
                        NODE2 = r1.NODE2
                    };

                // Keeps pairs whose nodes have the same COOR_REF_PSIZEN and whose summed axis
                // distance is under size times 12.7 (mm) or 0.5. With size 4 in mm the limit is
                // 50.8, so offsets of 10, 20 and 5 (total 35) pass. The closest pairs come first.
                var result1 =
                        (from a in rs2_2
                         join r1 in PCF_COOR_TBLs on a.NODE1 equals r1.COOR_NODE
                         join r2 in PCF_COOR_TBLs on a.NODE2 equals r2.COOR_NODE
                         where r1.COOR_REF_PSIZEN == r2.COOR_REF_PSIZEN
                         where (Math.Abs(r1.COOR_X - r2.COOR_X) + Math.Abs(r1.COOR_Y - r2.COOR_Y) + Math.Abs(r1.COOR_Z - r2.COOR_Z)) <
                                (r1.COOR_REF_PSIZEN * (iUNIT_CII == 0 ? 12.7 : 0.5))
                         orderby (Math.Abs(r1.COOR_X - r2.COOR_X) + Math.Abs(r1.COOR_Y - r2.COOR_Y) + Math.Abs(r1.COOR_Z - r2.COOR_Z)),
                                 a.DIR_FLAG1
                         select new
                         {
                             DIR_FLAG1 = a.DIR_FLAG1,
                             SEGMID1 = a.SEGMID1,
                             NODE1 = a.NODE1,
                             SEGMID2 = a.SEGMID2,
                             DIR_FLAG2 = a.DIR_FLAG2,
                             NODE2 = a.NODE2,
                             X1 = r1.COOR_X,
                             Y1 = r1.COOR_Y,
                             Z1 = r1.COOR_Z,
                             X2 = r2.COOR_X,
                             Y2 = r2.COOR_Y,
                             Z2 = r2.COOR_Z
                         });



                // Count() runs the whole query before any merge in this pass changes the tables.
                iANC = result1.Count();

                foreach (var r in result1)
                {
                    
                    // A nonzero InStr result means one of the two segments was already merged in
                    // this pass.
                    if ((strSEGMIDs.InStr("-" + r.SEGMID1 + "-") != 0) || (strSEGMIDs.InStr("-" + r.SEGMID2 + "-") != 0))
                    {
                        // Clearing the list and breaking out sends control back to the do loop,
                        // which rebuilds the candidates from the updated tables.
                        strSEGMIDs = "";
                        break;
                    }
                    else
                    {
                        // The first pair supplies the leading dash, so every later append needs
                        // only trailing dashes.
                        if(strSEGMIDs == "")
                        {
                            strSEGMIDs = "-" + r.SEGMID1 + "-" + r.SEGMID2 + "-";
                        }
                        else
                        {
                            strSEGMIDs += r.SEGMID1 + "-" + r.SEGMID2 + "-";
                        }

                        // The merge point is the midpoint of the two matched node coordinates.
                        XX = (r.X1 + r.X2) / 2;
                        YY = (r.Y1 + r.Y2) / 2;
                        ZZ = (r.Z1 + r.Z2) / 2;

                        iSEGMID1 = r.SEGMID1;
                        iSEGMID2 = r.SEGMID2;


                        // Segment 1 is reversed when its match came from its start side. Segment 2
                        // is reversed when its match came from its end side.
                        if (r.DIR_FLAG1 != 0) Segment_Reverse_C2PCF(iSEGMID1);
                        if (r.DIR_FLAG2 != 1) Segment_Reverse_C2PCF(iSEGMID2);

                        Segment_Merge_C2PCF(iSEGMID1, iSEGMID2, XX, YY, ZZ);
                    }
                }
            } while (iANC != 0);
        }

        /// <summary>
        /// Returns the summed diameter squared times length divided by 10^9 over the segment's
        /// elements. The sum is rescaled when the unit is not mm and is -1 when the elements have
        /// mixed units.
        /// </summary>
        private double Return_SEGM_VOL_C2PCF(int SEGM_ID)
        {
            double Dbl_CII_TO_PCF = Enumerable.Sum
                (from r in PCF_EL_TBLs
                 where r.EL_REF_SEGNO == SEGM_ID
                 select System.Math.Pow(r.EL_OD, 2) * MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ) / Math.Pow(10, 9));

            // The minimum and maximum of the unit strings are equal only when every element has
            // the same unit.
            string str0 = Enumerable.Min
                (from r in PCF_EL_TBLs
                 where r.EL_REF_SEGNO == SEGM_ID
                 select r.EL_UNIT_L);

            string str1 = Enumerable.Max
                (from r in PCF_EL_TBLs
                 where r.EL_REF_SEGNO == SEGM_ID
                 select r.EL_UNIT_L);

            if (str0 == str1)
            {
                switch (str0.ToUpper())
                {
                    case "MM":
                    case "MM.":
                        break;
                    default:
                        // For example, an OD of 100 and a length of 1000 give 0.01. A non-mm unit
                        // multiplies this by 10^9 / 1728.
                        Dbl_CII_TO_PCF = Dbl_CII_TO_PCF * Math.Pow(10, 9) / Math.Pow(12, 3);
                        break;
                }
            }
            else
            {
                // -1 marks a segment whose elements carry different length units.
                Dbl_CII_TO_PCF = -1;
            }

            return Dbl_CII_TO_PCF;
        }

    }
}
