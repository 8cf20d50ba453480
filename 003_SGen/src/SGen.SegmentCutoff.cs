/*
 * Marks segment records in REF_SEGM_TBLs as unavailable for segment-wise factor calculation by
 * setting SEGM_REF_AVAIL to false. Segments_Cutoff first sets the flag to true on every segment.
 * It then applies a fixed series of exclusion rules that can only clear the flag, using element,
 * coordinate, restraint and node-name tables to decide. Segments_Cutoff2 only clears flags by
 * maximum size and never resets them, so it adds to Segments_Cutoff's result when called after it,
 * while a later Segments_Cutoff call would undo it. Element_Copy transfers an element record's
 * fields into another record.
 */
using System;
using System.Linq;
using RalleTro.Extensions;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// pPSize goes through Convert.ToInt32, so it must already be an integer-form size string,
        /// like the value PSize() returns for "1/2" further down; a text such as "1.5" would throw
        /// a FormatException.
        /// </summary>
        public void Segments_Cutoff(string pPSize)
        {
            //Will mark the segment records that have a pressure size (C1-C3) less than or equal to the specified pipe sizes (pPSize) to be
            //unavailable for segment wise factor calculation
            //pPSize - size of the pipe (1/2, 3/4, 1, 1.5, 2, 2.5, 3, 3.5, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 26, 28, 30, 32, 34, 36, 38...)  

            string pPSIZE_ORI = "";

            var Segm = from r in REF_SEGM_TBLs
                       select r;

            // Every later step in this method only sets the flag to false, so this reset is what
            // stops exclusions from an earlier call or from Segments_Cutoff2 carrying over.
            foreach (var r in Segm)
                r.SEGM_REF_AVAIL = true;

            //--By element type-----------------------------------------------------------------------------

            //Straight elements(Att. type = 2)
            var Segm1 = from r in REF_SEGM_TBLs
                        where (r.SEGM_HEADERTYPE == 2
                            && r.SEGM_SPSIZE == r.SEGM_MINPSIZE && r.SEGM_MINPSIZE == r.SEGM_EPSIZE
                            && Convert.ToInt32(r.SEGM_EPSIZE) <= Convert.ToInt32(pPSize))
                        select r;

            // The absolute dot product of the SEGM_SV* and SEGM_EV* vectors must exceed 0.99; e.g.
            // (1,0,0) with (-1,0,0) gives 1 and is marked, while (1,0,0) with (0,1,0) gives 0 and
            // stays available, so only near-parallel or anti-parallel pairs are excluded.
            foreach (var r in Segm1)
                if (Math.Abs(r.SEGM_SVX * r.SEGM_EVX + r.SEGM_SVY * r.SEGM_EVY + r.SEGM_SVZ * r.SEGM_EVZ) > 0.99)
                    r.SEGM_REF_AVAIL = false;

            //Fictitious elements (Att. type = 2, from 1/2 inch)
            pPSIZE_ORI = "1/2".PSize();

            // Unlike the previous rule, no direction test applies here: any equal-size
            // header-type-2 segment with fewer than 5 elements at or below the "1/2" size code is
            // excluded.
            var Segm2 = from r in REF_SEGM_TBLs
                        where (r.SEGM_NUMEL < 5 && r.SEGM_HEADERTYPE == 2
                            && r.SEGM_SPSIZE == r.SEGM_MINPSIZE && r.SEGM_MINPSIZE == r.SEGM_EPSIZE
                            && Convert.ToInt32(r.SEGM_EPSIZE) <= Convert.ToInt32(pPSIZE_ORI))
                        select r;

            foreach (var r in Segm2)
                r.SEGM_REF_AVAIL = false;

            //Valves with flanges 
            var Segm3 = from r in REF_SEGM_TBLs
                        where (r.SEGM_NUMEL == 1 && r.SEGM_HEADERTYPE == 0)
                        select r;

            // Only single-element segments with header type 0 are checked, against elements
            // touching the segment's start node at either end.
            foreach (var r4 in Segm3)
            {
                // FirstOrDefault makes the first matching element in table order the only one
                // whose class is tested; a later element with a listed class is ignored, and a
                // node with no element leaves the segment available.
                var CII_r0 = (from r in CII_EL_TBLs
                              where ((r.EL_FROM == r4.SEGM_SNODE || r.EL_TO == r4.SEGM_SNODE))
                              select r).FirstOrDefault();

                if (CII_r0 != null)
                    if (new[] { "IIFL", "IIBW", "IIPL", "KSFL", "OP", "IISC" }.Contains(CII_r0.EL_REF_CLASS))
                        r4.SEGM_REF_AVAIL = false;
            }

            //--Find and mark small Elbows attached to a straight element with pipe size less than or two times the straight element pipe size as not eligible for factor calculation----------------
            var Segm4 = from r1 in REF_SEGM_TBLs
                        group r1 by r1.SEGM_PART into g
                        where (g.Count() == 1 && Math.Abs(g.Min(r => r.SEGM_SVY)) > 0.9)
                        select new { Key = g.Key, S_ID = g.Min(r => r.SEGM_ID), NUMEL = g.Min(r => r.SEGM_NUMEL), SNODE = g.Min(r => r.SEGM_SNODE) };

            // Segm4 keeps SEGM_PART groups holding exactly one segment whose |SEGM_SVY| exceeds
            // 0.9, so each Min simply returns that one row's value. The join adds the start node's
            // coordinates and COOR_REF_PSIZEN; a node without a coordinate row drops out, and one
            // with several rows is processed once per row.
            var CII_x1 = (from r1 in Segm4
                          join r2 in CII_COOR_TBLs
                          on r1.SNODE equals r2.COOR_NODE
                          select new { S_ID = r1.S_ID, r2.COOR_REF_PSIZEN, r2.COOR_X, r2.COOR_Y, r2.COOR_Z }).ToList();


            foreach (var r5 in CII_x1)
            {
                // Half the node's reference size, scaled by 25.4 for the unit systems listed
                // below; e.g. COOR_REF_PSIZEN 2 gives 1 by default and 25.4 for "SI-BAR".
                double limit_PSIZEN = 0;

                //Determine pipe ID
                switch (config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        limit_PSIZEN = 0.5 * r5.COOR_REF_PSIZEN * 25.4;
                        break;
                    default:
                        limit_PSIZEN = 0.5 * r5.COOR_REF_PSIZEN;
                        break;
                }

                // Looks for an element with EL_REDAUX above 0 and |EL_REF_VY| below 0.9 that has
                // one end within a summed axis distance of 0.1 from the node, and whose other
                // end's size exceeds the node size by more than 2.01 minus limit_PSIZEN. Example
                // with default units and node size 2: limit 1, so the other end must be above
                // 3.01; size 4 matches, size 3 does not.
                var CII_n = (from r1 in CII_EL_TBLs
                             join r2 in CII_COOR_TBLs
                             on r1.EL_FROM equals r2.COOR_NODE
                             join r3 in CII_COOR_TBLs
                             on r1.EL_TO equals r3.COOR_NODE
                             where ((r1.EL_REDAUX > 0 & Math.Abs(r1.EL_REF_VY) < 0.9 
                             && (((Math.Abs(r2.COOR_X - r5.COOR_X) + Math.Abs(r2.COOR_Y - r5.COOR_Y) + Math.Abs(r2.COOR_Z - r5.COOR_Z) <= 0.1)
                             && r3.COOR_REF_PSIZEN - Math.Abs(r5.COOR_REF_PSIZEN) > 2.01 - limit_PSIZEN)
                             ||
                             ((Math.Abs(r3.COOR_X - r5.COOR_X) + Math.Abs(r3.COOR_Y - r5.COOR_Y) + Math.Abs(r3.COOR_Z - r5.COOR_Z) <= 0.1)
                             && r2.COOR_REF_PSIZEN - Math.Abs(r5.COOR_REF_PSIZEN) > 2.01 - limit_PSIZEN)
                             )))
                             select new { r1, r2, r3 }).FirstOrDefault();

                // Only whether some element matches matters; which element FirstOrDefault returns
                // has no effect.
                if (CII_n != null)
                {
                    // The segment with this segment's ID is marked.
                    var Segm5 = from r in REF_SEGM_TBLs
                                where r.SEGM_ID == r5.S_ID
                                select r;

                    // Every segment row sharing the ID is marked, not just the first.
                    foreach (var r in Segm5)
                        r.SEGM_REF_AVAIL = false;
                }
            }

            //--Find and mark single element segments ending at a node without restraint or node name on a non-rigid element as not eligible for factor calculation----------------
            var Segm7 = from r in (
                from r1 in REF_SEGM_TBLs
                where (r1.SEGM_NUMEL == 1 && (r1.SEGM_HEADERTYPE == 1 || r1.SEGM_HEADERTYPE == 2) && r1.SEGM_ETYPE == 0)
                join r2L in (
                from rr in CII_REST_TBLs
                select new { NODE = rr.REST_NODE }).Distinct().
                Union(from rn in REF_NODENAME_TBLs
                      select new { NODE = rn.NNAM_NODE }).Distinct() on r1.SEGM_ENODE equals r2L.NODE into rs2L
                from rs2 in rs2L.DefaultIfEmpty()
                select new { r1, rs2 })
                        join r3 in CII_EL_TBLs
                        on r.r1.SEGM_ENODE equals r3.EL_TO
                        where (r3.EL_RBAUX == 0 && r.rs2 == null)
                        select new { r.r1.SEGM_ID };


            // Segm7 takes single-element segments of header type 1 or 2 with SEGM_ETYPE 0 and
            // left-joins their end node against the union of restraint nodes and named nodes; a
            // null rs2 means the end node has neither. The inner join then requires an element
            // ending at that node with EL_RBAUX equal to 0. A segment matching several such
            // elements yields its ID more than once, which is harmless because marking repeats the
            // same assignment.
            foreach (var r7 in Segm7)
            {
                // FirstOrDefault marks only the first row with the ID, unlike the reducer rule
                // above, which marks all rows sharing it.
                var Segm8 = (from r in REF_SEGM_TBLs
                             where r.SEGM_ID == r7.SEGM_ID
                             select r).FirstOrDefault();

                if (Segm8 != null)
                    Segm8.SEGM_REF_AVAIL = false;
            }
        }

        /// <summary>
        /// No reset happens here, so this only adds exclusions to whatever flags are already set.
        /// Segments whose header type is EQUIPMENT_PART are never cleared by it, and pPSize has the
        /// same integer-string requirement as in Segments_Cutoff.
        /// </summary>
        public void Segments_Cutoff2(string pPSize)
        {
            //Will mark the segment records that have a maximum pressure size (C4-C6) less than or equal to the specified pipe sizes (pPSize) to be
            //unavailable for segment wise factor calculation
            //pPSize - size of the pipe (1/2, 3/4, 1, 1.5, 2, 2.5, 3, 3.5, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 26, 28, 30, 32, 34, 36, 38...)  

            var Segm = from r in REF_SEGM_TBLs
                       where (Convert.ToInt32(r.SEGM_MAXPSIZE) <= Convert.ToInt32(pPSize) && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART)
                       select r;

            foreach (var r in Segm)
                r.SEGM_REF_AVAIL = false;
        }

        /// <summary>
        /// Each field is assigned one by one from eL1 into the existing eL2, and no new record is
        /// created. A field that exists on the record type but is not listed here keeps eL2's old
        /// value.
        /// </summary>
        private void Element_Copy(RalleTro.Tools.CII_EL_TBL eL1, ref RalleTro.Tools.CII_EL_TBL eL2)
        {
            //Copy an element record
            eL2.EL_ID = eL1.EL_ID;
            eL2.EL_REF_SEGNO = eL1.EL_REF_SEGNO;
            eL2.EL_REF_SORT = eL1.EL_REF_SORT;
            eL2.EL_REF_FID = eL1.EL_REF_FID;
            eL2.EL_FROM = eL1.EL_FROM;
            eL2.EL_TO = eL1.EL_TO;
            eL2.EL_DX = eL1.EL_DX;
            eL2.EL_DY = eL1.EL_DY;
            eL2.EL_DZ = eL1.EL_DZ;
            eL2.EL_OD = eL1.EL_OD;
            eL2.EL_THK = eL1.EL_THK;
            eL2.EL_INSULTHK = eL1.EL_INSULTHK;
            eL2.EL_CA = eL1.EL_CA;
            eL2.EL_T1 = eL1.EL_T1;
            eL2.EL_T2 = eL1.EL_T2;
            eL2.EL_T3 = eL1.EL_T3;
            eL2.EL_T4 = eL1.EL_T4;
            eL2.EL_T5 = eL1.EL_T5;
            eL2.EL_T6 = eL1.EL_T6;
            eL2.EL_T7 = eL1.EL_T7;
            eL2.EL_T8 = eL1.EL_T8;
            eL2.EL_T9 = eL1.EL_T9;
            eL2.EL_P1 = eL1.EL_P1;
            eL2.EL_P2 = eL1.EL_P2;
            eL2.EL_P3 = eL1.EL_P3;
            eL2.EL_P4 = eL1.EL_P4;
            eL2.EL_P5 = eL1.EL_P5;
            eL2.EL_P6 = eL1.EL_P6;
            eL2.EL_P7 = eL1.EL_P7;
            eL2.EL_P8 = eL1.EL_P8;
            eL2.EL_P9 = eL1.EL_P9;
            eL2.EL_HE1 = eL1.EL_HE1;
            eL2.EL_HE2 = eL1.EL_HE2;
            eL2.EL_HE3 = eL1.EL_HE3;
            eL2.EL_HE4 = eL1.EL_HE4;
            eL2.EL_HE5 = eL1.EL_HE5;
            eL2.EL_HE6 = eL1.EL_HE6;
            eL2.EL_HE7 = eL1.EL_HE7;
            eL2.EL_HE8 = eL1.EL_HE8;
            eL2.EL_HE9 = eL1.EL_HE9;
            eL2.EL_E = eL1.EL_E;
            eL2.EL_PR = eL1.EL_PR;
            eL2.EL_PD = eL1.EL_PD;
            eL2.EL_INSULD = eL1.EL_INSULD;
            eL2.EL_FD = eL1.EL_FD;
            eL2.EL_PMT = eL1.EL_PMT;
            eL2.EL_MMT = eL1.EL_MMT;
            eL2.EL_SW = eL1.EL_SW;
            eL2.EL_HP = eL1.EL_HP;
            eL2.EL_wL = eL1.EL_wL;
            eL2.EL_47 = eL1.EL_47;
            eL2.EL_48 = eL1.EL_48;
            eL2.EL_49 = eL1.EL_49;
            eL2.EL_50 = eL1.EL_50;
            eL2.EL_51 = eL1.EL_51;
            eL2.EL_52 = eL1.EL_52;
            eL2.EL_53 = eL1.EL_53;
            eL2.EL_BENDAUX = eL1.EL_BENDAUX;
            eL2.EL_RBAUX = eL1.EL_RBAUX;
            eL2.EL_EJAUX = eL1.EL_EJAUX;
            eL2.EL_RESAUX = eL1.EL_RESAUX;
            eL2.EL_DISAUX = eL1.EL_DISAUX;
            eL2.EL_FORAUX = eL1.EL_FORAUX;
            eL2.EL_UNIAUX = eL1.EL_UNIAUX;
            eL2.EL_WINAUX = eL1.EL_WINAUX;
            eL2.EL_OFFAUX = eL1.EL_OFFAUX;
            eL2.EL_ALLOWAUX = eL1.EL_ALLOWAUX;
            eL2.EL_INTERSAUX = eL1.EL_INTERSAUX;
            eL2.EL_NNAMEAUX = eL1.EL_NNAMEAUX;
            eL2.EL_REDAUX = eL1.EL_REDAUX;
            eL2.EL_FLGAUX = eL1.EL_FLGAUX;
            eL2.EL_MATCODE = eL1.EL_MATCODE;
            eL2.EL_REF_CLASS = eL1.EL_REF_CLASS;
            eL2.EL_REF_PIPESPEC = eL1.EL_REF_PIPESPEC;
            eL2.EL_REF_PSIZE = eL1.EL_REF_PSIZE;  //Pipe size in C1-C3
            eL2.EL_REF_PSCH = eL1.EL_REF_PSCH;    //Length in inch in C1-C3
            eL2.EL_REF_LINENO = eL1.EL_REF_LINENO;
            eL2.EL_REF_AREA = eL1.EL_REF_AREA;
            eL2.EL_REF_COMP_NO = eL1.EL_REF_COMP_NO;
            eL2.EL_REF_GASKET = eL1.EL_REF_GASKET;
            eL2.EL_REF_BRAN = eL1.EL_REF_BRAN;
            eL2.EL_REF_RBL = eL1.EL_REF_RBL;
            eL2.EL_REF_VX = eL1.EL_REF_VX;
            eL2.EL_REF_VY = eL1.EL_REF_VY;
            eL2.EL_REF_VZ = eL1.EL_REF_VZ;
            eL2.EL_REF_AVAIL = eL1.EL_REF_AVAIL;
            eL2.EL_REF_NTL_ID = eL1.EL_REF_NTL_ID;
            eL2.EL_UNIT_L = eL1.EL_UNIT_L;
        }
    }
}
