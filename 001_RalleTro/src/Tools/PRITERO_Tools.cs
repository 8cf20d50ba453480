/*
 * Defines record types for nozzles, material tags and merge entries, and fills in missing nozzle
 * equipment numbers by spatial proximity. UpdateEquipNozzlePerSGenM takes nozzles with an empty
 * EQUIPNO and places them at their node's coordinates from the first coordinate list. It then
 * looks for a node in the second coordinate list that lies within a distance limit and has a name
 * entry. It writes that name, cut at the first '$', into the nozzle object in place.
 */
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace RalleTro.Tools
{
    public class L_NOZZLES_TBL
    {
        public int NOZ_FID { get; set; } = -1;
        public string STRESSFILE { get; set; } = "";
        public int NODE = 0;
        public int RATING = 0;
        public string LINENO { get; set; } = "_";
        public string LINEAREA { get; set; } = "_";
        public string LINECLASS { get; set; } = "_";
        public string NPS = "";
        public string PMATL = "";
        public string TUNITS = "";
        public string PUNITS = "";
        public string TEMP = "";
        public string PRESS = "";
        public string NOZ_DIR = "";
        public string NOZ_EVAL_LOC = "";
        public string NOZ_EVAL_LCASES = "MAX";
        public string NOZ_TYPE = "";
        public string REF_DIR = "";
        public double MULTIPLIER = 1;
        public string EQUIPNO = "";
        public string NOZNO = "";
        public string ALLOWABLES = "";

        public string DS_TYPE = "";
        public string NAME_SPDF { get; set; } = "*";

        public DateTime UPDATE_TIME;

        public string StressFileID
        {
            get
            {
                // Keeps the text before the first underscore, so "A12_rev_3" yields "A12"; a name
                // without '_' is returned whole.
                var zz = STRESSFILE.Split(new[] { '_' });
                return zz[0];
            }
        }

        public string LINENOSHOW 
        {
            get
            {
                // With LINEAREA "U1" and LINENO "100" this shows "U1-100"; the default "_" or
                // "N/A" shows just "100".
                if (LINEAREA == "_" || LINEAREA == "N/A")
                {
                    return LINENO;
                }
                else
                {
                    return LINEAREA + "-" + LINENO;
                }
            }
        }


        public static void UpdateEquipNozzlePerSGenM(
            List<L_NOZZLES_TBL> l_NOZZLES_TBLs1,
            List<CII_COOR_TBL> cII_COOR_TBLs1,
            //聯通equipno:node,類似cii_node
            List<REF_NODENAME_TBL> rEF_NODENAME_TBLs2,
            List<CII_COOR_TBL> cII_COOR_TBLs2
        )
        {
            // Nozzles and candidate nodes farther apart than this are never linked: 100 when
            // EL_PRITERO.UNIT_L is 0, otherwise 4, so the limit follows the length unit in use.
            var disLimit = EL_PRITERO.UNIT_L == 0 ? 100 : 4;

            // Nozzles whose NODE has no coordinate row are skipped, and a node with several
            // coordinate rows produces several entries for the same nozzle.
            var ll = from r in l_NOZZLES_TBLs1
                     where r.EQUIPNO == ""
                     join c in cII_COOR_TBLs1
                     on r.NODE equals c.COOR_NODE
                     select new { r_ = r, x = c.COOR_X, y = c.COOR_Y, z = c.COOR_Z };
            // ToList fixes the candidate set before any EQUIPNO is written inside the loop.
            foreach (var r1 in ll.ToList())
            {
                // FirstOrDefault takes the first match in list order, not the nearest node.
                var eq = (from r in cII_COOR_TBLs2.Where(r => MyFunctions.Dis(r1.x, r1.y, r1.z, r.COOR_X, r.COOR_Y, r.COOR_Z) < disLimit)
                          join r2 in rEF_NODENAME_TBLs2
                          on r.COOR_NODE equals r2.NNAM_NODE
                          select new { equipno = r2.NNAM_ORG }).FirstOrDefault();
                // A name such as "E-101 $ N2" is stored as "E-101"; with no match, EQUIPNO stays
                // empty.
                if (eq != null)
                    r1.r_.EQUIPNO = eq.equipno.Split(new[] { '$' }).First().Trim();
            }
        }
    }
    public class MATL_TAG
    {
        public int MID = 0;
        public string TAG = "";
    }

    public class MERG_TBL
    {
        public int MERG_ID = 0;
        public int MERG_BRAN1 = 0;
        public int MERG_FROM1 = 0;
        public int MERG_TO1 = 0;
        public int MERG_BRAN2 = 0;
        public int MERG_FROM2 = 0;
        public int MERG_TO2 = 0;

        public int? MERG_ELID1;
        public int? MERG_ELID2;
    }
}
