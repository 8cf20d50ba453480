/*
 * Assigns pipe sizes to elements with material code 20 whose size is still "-1", using their
 * outside diameter. Those elements are grouped by pipe spec, OD, wall thickness and liner
 * thickness, in ascending OD order. Each group whose OD maps to a size writes that size back to
 * the matching elements and its numeric value onto the coordinates at their end nodes.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {




        public void ProcessforFRPODforSGC()
        {
            var FRPs = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);

            if (FRPs.Count() == 0) { return; }

            var groups = (from gr in
                              (from r in FRPs
                               group r by new { r.EL_REF_PIPESPEC, r.EL_OD, r.EL_THK, r.EL_LINERTHK })
                                        select new { LINE_CLASS = gr.Key.EL_REF_PIPESPEC, OD = gr.Key.EL_OD, PTHK = gr.Key.EL_THK, LINERTHK = gr.Key.EL_LINERTHK }).OrderBy(gr=>gr.OD);

            foreach (var g1 in groups)
            {
                var r1 = g1;
                string ppsize = "";
                string psize = "-1";
                double psizen = 0;

                var OD = r1.OD;
                // Only millimetre units are mapped, so in any other unit psize stays "-1" and
                // every group is skipped.
                if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                {

                    // For example, an OD of 160 gives nominal "6" and psizen 6; any other value
                    // leaves psize at "-1".
                    switch (OD.ToInt32())
                    {
                        case 110: ppsize = "4"; psize = ppsize.PSize(); psizen = 4; break;
                        case 160: ppsize = "6"; psize = ppsize.PSize(); psizen = 6; break;

                        case 310: ppsize = "12"; psize = ppsize.PSize(); psizen = 12; break;
                    }
                }

                if (psize == "-1") { continue; }

                // This re-queries the whole table rather than FRPs, so matching elements that
                // already had a size are overwritten too.
                var pss = from r in CII_EL_TBLs
                          where r.EL_REF_PIPESPEC == r1.LINE_CLASS &&
                                       r.EL_OD == r1.OD &&
                                       r.EL_THK == r1.PTHK &&
                                       r.EL_LINERTHK == r1.LINERTHK &&
                                       r.EL_MATCODE == 20
                          select r;


                foreach (var r1_1 in pss)
                {
                    r1_1.EL_REF_PSIZE = psize;
                    // A node shared by groups keeps the value from the last group processed.
                    var coords = from r in CII_COOR_TBLs
                                 where (r.COOR_NODE == r1_1.EL_FROM || r.COOR_NODE == r1_1.EL_TO)
                                 select r;
                    foreach (CII_COOR_TBL coor in coords)
                    {

                        coor.COOR_REF_PSIZEN = psizen;


                    }

                }
            }
        }



    }
}
