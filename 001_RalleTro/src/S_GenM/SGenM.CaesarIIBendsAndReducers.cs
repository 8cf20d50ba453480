/*
 * Post-processes the CAESAR II element, bend, coordinate and reducer tables held by SGenM,
 * changing the shared lists in place. The bend pass prunes bend rows, numbers the welded bends in
 * element sort order, writes that number to each element's EL_BENDAUX and trims long radii. The
 * reducer pass rebuilds CII_REDU_TBLs from elements flagged by EL_REDAUX, taking both end sizes
 * from the coordinate rows of the element's from and to nodes, and writes each new reducer ID back
 * to EL_REDAUX.
 */
using System;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;


namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Drops bend rows with zero radius or a bend angle of 6 degrees or less, then gives each
        /// remaining welded bend a 1-based ID and a possibly trimmed radius.
        /// </summary>
        public void TableUpdate_CII_BEND_M()
        {

            int IDagg = 0;
            double BEND_R_NEW = 0;

            foreach (var r in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0))
            {
                r.EL_BENDAUX = 0;
            }

            var zero = CII_BEND_TBLs.Where(r => r.BEND_R == 0).FirstOrDefault();

            if (zero != null) { CII_BEND_TBLs.RemoveAll(r => r.BEND_R == 0); }

            CII_BEND_TBLs.RemoveAll(r => r.BEND_DEG <= 6);

            foreach (CII_EL_TBL r in CII_EL_TBLs) { r.EL_BENDAUX = 0; }
            // BEND_ID is reset so that bend rows the join below never reaches keep 0, and
            // BEND_NODE1 is set one below the reference node.
            foreach (CII_BEND_TBL r in CII_BEND_TBLs) { r.BEND_ID = 0; r.BEND_NODE1 = r.BEND_REF_NODE - 1; }

            var v = from r in CII_BEND_TBLs select r;

            foreach (var br in v)
            {
                // Only bends with connection "W" whose reference node is the TO node of an
                // available element take part, and EL_REF_SORT fixes the numbering order.
                var j = (from r1 in CII_EL_TBLs join r2 in CII_BEND_TBLs on r1.EL_TO equals r2.BEND_REF_NODE where r1.EL_REF_AVAIL == true & r2.BEND_CONN == "W" orderby r1.EL_REF_SORT select new { r1.EL_ID, r1.EL_TO, r1.EL_OD, r2.BEND_ID, r2.BEND_R, r2.BEND_UNIT_L });

                // Numbering restarts for each outer pass, so every pass assigns the same IDs 1..n.
                IDagg = 0;

                foreach (var a in j)
                {
                    IDagg++;
                    // The element came from the join, so First finds it; it then carries the same
                    // number as its bend.
                    CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true & r.EL_ID == a.EL_ID).First().EL_BENDAUX = IDagg;

                    BEND_R_NEW = a.BEND_R;


                    // Radii are trimmed only when they exceed five times the outside diameter.
                    if (BEND_R_NEW / a.EL_OD > 5)
                    {

                        if (a.BEND_UNIT_L.ToUpper() == "INCH" && BEND_R_NEW > 30)
                        {
                            // For inch units the radius is truncated to whole inches, e.g. 36.7
                            // becomes 36.
                            BEND_R_NEW = (int)(BEND_R_NEW);
                        }
                        else
                        {
                            if (BEND_R_NEW > 762)
                            {
                                // Otherwise the radius is truncated to a whole multiple of 25.4,
                                // e.g. 1000 / 25.4 = 39.37, which truncates to 39, giving 990.6.
                                BEND_R_NEW = ((int)(BEND_R_NEW / 25.4)) * 25.4;
                            }
                        }

                    }

                    // Matches BEND_REF_NODE against a.EL_TO, which is the reference node of the
                    // joined bend row.
                    var td = from r in CII_BEND_TBLs where r.BEND_REF_NODE == a.EL_TO select r;

                    // Every bend row sharing this reference node gets the same ID and radius.
                    foreach (var dr in td)
                    {
                        dr.BEND_ID = IDagg;
                        dr.BEND_R = BEND_R_NEW;

                    }

                }
            }
        }


        /// <summary>
        /// Rebuilds the reducer table from elements with EL_REDAUX above zero, one row per element,
        /// numbered in EL_REF_SORT order.
        /// </summary>
        public void TableFill_CII_REDUCERS_M()
        {
            int IDagg = 0;
            int EL_ID_DELETE = 0;
            double PSIZEN = 0;
            string PSIZE = "";
            double PSIZEN2 = 0;
            string PSIZE2 = "";


            // Clearing the table means reducer IDs restart at 1 on every call.
            CII_REDU_TBLs.Clear();
            IDagg = 0;


            var sq = (from r1 in CII_EL_TBLs where r1.EL_REDAUX > 0 select r1);

            foreach (var r1 in sq)
            {
                var r2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).FirstOrDefault();
                if (r2 != null)
                {
                    PSIZEN = r2.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS().Val();
                    PSIZE = PSIZEN.NPSFROMOD("mm");

                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) { r1.EL_OD = (PSIZEN / 25.4).Round(3); } else { r1.EL_OD = PSIZEN; }
                    r1.EL_REF_PSIZE = PSIZE.PSize();
                }


            }

            // Elements whose from or to node has no coordinate row are left out here, though the
            // loop above may already have updated their size.
            var v = from r1 in CII_EL_TBLs
                    from r2 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).DefaultIfEmpty()
                    from r3 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_TO).DefaultIfEmpty()
                    where r1.EL_REF_AVAIL == true & r1.EL_REDAUX > 0 & r2 != null & r3 != null
                    orderby r1.EL_REF_SORT
                    select new { r1.EL_ID, r1.EL_FROM, r1.EL_TO, r1.EL_REF_COMP_NO, r1.EL_REF_PIPESPEC, r1.EL_REF_LINENO, r1.EL_REF_SORT, r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ, PSIZEN1 = r2.COOR_REF_PSIZEN, PSIZEN2 = r3.COOR_REF_PSIZEN };



            foreach (var r1 in v)
            {
                IDagg++;
                CII_REDU_TBLs.Add(new CII_REDU_TBL());
                var r2 = CII_REDU_TBLs.Last();

                EL_ID_DELETE = r1.EL_ID;

                r2.REDU_ID = IDagg;
                r2.REDU_REF_FROM = r1.EL_FROM;
                r2.REDU_REF_TO = r1.EL_TO;
                r2.REDU_REF_COMP_NO = (int)r1.EL_REF_COMP_NO;
                r2.REDU_REF_LINENO = r1.EL_REF_LINENO;
                PSIZEN = r1.PSIZEN1.ToString("0.0000").ODfromNPS().Val();
                PSIZE = PSIZEN.NPSFROMOD("mm");
                PSIZEN2 = r1.PSIZEN2.ToString("0.0000").ODfromNPS().Val();
                PSIZE2 = PSIZEN2.NPSFROMOD("mm");

                r2.REDU_REF_PSIZE1 = PSIZE.PSize();
                r2.REDU_REF_PSIZE2 = PSIZE2.PSize();

                // End 1 copies diameter, thickness and schedule from the first available element
                // of the same size.
                var j1 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true & r.EL_REF_PSIZE == PSIZE.PSize()).FirstOrDefault();
                if (j1 != null)
                {
                    r2.REDU_REF_DIA1 = j1.EL_OD;
                    r2.REDU_REF_THK1 = j1.EL_THK;
                    r2.REDU_REF_PSCH1 = j1.EL_REF_PSCH;
                }
                else
                {
                    // With no element of that size, only the diameter is set, looked up from the
                    // size in the model's length unit.
                    r2.REDU_REF_DIA1 = PSIZE.PSize().PSize_NPS().OD(EL_PRITERO.UNIT_L).Val();
                }

                // End 2 takes the thinnest-walled available element of its size.
                var j2 = (from r in CII_EL_TBLs where r.EL_REF_AVAIL == true & r.EL_REF_PSIZE == PSIZE2.PSize() orderby r.EL_THK select new { r.EL_REF_PSIZE, r.EL_OD, r.EL_REF_PSCH, r.EL_THK }).FirstOrDefault();
                if (j2 != null)
                {
                    r2.REDU_DIA2 = j2.EL_OD;
                    r2.REDU_THK2 = j2.EL_THK;
                    r2.REDU_REF_PSCH2 = j2.EL_REF_PSCH;
                }
                else
                {
                    r2.REDU_DIA2 = PSIZE2.PSize().PSize_NPS().OD(EL_PRITERO.UNIT_L).Val();
                }


                // The reducer element keeps its from-end size and gets the new reducer ID in
                // EL_REDAUX.
                var r3 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true & r.EL_ID == EL_ID_DELETE).First();
                r3.EL_REDAUX = IDagg;
                r3.EL_REF_PSIZE = PSIZE.PSize();

            }

        }



    }
}
