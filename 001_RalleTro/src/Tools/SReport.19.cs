using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class SReport
    {
        public List<CII_COOR_TBL>      CII_COOR_TBLs;
        public List<CII_EL_TBL>        CII_EL_TBLs;
        public List<LOADS_TBL>         LOADS_TBLs;
        public List<REST_NOTE_TBL>     REST_NOTE_TBLs;




        public void ProcessforFRPODforSGC()
        {
            var FRPs = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);

            if (FRPs.Count() == 0) { return; }

            // Groups run in ascending diameter order, so a node shared by elements of different
            // groups keeps the numeric size of the last group, the one with the largest diameter.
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
                if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                {

                    // Only diameters of 110, 160 and 310 mm get a size. Any other diameter, or a
                    // length unit other than mm, leaves psize at "-1", and the group is skipped.
                    switch (OD.ToInt32())
                    {
                        case 110: ppsize = "4"; psize = ppsize.PSize(); psizen = 4; break;
                        case 160: ppsize = "6"; psize = ppsize.PSize(); psizen = 6; break;

                        case 310: ppsize = "12"; psize = ppsize.PSize(); psizen = 12; break;
                    }
                }

                if (psize == "-1") { continue; }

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

        public void TableUpgrade_REST_NOTE_TBL_withUserNotes(List<REST_NOTE_BU_TBL> rEST_NOTE_BU_TBLs)
        {
            // Only backed-up notes for nodes in the loads table are merged. Distinct keeps a node
            // with several loads from yielding the same backup row more than once.
            var lists = rEST_NOTE_BU_TBLs.Join(
                    LOADS_TBLs.Select(r => r.NODE).Distinct(), r1 => r1.REST_NODE,r2 =>r2,(r1,r2) => r1); 



            foreach (var r1 in lists)
            {
                var ress = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.REST_NODE);

                // A loaded node with no note row gets a new row, and Last() returns that row.
                if (ress == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.REST_NODE });
                    ress = REST_NOTE_TBLs.Last();
                }

                if (r1.REST_RIGID_USERNOTE != "")
                {
                    // Trimmed user entries are appended in order and exact duplicates are skipped.
                    // For example, "A,B" merged with "B, C" gives "A,B,C".
                    var r1r = ress.REST_RIGID_USERNOTE.Split2(",").Select(r => r.Trim()).ToList();

                    foreach (var rr in r1.REST_RIGID_USERNOTE.Split(',').Select(r => r.Trim()).ToList())
                    {
                        if (!r1r.Contains(rr)) r1r.Add(rr);
                    }

                    if (r1r.Count() > 0) ress.REST_RIGID_USERNOTE = string.Join(",", r1r);
                }

                if (r1.REST_SPRING_USERNOTE != "")
                {
                    var r1r = ress.REST_SPRING_USERNOTE.Split2(",").Select(r => r.Trim()).ToList();

                    foreach (var rr in r1.REST_SPRING_USERNOTE.Split(',').Select(r => r.Trim()).ToList())
                    {
                        if (!r1r.Contains(rr)) r1r.Add(rr);
                    }

                    if (r1r.Count() > 0) ress.REST_SPRING_USERNOTE = string.Join(",", r1r);
                }
            }




        }



    }
}
