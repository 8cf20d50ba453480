/*
 * Builds the element, SIFS and bend tables for SGenM from the source component rows, all in one
 * method. It first creates one element per selected source row whose two end nodes differ and have
 * coordinates. Each category then adds its own SIFS and bend records. The later passes run in a
 * fixed order over the same lists: branch fix-up at three-way valve nodes, midpoint splitting of
 * EUBW pairs, SIFS rows for reducing tees, branch search for SIFS rows without a branch OD, bend
 * radii, gasket merging, direction and size tidy-up, and restraint data. The passes share
 * CII_EL_TBLs, CII_SIFS_TBLs, CII_BEND_TBLs and CII_COOR_TBLs, so each pass depends on the ids,
 * flags and nodes set by the passes before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;
using static RalleTro.Tools.MyFunctions;



namespace RalleTro.S_GenM
{
    public partial class SGenM
    {



        /// <summary>
        /// Fills the element tables from SOURCE_TBLs and CII_COOR_TBLs. mAXNODE is passed by
        /// reference because each inserted EUBW midpoint node raises it, and the caller sees the
        /// new value. isError is passed by reference into TableFill_IDF_ELEMENTS_REST_M, and the
        /// lined-piping, split and restraint steps run only when that call leaves it false. Element
        /// ids start at 1 and grow across the main loop and the EUBW split, so within one run every
        /// element id is unique.
        /// </summary>
        private void  TableFill_IDF_ELEMENTS_M( ref int mAXNODE,  string uNITS_BORE,  string uNITS_CO_ORDS,  ref  bool isError)
        {
           
            int eL_ID = 0 ; 
            int  cseg1Node1 = 0 ;  int cseg1Node2 = 0 ;  

           double eL_OD = 0 ;  double oD = 0 ; 

           int valveAuxIndex = 0 ;  int rbAuxIndex = 0 ; 

           double d2 = 0 ;  int sifsIndex = 0;  
            
            int bendIndex = 0 ; 

            double x0 = 0 ; 
            double y0 = 0 ;  
            double z0 = 0 ;  
            double x1 = 0 ; 
            double y1 = 0 ;  
            double z1 = 0 ;  
            double x2 = 0 ; 
            double y2 = 0 ;  double z2 = 0 ;  double bend_r = 0.0 ; 
            double psize = 0.0 ;  double bs = 0.0 ; 

           double dx = 0.0 ;  double dy = 0.0 ;  double dz = 0.0 ;  

            int prevElId = 0 ;

            int nODE1 = 0 ;   int nODE2 = 0 ;

            string t2 = "" ;

            int  gt1 = 0 ;


            double vx ;   double vy ;   double vz ;

            int eT = 0 ;

            double bR_OD = 0 ;

            string nps = "" ;

            string elPSize = "" ;

            string ps = "" ;



             bool is2WV = false ;


            // Holds one node per RFBW row: either its SOUR_NODE2 or its SOUR_NODE. The RFBW branch
            // of the main switch uses this list to decide which end of the element gets the SIFS
            // row.
            List<int> rftees = new List<int>();


            // All four output tables are emptied first, so a repeated call rebuilds them instead
            // of appending. REF_REST_TBLs is only read again in the restraint step at the end,
            // after TableFill_IDF_ELEMENTS_REST_M has run.
            CII_EL_TBLs.Clear();

            CII_SIFS_TBLs.Clear();

            CII_BEND_TBLs.Clear();

            REF_REST_TBLs.Clear();

            if (SOURCE_TBLs.Where(r => r.SOUR_CATE == "RFBW" && r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue).Count() > 0)
            {
                foreach (var r0_1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "RFBW" && r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue))
                {
                    // Counts the other components of category 100 that touch this row's SOUR_NODE2
                    // at either of their ends. For example, RFBW 10→20 with two category-100 rows
                    // meeting node 20 gives connections = 2, so node 20 is recorded; with only one
                    // such row, node 10 is recorded.
                    int connections = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r0_1.SOUR_COMP_NO && r.SOUR_CATEN == 100 && r.SOUR_NODE == r0_1.SOUR_NODE2).Count()
                        + SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r0_1.SOUR_COMP_NO && r.SOUR_CATEN == 100 && r.SOUR_NODE2 == r0_1.SOUR_NODE2).Count();

                    if (connections >= 2)
                    {
                        rftees.Add(r0_1.SOUR_NODE2.Value);
                    }
                    else
                    {
                        rftees.Add(r0_1.SOUR_NODE.Value);
                    }
                }
            }

            // Only source rows whose SOUR_CATE matches a class flagged IDFC_ISEL take part.
            // IDFC_ISRB comes along from the class table and later decides whether a rigid-body
            // length is stored.
            var R1 = from r1 in SOURCE_TBLs
                     join r2 in LIB_IDF_CATES.IDF_CATES_TBLs.Where(r => r.IDFC_ISEL)
                     on r1.SOUR_CATE equals r2.IDFC_CLASS
                     select new
                     {
                         r1.SOUR_COMP_NO,
                         r1.SOUR_NODE,
                         r1.SOUR_NODE2,
                         r1.SOUR_MATL_ID,
                         r1.SOUR_PSIZEN,
                         r1.SOUR_LINENO,
                         r1.SOUR_AREA,
                         r1.SOUR_CATE,
                         r1.SOUR_CATEN,
                         r1.SOUR_FID,
                         r1.SOUR_LN,
                         r1.SOUR_PIPESPEC,
                         r2.IDFC_ISRB
                     };

            // Both coordinate joins are inner joins, so a row is dropped when either end node has
            // no CII_COOR_TBLs entry. A null SOUR_NODE or SOUR_NODE2 matches no coordinate, so
            // every row that reaches the loop has both nodes set.
            var R1_2B_Left = from a in R1
                             join r1X in CII_COOR_TBLs
                             on a.SOUR_NODE equals (int?)r1X.COOR_NODE
                             select new
                             {
                                 r1 = a,
                                 r1X = r1X
                             };

            var R1_2B_Right = from a in R1_2B_Left
                              join r2X in CII_COOR_TBLs
                              on a.r1.SOUR_NODE2 equals (int?)r2X.COOR_NODE
                              select new
                              {
                                  a.r1,
                                  r1X = a.r1X,
                                  r2X = r2X
                              };

            // This is a true left join on (FID, material id). A row without a material still
            // passes through, with r3X null.
            var R1_2B_Left_3 = from a in R1_2B_Right
                               join r3 in REF_MATL_TBLs
                               on new { A = a.r1.SOUR_FID, B = a.r1.SOUR_MATL_ID } equals new { A = r3.MATL_FID, B = r3.MATL_ID } into rs1C
                               from r3X in rs1C.DefaultIfEmpty()
                               select new
                               {
                                   a.r1,
                                   a.r1X,
                                   a.r2X,
                                   r3X
                               };

            // Element ids are handed out in this order: by SOUR_FID, then by SOUR_LN.
            var  R1_2B_Left_3L = from a in  R1_2B_Left_3
                              orderby  a.r1.SOUR_FID,a.r1.SOUR_LN
                                select  a;

             

            // When the material is missing, PIPE_COMP_ID and MATCODE become 0 and PSCHEDULE
            // becomes null. The PIPE test below relies on the 0 to skip such rows.
            var R1_3 = from a in R1_2B_Left_3L
                       select new
                       {
                           SOUR_NODE = a.r1.SOUR_NODE,
                           SOUR_NODE2 = a.r1.SOUR_NODE2,
                           SOUR_PSIZEN = a.r1.SOUR_PSIZEN,
                           SOUR_LINENO = a.r1.SOUR_LINENO,
                           SOUR_AREA = a.r1.SOUR_AREA,
                           SOUR_CATE = a.r1.SOUR_CATE,
                           SOUR_PIPESPEC = a.r1.SOUR_PIPESPEC,
                           SOUR_COMP_NO = a.r1.SOUR_COMP_NO,
                           SOUR_FID = a.r1.SOUR_FID,
                           SOUR_CATEN = a.r1.SOUR_CATEN,
                           IDFC_ISRB = a.r1.IDFC_ISRB,
                           X1 = a.r1X.COOR_X,
                           Y1 = a.r1X.COOR_Y,
                           Z1 = a.r1X.COOR_Z,
                           X2 = a.r2X.COOR_X,
                           Y2 = a.r2X.COOR_Y,
                           Z2 = a.r2X.COOR_Z,
                           PIPE_COMP_ID = a.r3X == null ? 0 : a.r3X.MATL_ID,
                           MATCODE = a.r3X == null ? 0 : a.r3X.MATL_MATCODE,
                           PSCHEDULE = a.r3X == null ? null : a.r3X.MATL_PSCH
                       };

            foreach (var r1 in R1_3)
            {

                // The .Value calls cannot fail here, because the coordinate joins only let rows
                // with both nodes through.
                nODE1 = r1.SOUR_NODE.Value; nODE2 = r1.SOUR_NODE2.Value;

                // A row whose two ends are the same node produces no element and uses no element
                // id.
                if (nODE1 != nODE2)
                {

                    // The nominal size is formatted with four decimals, converted by ODfromNPS,
                    // and parsed back to a double. This OD is also used for any SIFS row this
                    // component creates.
                    x1 = r1.X1; y1 = r1.Y1; z1 = r1.Z1; x2 = r1.X2; y2 = r1.Y2; z2 = r1.Z2; oD = Convert.ToDouble(r1.SOUR_PSIZEN.ToString("0.0000").ODfromNPS());

                    eL_ID = eL_ID + 1;



                    // Each element is appended and then filled through the last index. Code that
                    // adds another element before these assignments finish would write to the
                    // wrong row.
                    CII_EL_TBLs.Add(new CII_EL_TBL());

                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = eL_ID;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = nODE1;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = nODE2;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OD = oD;

                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = x2 - x1;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = y2 - y1;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = z2 - z1;

                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_LINENO = r1.SOUR_LINENO;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_AREA = r1.SOUR_AREA;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_CLASS = r1.SOUR_CATE;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = r1.SOUR_PIPESPEC;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_COMP_NO = r1.SOUR_COMP_NO;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_FID = r1.SOUR_FID;


                    // The deltas are divided by Dis of the two ends to get the direction. When Dis
                    // is 0, the direction is set to zero instead of dividing by zero. The later
                    // collinearity tests compare these rounded components.
                    var len = Dis(x1, y1, z1, x2, y2, z2);
                    if (len > 0)
                    {
                        vx = (x2 - x1) / len;
                        vy = (y2 - y1) / len;
                        vz = (z2 - z1) / len;
                    }
                    else
                    {
                        vx = 0; vy = 0; vz = 0;
                    }
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = vx.Round(3);
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = vy.Round(3);
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = vz.Round(3);

                    // The material code and pipe schedule are stored only for PIPE rows that found
                    // a material; any other element keeps the defaults of the class.
                    if (r1.SOUR_CATE == "PIPE" && r1.PIPE_COMP_ID != 0)
                    {
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_MATCODE = r1.MATCODE;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PSCH = r1.PSCHEDULE;
                    }




                    // Chooses the category-specific records by SOUR_CATEN. Every case works on the
                    // element just added, and sifsIndex and bendIndex are counters shared by all
                    // cases, so SIFS and bend ids stay consecutive across categories.
                    switch (r1.SOUR_CATEN)
                    {
                        // Non-PLAT components of categories 55 and 60 get a running valve
                        // auxiliary number, 1, 2, 3… in element order.
                        case 55:
                        case 60:

                            if (r1.SOUR_CATE != "PLAT")
                            {
                                valveAuxIndex++;
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = valveAuxIndex;
                            }

                            break;

                        case 40:
                        case 41:

                            switch ((r1.SOUR_CATE))
                            {
                                // An RFBW element is always flagged as a branch and always gets a
                                // SIFS row with type code 1, carrying this element's id and OD.
                                case "RFBW":
                                    sifsIndex = sifsIndex + 1;
                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;



                                    // The reference node is nODE1 only if nODE1 is in rftees. For
                                    // example, for RFBW 10→20 with 20 recorded in rftees, nODE1 =
                                    // 10 is not in the list, so the SIFS row is placed at node 20.
                                    if (rftees.Contains(nODE1))
                                    {
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                                    }
                                    else
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;

                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 1;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;

                                    break;

                                // For each of these classes the element is flagged as a branch,
                                // and a type-5 SIFS row with this element's id and OD is always
                                // added. Only its reference node depends on the lookup below.
                                case "SKSW":
                                case "WTBW":
                                case "THSC":
                                case "NIBW":
                                case "NIFL":
                                case "LABW":
                                case "LASC":
                                case "LASW":
                                case "ITFL":
                                case "NISC":
                                case "HCSW":
                                case "SWBW":
                                case "HCFL":
                                case "SKSC":
                                case "WTFL":
                                case "SKBW":


                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;

                                    sifsIndex = sifsIndex + 1;

                                    // Only the presence of a BRSW or BRFL row with the same
                                    // component number is used. If one exists, the SIFS row sits
                                    // at nODE1; otherwise it sits at nODE2.
                                    var bm = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO && (r.SOUR_CATE == "BRSW" || r.SOUR_CATE == "BRFL")).Select(r => new
                                    {
                                        r.SOUR_LN
                                    }
                                   ).FirstOrDefault();

                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());

                                    if (bm != null)
                                    {
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    }
                                    else
                                    {
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    }

                                    break;

                                default:

                                    break;

                            }

                            break;

                        // Category 45 covers several tee classes. Each adds at most one SIFS row;
                        // the branch flag is set only for TERF, TESO and Y1BW.
                        case 45:
                            switch (r1.SOUR_CATE)
                            {

                                // These tees get a type-3 SIFS row at nODE2 with no branch element
                                // and no branch OD. The pass over SIFS rows whose SIFS_BR_OD is
                                // still 0 fills those in later.
                                case "TEBW":
                                case "TEFL":
                                case "TESC":
                                case "TECP":
                                case "TEPL":
                                    sifsIndex = sifsIndex + 1;
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 3;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    break;

                                // TESW behaves like the tees above but uses type code 8, and it is
                                // likewise left without a branch element.
                                case "TESW":
                                    sifsIndex = sifsIndex + 1;
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 8;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;

                                    break;

                                // The SIFS row is placed at the SOUR_NODE of the first
                                // category-100 row of the same component. If no such row exists,
                                // the element is neither flagged nor given a SIFS row.
                                case "TERF":

                                    var west = (from r in SOURCE_TBLs
                                                where r.SOUR_COMP_NO == r1.SOUR_COMP_NO && r.SOUR_CATEN == 100
                                                select new { r.SOUR_NODE, r.SOUR_NODE2 }).FirstOrDefault();

                                    if (west != null)
                                    {


                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;

                                        sifsIndex = sifsIndex + 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = west.SOUR_NODE.Value;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 1;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    }



                                    break;

                                case "TESO":

                                    // Same pattern as TERF, but it looks for a category-101 row of
                                    // the component and uses type code 2.
                                    var Eed = (from r in SOURCE_TBLs
                                               where r.SOUR_COMP_NO == r1.SOUR_COMP_NO && r.SOUR_CATEN == 101
                                               select new { r.SOUR_NODE, r.SOUR_NODE2 }).FirstOrDefault();

                                    if (Eed != null)
                                    {
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                        sifsIndex = sifsIndex + 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = Eed.SOUR_NODE.Value;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 2;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    }


                                    break;

                                // Y1BW always flags its element and adds a type-2 SIFS row at
                                // nODE2 with this element's id and OD.
                                case "Y1BW":
                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                    sifsIndex = sifsIndex + 1;
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 2;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;

                                    break;

                                default:

                                    break;

                            }

                            break;

                        // Categories 46 and 47 repeat the TERF and TESO handling of category 45
                        // exactly; any other class in these categories adds nothing.
                        case 46:
                        case 47:

                            switch ((r1.SOUR_CATE))
                            {

                                case "TERF":
                                case "TESO":

                                    switch ((r1.SOUR_CATE))
                                    {
                                        case "TERF":


                                            var myWestV = (from r in SOURCE_TBLs
                                                           where r.SOUR_COMP_NO == r1.SOUR_COMP_NO && r.SOUR_CATEN == 100
                                                           select new { r.SOUR_NODE, r.SOUR_NODE2 }).FirstOrDefault();

                                            if (myWestV != null)
                                            {
                                                sifsIndex = sifsIndex + 1;
                                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                                CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = myWestV.SOUR_NODE.Value;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 1;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                            }



                                            break;
                                        case "TESO":

                                            var myEed = (from r in SOURCE_TBLs
                                                         where r.SOUR_COMP_NO == r1.SOUR_COMP_NO && r.SOUR_CATEN == 101
                                                         select new { r.SOUR_NODE, r.SOUR_NODE2 }).FirstOrDefault();

                                            if (myEed != null)
                                            {
                                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                                sifsIndex = sifsIndex + 1;
                                                CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = myEed.SOUR_NODE.Value;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 2;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                            }
                                            break;
                                        default:

                                            break;
                                    }
                                    break;

                                default:

                                    break;
                            }
                            break;

                        // CRBW and CRFL add a type-3 SIFS row at nODE2 marked SIFS_MULTI_BR. As
                        // with the tees, no branch element is set, so the later pass resolves it.
                        case 50:

                            switch ((r1.SOUR_CATE))
                            {
                                case "CRBW":
                                case "CRFL":

                                    sifsIndex = sifsIndex + 1;
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 3;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                    CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_MULTI_BR = true;

                                    break;
                                default:

                                    break;
                            }
                            break;
                        // Every category-30 or 35 element gets a bend row at its end node nODE2.
                        // The bend id comes from the same counter that category 36 uses.
                        case 30:
                        case 35:

                            bendIndex = bendIndex + 1;

                            switch (r1.SOUR_CATE)
                            {
                                case "ELSW":
                                    // The connection letter depends only on the class: ELSW gives
                                    // S, ELSC gives T, and every other class gives W.
                                    t2 = "S";
                                    break;
                                case "ELSC":
                                    t2 = "T";
                                    break;
                                default:
                                    t2 = "W";
                                    break;
                            }

                            CII_BEND_TBLs.Add(new CII_BEND_TBL());
                            CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_ID = bendIndex;
                            CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_REF_NODE = nODE2;
                            CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_CONN = t2;


                            // Both end coordinates of the elbow get COOR_REF_PSIZEN = d2, the
                            // elbow's nominal pipe size. The bend-radius step uses that field.
                            d2 = Convert.ToDouble(r1.SOUR_PSIZEN);
                            var bmax = CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE1 || r.COOR_NODE == nODE2);

                            foreach (var max in bmax)
                            {
                                max.COOR_REF_PSIZEN = d2;
                            }

                            break;

                        case 36:

                            // An EUBW of category 36 gets a bend at its start node nODE1 and sets
                            // is2WV. That flag is the only trigger for the EUBW midpoint split
                            // after the main loop.
                            if (r1.SOUR_CATE == "EUBW")
                            {
                                is2WV = true;

                                bendIndex = bendIndex + 1;

                                t2 = "W";

                                CII_BEND_TBLs.Add(new CII_BEND_TBL());
                                CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_ID = bendIndex;
                                CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_REF_NODE = nODE1;
                                CII_BEND_TBLs[CII_BEND_TBLs.Count - 1].BEND_CONN = t2;
                            }

                            break;

                        // For ESSW, the branch flag and a type-5 SIFS row with this element's id
                        // are always set. The node and OD depend on whether the next component
                        // (component number + 1, same FID) is an ELSW, ELSC or EUBW.
                        case 126:
                            switch (r1.SOUR_CATE)
                            {
                                case "ESSW":

                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;

                                    sifsIndex = sifsIndex + 1;

                                    var sourtbl = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO + 1
                                       && (r.SOUR_CATE == "ELSW" || r.SOUR_CATE == "ELSC" ||
                                       r.SOUR_CATE == "EUBW") && r.SOUR_FID == r1.SOUR_FID).FirstOrDefault();
                                    CII_SIFS_TBLs.Add(new CII_SIFS_TBL());

                                    if (sourtbl != null)
                                    {
                                        // When that next component exists, the branch OD comes
                                        // from its size rather than this element's, and the SIFS
                                        // row sits at nODE2. Otherwise the row sits at nODE1 with
                                        // this element's OD.
                                        var bp = Convert.ToDouble(sourtbl.SOUR_PSIZEN.ToString("0.0000").ODfromNPS());

                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = bp;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;

                                    }
                                    else
                                    {

                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                                        CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;


                                    }

                                    break;

                                default:

                                    break;
                            }

                            break;

                        // Categories 81 and 91 always flag the element as a branch and add a SIFS
                        // row with type code -1 at nODE1. They then apply the same rigid-body
                        // handling as the default case.
                        case 81:

                        case 91:


                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;

                            sifsIndex = sifsIndex + 1;

                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = -1;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = oD;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;



                            // For classes flagged IDFC_ISRB, the element length is stored as
                            // EL_REF_RBL and a running rigid-body auxiliary number is assigned.
                            if (r1.IDFC_ISRB)
                            {

                                // The rounding depends on UNITS_IDF_CO_ORDS, not on the
                                // uNITS_CO_ORDS parameter. For example, a length of 152.46 is
                                // stored as 152 when the units are MM and as 152.5 otherwise.
                                switch ((UNITS_IDF_CO_ORDS).ToUpper())
                                {
                                    case "MM":
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(Dis(x1, y1, z1, x2, y2, z2), 0);
                                        break;
                                    default:
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(Dis(x1, y1, z1, x2, y2, z2), 1);
                                        break;

                                }

                                rbAuxIndex = rbAuxIndex + 1;
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = rbAuxIndex;


                            }

                            break;

                        // Any other category gets only the rigid-body length and number, and only
                        // when IDFC_ISRB is set.
                        default:

                            if (r1.IDFC_ISRB)
                            {

                                switch ((UNITS_IDF_CO_ORDS).ToUpper())
                                {
                                    case "MM":
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(Dis(x1, y1, z1, x2, y2, z2), 0);
                                        break;
                                    default:
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(Dis(x1, y1, z1, x2, y2, z2), 1);
                                        break;

                                }

                                rbAuxIndex = rbAuxIndex + 1;
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = rbAuxIndex;
                            }
                            break;
                    }





                }


            }


            List<string> ThreeWAYValves = new List<string> { "C3FL", "V3FL" };




            // Lists both end nodes of every C3FL and V3FL element and groups them by node. A node
            // is kept only when exactly three such elements meet there. Union removes duplicate
            // (FID, id, node) triples, so the group count equals the number of valve elements at
            // the node.
            var R1_2 = from gr in CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS)).Select(r => new
            {
                r.EL_REF_FID,
                r.EL_ID, 
                NODE = r.EL_FROM
                }).Union(CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS)).Select(r => new
                {
                    r.EL_REF_FID,
                    r.EL_ID,
                    NODE = r.EL_TO
                }))
                group
                     gr by gr.NODE 
                       into grG
                       where grG.Count() == 3
                       select grG.Key;

            foreach (var valveNode in R1_2)
            {

                // Finds a pair of elements at the node with the same FID that run in line (|dot| >
                // 0.99, so opposite directions count as in line) where exactly one of the two is
                // already flagged as a branch. The first pair found is used.
                var r1 = (from a in CII_EL_TBLs.Where(r => r.EL_FROM == valveNode || r.EL_TO == valveNode)
                          from b in CII_EL_TBLs
                              .Where(r => r.EL_REF_FID == a.EL_REF_FID && (r.EL_FROM == valveNode || r.EL_TO == valveNode))
                          where a.EL_ID < b.EL_ID && (a.EL_REF_VX * b.EL_REF_VX + a.EL_REF_VY * b.EL_REF_VY + a.EL_REF_VZ * b.EL_REF_VZ).Abs() > 0.99 &&
                                  a.EL_REF_BRAN + b.EL_REF_BRAN == 1
                          select new { r1 = a, r2 = b }).FirstOrDefault();

                if (r1 != null)
                {
                    // The branch is taken to be the first element at the node other than the pair.
                    // Without such a third element, the flags are left unchanged.
                    var branchEl = CII_EL_TBLs.Where(r => (r.EL_FROM == valveNode || r.EL_TO == valveNode) && r.EL_ID != r1.r1.EL_ID && r.EL_ID != r1.r2.EL_ID).FirstOrDefault();


                    if (branchEl != null)
                    {


                        // The in-line pair is cleared and the third element becomes the only
                        // branch at this node.
                        r1.r1.EL_REF_BRAN = 0;
                        r1.r2.EL_REF_BRAN = 0;

                        branchEl.EL_REF_BRAN = 1;


                        // Reverse is called only when the branch element ends at the valve node.
                        // Branch elements that already start there are left as they are.
                        if (branchEl.EL_TO == valveNode)
                        {
                            branchEl.Reverse();
                        }



                    }


                }




            }



            if (is2WV)
            {


                // Pairs each EUBW row of category 35 with an EUBW row of category 36 in the same
                // FID that follows it by one or two component numbers. For example, component
                // numbers 12 and 14 pair, while 12 and 15 do not.
                var R3_0 =
                from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 35 )
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 36)
                on r1.SOUR_FID equals r2.SOUR_FID
                where Math.Abs(r1.SOUR_COMP_NO - r2.SOUR_COMP_NO) <= 2 && r1.SOUR_COMP_NO < r2.SOUR_COMP_NO
                select new
                {
                    NODE2 = r1.SOUR_NODE2,
                    SOUR_PSIZEN = r1.SOUR_PSIZEN,
                    NODE_B = r2.SOUR_NODE,
                    SOUR_LINENO = r1.SOUR_LINENO,
                    SOUR_AREA = r1.SOUR_AREA,
                    SOUR_PIPESPEC = r1.SOUR_PIPESPEC,
                    SOUR_CATE=r1.SOUR_CATE,
                    SOUR_FID = r1.SOUR_FID,
                    SOUR_COMP_NO=r1.SOUR_COMP_NO

                };

                // Looks up the coordinates of the 35 row's SOUR_NODE2 and of the 36 row's
                // SOUR_NODE. Pairs missing either coordinate are skipped.
                var R3_1 =
from r1 in R3_0
join r2 in
CII_COOR_TBLs
on r1.NODE2 equals (int?)r2.COOR_NODE
join r3 in CII_COOR_TBLs on  r1.NODE_B equals (int?)r3.COOR_NODE
select new
{
    SOUR_PSIZEN = r1.SOUR_PSIZEN,
    NODE2 = r1.NODE2,
    NODE_B = r1.NODE_B,
    SOUR_LINENO = r1.SOUR_LINENO,
    SOUR_AREA = r1.SOUR_AREA,
    SOUR_PIPESPEC = r1.SOUR_PIPESPEC,
    SOUR_CATE = r1.SOUR_CATE,
    SOUR_FID = r1.SOUR_FID,
    SOUR_COMP_NO = r1.SOUR_COMP_NO,
    X1 = r2.COOR_X,
    Y1 = r2.COOR_Y,
    Z1 = r2.COOR_Z,
    COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN,
    COOR_UNIT_L = r2.COOR_UNIT_L,
    X2 = r3.COOR_X,
    Y2 = r3.COOR_Y,
    Z2 = r3.COOR_Z


};

                oD = 0;

                foreach (var r1 in R3_1)
                {
                    x1 = r1.X1;
                    y1 = r1.Y1;
                    z1 = r1.Z1;
                    x2 = r1.X2;
                    y2 = r1.Y2;
                    z2 = r1.Z2;

                    oD = Convert.ToDouble(r1.SOUR_PSIZEN.ToString("0.0000").ODfromNPS());

                    // Each pair gets a new node number by raising mAXNODE by 10. The caller sees
                    // the raised value through the ref parameter.
                    mAXNODE = mAXNODE + 10;

                    // The span from NODE2 to NODE_B is replaced by two elements joined at the new
                    // node. Their ids continue from the last id of the main loop.
                    for (int i = 1; i <= 2; i++)
                    {

                        eL_ID = eL_ID + 1;

                        CII_EL_TBLs.Add(new CII_EL_TBL());

                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = eL_ID;

                        switch (i)
                        {
                            case 1:
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = r1.NODE2.Value;
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = mAXNODE;
                                break;
                            case 2:
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = mAXNODE;
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = r1.NODE_B.Value;
                                break;
                        }

                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OD = oD;

                        // Each half takes half of the full delta. For example, ends at (0,0,0) and
                        // (200,0,0) give two elements with DX = 100 each and a new node at
                        // (100,0,0).
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = 0.5d * (x2 - x1);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = 0.5d * (y2 - y1);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = 0.5d * (z2 - z1);



                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_LINENO = r1.SOUR_LINENO;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_AREA = r1.SOUR_AREA;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_CLASS = r1.SOUR_CATE;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = r1.SOUR_PIPESPEC;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_COMP_NO = r1.SOUR_COMP_NO;
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_FID = r1.SOUR_FID;

                        // The direction is computed from the full span, so both halves share the
                        // same direction vector.
                        var len = Dis(x1, y1, z1, x2, y2, z2);
                        if (len > 0)
                        {
                            vx = (x2 - x1) / len;
                            vy = (y2 - y1) / len;
                            vz = (z2 - z1) / len;
                        }
                        else
                        {
                            vx = 0; vy = 0; vz = 0;
                        }
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = vx.Round(3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = vy.Round(3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = vz.Round(3);





                    }


                    // The new midpoint node copies COOR_REF_PSIZEN and COOR_UNIT_L from the
                    // coordinate of the first end, so the later bend and size steps can still find
                    // a size there.
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = 0.5d * (x2 + x1);
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = 0.5d * (y2 + y1);
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = 0.5d * (z2 + z1);
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = r1.COOR_REF_PSIZEN;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = r1.SOUR_FID;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_UNIT_L = r1.COOR_UNIT_L;

                    
                }



            }


            // Groups the TESO, TERF and RFBW rows by class, component and node, and records the
            // smallest and largest nominal size in each group. A group whose sizes differ is a
            // reducing connection at that node.
            var R4_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TESO" || r.SOUR_CATE == "TERF" || r.SOUR_CATE == "RFBW")
                       group r1 by new { r1.SOUR_CATE, r1.SOUR_COMP_NO, r1.SOUR_NODE } into g
                       select new
                       { SOUR_CATE = g.Key.SOUR_CATE, COMP_NO = g.Key.SOUR_COMP_NO, NODE = g.Key.SOUR_NODE, MIN_DN = g.Min(r => r.SOUR_PSIZEN), MAX_DN = g.Max(r => r.SOUR_PSIZEN) };

            // A left join keeps only the groups whose node has no type-1 or type-2 SIFS row yet.
            // The tee rows created in the main loop are therefore not duplicated.
            var R4_2 = from r1 in R4_1
                       join r2 in
                       CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 2 || r.SIFS_REF_TYPECODE == 1)
                       on r1.NODE equals (int?)r2.SIFS_REF_NODE into rsG
                       from R3 in rsG.DefaultIfEmpty()
                       where R3 == null
                       select new
                       {
                           SOUR_DN = r1.MIN_DN,
                           SOUR_NODE = r1.NODE,
                           SOUR_CATE = r1.SOUR_CATE,
                           SOUR_COMP_NO = r1.COMP_NO,
                           MAX_DN = r1.MAX_DN
                       };


            if (R4_2.Count() > 0)
            {
                // eL_ID is reused here as a scratch holder for the branch element id found below.
                // It no longer counts new elements.
                eL_ID = 0;

                // ToList evaluates the join once up front, so the SIFS rows added inside the loop
                // do not change the sequence being enumerated.
                foreach (var r1 in R4_2.ToList())
                {
                    var sifs = new List<CII_EL_TBL>();
                    // With differing sizes, every elbow-type element at the node (class starting
                    // with EL or PB, or EUBW) is taken as the branch.
                    if (r1.SOUR_DN < r1.MAX_DN)
                    {
                        sifs = CII_EL_TBLs.Where(r => (r.EL_FROM == r1.SOUR_NODE || r.EL_TO == r1.SOUR_NODE)
                        && (r.EL_REF_CLASS.StartsWith("EL") || r.EL_REF_CLASS.StartsWith("PB") || r.EL_REF_CLASS == "EUBW")).ToList();
                    }
                    else if (r1.SOUR_DN == r1.MAX_DN)
                    {

                        // With equal sizes, the branch c is any element at the node that crosses
                        // an in-line pair a, b (|dot| > 0.99) of equal OD at a clear angle (|dot|
                        // < 0.9) and is no larger than the pair. Results are sorted by c's OD.
                        sifs = (from a in CII_EL_TBLs.Where(r => r.EL_FROM == r1.SOUR_NODE || r.EL_TO == r1.SOUR_NODE)
                                from b in CII_EL_TBLs.Where(r => r.EL_FROM == r1.SOUR_NODE || r.EL_TO == r1.SOUR_NODE)
                                from c in CII_EL_TBLs.Where(r => r.EL_FROM == r1.SOUR_NODE || r.EL_TO == r1.SOUR_NODE)
                                where a.EL_ID < b.EL_ID && a.EL_ID != c.EL_ID && b.EL_ID != c.EL_ID
                                && a.EL_OD == b.EL_OD && c.EL_OD <= a.EL_OD
                                && (a.EL_REF_VX * b.EL_REF_VX + a.EL_REF_VY * b.EL_REF_VY + a.EL_REF_VZ * b.EL_REF_VZ).Abs() > 0.99
                                && (c.EL_REF_VX * b.EL_REF_VX + c.EL_REF_VY * b.EL_REF_VY + c.EL_REF_VZ * b.EL_REF_VZ).Abs() < 0.9
                                orderby c.EL_OD
                                select c).ToList();
                    }

                    foreach (var r2 in sifs)
                    {
                        eL_ID = r2.EL_ID;
                        r2.EL_REF_BRAN = 1;

                        // Only one SIFS row is kept per node: it is created if missing, otherwise
                        // it is updated.
                        var rs2D = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == r1.SOUR_NODE).FirstOrDefault();

                        if (rs2D == null)
                        {
                            sifsIndex = sifsIndex + 1;
                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = sifsIndex;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = r1.SOUR_NODE.Value;
                            if ((r1.SOUR_CATE == "TERF" || r1.SOUR_CATE == "RFBW"))
                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 1;
                            else
                                CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 2;
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                            // The branch OD comes from the group's smallest size, converted
                            // through ODfromNPS.
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = Convert.ToDouble(r1.SOUR_DN.ToString().ODfromNPS());
                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                        }
                        else
                        {
                            var bb = Convert.ToDouble(r1.SOUR_DN.ToString().ODfromNPS());

                            // An existing row is changed only when the new branch OD is larger.
                            // Its previous type code is kept in SIFS_REF_TYPECODE_SBORE before the
                            // new type code is written. For example, with an existing row of OD
                            // 60.3 and a new OD of 88.9, the row switches to this component, and
                            // 88.9 replaces 60.3.
                            if (bb > rs2D.SIFS_BR_OD)
                            {
                                var tt2 = rs2D.SIFS_REF_TYPECODE;


                                if ((r1.SOUR_CATE == "TERF" || r1.SOUR_CATE == "RFBW"))
                                    rs2D.SIFS_REF_TYPECODE = 1;
                                else
                                    rs2D.SIFS_REF_TYPECODE = 2;

                                rs2D.SIFS_BR_ELID = eL_ID;
                                rs2D.SIFS_BR_OD = bb;
                                rs2D.SIFS_REF_TYPECODE_SBORE = tt2;
                                rs2D.SIFS_COMP_NO = r1.SOUR_COMP_NO;

                            }


                        }

                    }
                }
            }



             // Scratch arrays filled per SIFS row, indexed from 1 by eT. They hold the id, OD,
             // direction and start node of each candidate element; slot 0 is unused.
             int[] b2 = new int[5]; 
            int[] b3 = new int[5]; 

            double[] bd1 = new double[5]; 

             double[] hD_VX = new double[5]; 
             double[] hD_VY = new double[5];
             double[] hD_VZ = new double[5];

            int sIFS_REF_NODE = 0;

            // Picks every SIFS row that still has no branch OD. This includes the tee and
            // CRBW/CRFL rows of the main loop, and any other row whose SIFS_BR_OD is still 0.
            var R6_1 = from r1 in CII_SIFS_TBLs
                                         where r1.SIFS_BR_OD == 0
                                         select r1;

            foreach (var r2_1 in R6_1)
            {

                sIFS_REF_NODE = r2_1.SIFS_REF_NODE;


                // Candidates are the branch-flagged elements at the SIFS node, excluding TEPL,
                // PLAT and FWDN. They are sorted by OD, largest first, and then by element length,
                // longest first, so index 1 is the largest and longest.
                var R6_2 = CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 1 && r.EL_REF_CLASS != "TEPL" && r.EL_REF_CLASS != "PLAT" &&
                               r.EL_REF_CLASS != "FWDN" && (r.EL_TO == r2_1.SIFS_REF_NODE || r.EL_FROM == r2_1.SIFS_REF_NODE))
                               .OrderByDescending(r => r.EL_OD).ThenByDescending(r => MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ));




                // eT counts candidates seen for this SIFS row, and gt1 keeps the index of the
                // chosen candidate, or 0 when none matches.
                eT = 0; gt1 = 0;

                foreach (var r1 in R6_2)
                {

                    eT = eT + 1;

                    b2[eT] = r1.EL_ID;

                    bd1[eT] = r1.EL_OD;

                    hD_VX[eT] = r1.EL_REF_VX; hD_VY[eT] = r1.EL_REF_VY; hD_VZ[eT] = r1.EL_REF_VZ;

                    b3[eT] = r1.EL_FROM;


                    // If the first two candidates have equal OD and run in line (|dot| > 0.9), the
                    // first is chosen and the scan stops. For example, two 168.3 OD elements with
                    // directions (1,0,0) and (-1,0,0) give |dot| = 1, so index 1 is chosen.
                    if (eT == 2)
                    {
                        if (bd1[1] == bd1[2] && (hD_VX[1] * hD_VX[2] + hD_VY[1] * hD_VY[2] + hD_VZ[1] * hD_VZ[2]).Abs() > 0.9)
                        {

                            gt1 = 1;
                            break;
                        }

                    }


                    // At the third candidate, candidate 3 is compared with candidate 1 and then
                    // with candidate 2. The first match wins, and the scan ends here whether or
                    // not one matched.
                    if (eT == 3)
                    {
                        if (bd1[1] == bd1[3] && (hD_VX[1] * hD_VX[3] + hD_VY[1] * hD_VY[3] + hD_VZ[1] * hD_VZ[3]).Abs() > 0.9)
                        {

                            gt1 = 1;
                        }
                        else if (bd1[2] == bd1[3] && (hD_VX[2] * hD_VX[3] + hD_VY[2] * hD_VY[3] + hD_VZ[2] * hD_VZ[3]).Abs() > 0.9)
                        {

                            gt1 = 2;
                        }

                        break;
                    }

                    if (eT == 4)
                    {
                        if (bd1[1] == bd1[4] && (hD_VX[1] * hD_VX[4] + hD_VY[1] * hD_VY[4] + hD_VZ[1] * hD_VZ[4]).Abs() > 0.9)
                        {

                            gt1 = 1;
                        }
                        else if (bd1[2] == bd1[4] && (hD_VX[2] * hD_VX[4] + hD_VY[2] * hD_VY[4] + hD_VZ[2] * hD_VZ[4]).Abs() > 0.9)
                        {

                            gt1 = 2;
                        }

                        else if (bd1[3] == bd1[4] && (hD_VX[3] * hD_VX[4] + hD_VY[3] * hD_VY[4] + hD_VZ[3] * hD_VZ[4]).Abs() > 0.9)
                        {

                            gt1 = 3;
                        }

                        break;

                    }
                }


                // When a candidate was chosen, its element supplies the branch OD and element id,
                // unless an earlier row already filled them, and it is flagged as a branch.
                if (gt1 > 0)
                {

                    // Element ids are unique in this method, so this query yields at most one
                    // element.
                    var R6_3 = from r in CII_EL_TBLs.Where(r => r.EL_ID == b2[gt1]).OrderByDescending(r => r.EL_OD)
                               select r;

                    foreach (var r1 in R6_3)
                    {
                        if (r2_1.SIFS_BR_OD == 0)
                        {


                            r2_1.SIFS_BR_OD = r1.EL_OD;
                            r2_1.SIFS_BR_ELID = r1.EL_ID;
  
                        }


                        r1.EL_REF_BRAN = 1;


                    }

                }
                else
                {
                    // When no candidate matched, the branch OD and element id are set to -1. This
                    // also takes the row out of the SIFS_BR_OD == 0 set.
                    r2_1.SIFS_BR_OD = -1;
                    r2_1.SIFS_BR_ELID = -1;
                }

            }


            // For each bend, finds an elbow-type element that ends at the bend node and one that
            // starts there. The result gives the bend node together with the far end of each
            // neighbour.
            var R7 = (from r1 in CII_BEND_TBLs

                      join r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS.StartsWith("EL") || r.EL_REF_CLASS.StartsWith("PB") || r.EL_REF_CLASS == "EUBW")
                      on r1.BEND_REF_NODE equals r2.EL_TO

                      select new
                      {
                          bendid = r1.BEND_ID,
                          bend_node = r1.BEND_REF_NODE,
                          r2.EL_FROM,
                          r2.EL_TO
                      }).Join(CII_EL_TBLs.Where(r => r.EL_REF_CLASS.StartsWith("EL") || r.EL_REF_CLASS.StartsWith("PB") || r.EL_REF_CLASS == "EUBW"), a => a.bend_node, r3 => r3.EL_FROM,
                      (a, r3) => new { bend_id = a.bendid, bend_node = a.bend_node, eL_FROM = a.EL_FROM, eL_TO = r3.EL_TO });




            // Adds the coordinates of the bend node (x0..z0) and of the two far ends.
            // COOR_REF_PSIZEN comes from the bend node's coordinate, which the category 30/35 case
            // set.
            var R8 = from a in R7
                     join r2 in CII_COOR_TBLs
                     on a.bend_node equals r2.COOR_NODE
                     join r3 in CII_COOR_TBLs
                     on a.eL_FROM equals r3.COOR_NODE
                     join r4 in CII_COOR_TBLs
                     on a.eL_TO equals r4.COOR_NODE
                     select new
                     {
                         BEND_ID = a.bend_id,
                         COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN,
                         X0 = r2.COOR_X,
                         Y0 = r2.COOR_Y,
                         Z0 = r2.COOR_Z,
                         X1 = r3.COOR_X,
                         Y1 = r3.COOR_Y,
                         Z1 = r3.COOR_Z,
                         X2 = r4.COOR_X,
                         Y2 = r4.COOR_Y,
                         Z2 = r4.COOR_Z


                     };

            foreach (var r1 in R8)
            {
                x0 = r1.X0;
                y0 = r1.Y0;
                z0 = r1.Z0;
                x1 = r1.X1;
                y1 = r1.Y1;
                z1 = r1.Z1;
                x2 = r1.X2;
                y2 = r1.Y2;
                z2 = r1.Z2;



                // For the listed SI and MIXED-1 unit sets, the stored size is multiplied by 25.4
                // before it is used. For example, 6 becomes 152.4. Other unit sets use the size as
                // stored.
                switch (UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        psize = r1.COOR_REF_PSIZEN * 25.4;
                        break;
                    default:
                        psize = r1.COOR_REF_PSIZEN ;
                        break;


                }

                // Get_Bend_R receives the two far ends, the corner and the size. It returns the
                // radius and also writes the bend angle into bs through the ref argument. The bend
                // is then updated by its id.
                bend_r = CII_BEND_TBL.Get_Bend_R( x1,  y1,  z1,  x2,  y2,  z2,  x0,  y0,  z0,  psize, ref bs   );

                var bendTable = CII_BEND_TBLs.Where(r => r.BEND_ID == r1.BEND_ID).FirstOrDefault();

                if (bendTable != null)
                {
                    bendTable.BEND_R = bend_r; bendTable.BEND_DEG = bs;
                }


            }


            // Picks the bends whose node is the end of a BEFL element, together with the size
            // stored on that node's coordinate.
            var R9 = from r1 in CII_BEND_TBLs

                     join r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "BEFL")
                     on r1.BEND_REF_NODE equals r2.EL_TO

                     join r3 in CII_COOR_TBLs
                     on r1.BEND_REF_NODE equals r3.COOR_NODE

                     select new
                     {
                         BEND_ID = r1.BEND_ID,
                         BEND_REF_NODE = r1.BEND_REF_NODE,
                         COOR_REF_PSIZEN = r3.COOR_REF_PSIZEN

                     };


            foreach (var r1 in R9)
            {

                
                // Looks for a UBOW row at the bend node whose component number is one more than
                // the bend id, or a DBOW row whose number is one less. The material description of
                // that row is taken through an inner join on (FID, material id).
                var R9_2 = (from r in SOURCE_TBLs
                            where r.SOUR_NODE == r1.BEND_REF_NODE &&
                            ((r.SOUR_COMP_NO == r1.BEND_ID + 1 && r.SOUR_CATE == "UBOW") ||
                            (r.SOUR_COMP_NO == r1.BEND_ID - 1 && r.SOUR_CATE == "DBOW"))

                            join r1A in REF_MATL_TBLs
                            on new { A = r.SOUR_FID, B = r.SOUR_MATL_ID } equals new { A = r1A.MATL_FID, B = r1A.MATL_ID }

                            select new 
                            {
                                MATCODE = r1A.MATL_DESC
                            }).FirstOrDefault();

                if (R9_2 != null)
                {

                    // Radius and angle are reset so that a description matching none of the
                    // patterns leaves the Get_Bend_R values in place.
                    bend_r = 0; bs = 0;

                    switch (UNITS_CII)
                    {
                        case "SI-KPA":
                        case "SI-MPA":
                        case "SI-BAR":
                        case "SI-KG":
                        case "MIXED-1":
                            psize = r1.COOR_REF_PSIZEN * 25.4;
                            break;
                        default:
                            psize = r1.COOR_REF_PSIZEN ;
                            break;


                    }


                    // The description decides the radius factor and angle. LR elbows use 1.5 ×
                    // size; " R=5D " and " R=3D " use 5 and 3 × size, with 45° only if " 45 DEG "
                    // appears. For example, "90 ELBOW(LR)" with a size of 152.4 gives a radius of
                    // 228.6 and 90°.
                    if (R9_2.MATCODE.StartsWith("90 ELBOW(LR)"))
                    {
                        bend_r = 1.5d * psize;
                        bs = 90;

                    }
                    else if (R9_2.MATCODE.StartsWith("45 ELBOW(LR)"))
                    {
                        bend_r = 1.5d * psize;
                        bs = 45;
                    }
                    else if (R9_2.MATCODE.Contains(" R=5D "))
                    {
                        bend_r = 5 * psize;

                        if (R9_2.MATCODE.Contains(" 45 DEG "))
                            bs = 45;
                        else
                            bs = 90;
                    }
                    else if(R9_2.MATCODE.Contains(" R=3D "))
                    {

                        bend_r = 3 * psize;

                        if (R9_2.MATCODE.Contains(" 45 DEG "))
                            bs = 45;
                        else
                            bs = 90;

                    }

                    // The bend is overwritten only when both a radius and an angle were found.
                    if (bend_r != 0 && bs != 0)
                    {

                        var tbend = CII_BEND_TBLs.Where(a => a.BEND_ID == r1.BEND_ID).FirstOrDefault();

                        if (tbend != null)
                        {
                            tbend.BEND_R = bend_r;
                            tbend.BEND_DEG = bs;
                        }

                    }
                }



            }


            // Each gasket element not yet absorbed is merged into one neighbour. The first pass
            // considers any shared end with a later element; the second pass below considers any
            // shared end with another element until the gasket is merged. Merged gaskets are marked
            // with EL_REF_GASKET = 1.
            var R12 = (from a in (from a in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0)
                                  from b in CII_EL_TBLs.Where(b => a.EL_ID < b.EL_ID && (a.EL_FROM == b.EL_FROM || a.EL_FROM == b.EL_TO || a.EL_TO == b.EL_FROM || a.EL_TO == b.EL_TO)
                                 && !(a.EL_FROM == b.EL_FROM && a.EL_FROM == b.EL_TO && a.EL_TO == b.EL_FROM && a.EL_TO == b.EL_TO))
                                  orderby a.EL_ID
                                  select new
                                  {
                                      r1 = a,
                                      r2 = b
                                  })
        select new
        {
            r1 = a.r1.EL_ID,
            r1F = a.r1.EL_FROM,
            r1T =  a.r1.EL_TO,
            r1X = a.r1.EL_DX,
            r1Y = a.r1.EL_DY,
            r1Z = a.r1.EL_DZ,
            r2 = a.r2.EL_ID,
            r2F = a.r2.EL_FROM,
            r2T = a.r2.EL_TO,
            r2X = a.r2.EL_DX,
            r2Y = a.r2.EL_DY,
            r2Z = a.r2.EL_DZ

        }).OrderBy(r => r.r1).ThenBy(r => r.r2);

            eT = 0  ;

            prevElId = -1 ;

            foreach (var r1_4 in R12)
            {
                eT = eT + 1;

                // A neighbour that appears in consecutive rows is processed only once, for the
                // first gasket it pairs with. A gasket already merged is not merged again.
                if (r1_4.r2 != prevElId && CII_EL_TBLs.First(r => r.EL_ID == r1_4.r1).EL_REF_GASKET == 0)
                {
                    // The merged span starts as the gasket's own nodes and delta. The matching
                    // branch then replaces one end with the neighbour's far node.
                    cseg1Node1 = r1_4.r1F;
                    cseg1Node2 = r1_4.r1T;
                    dx = r1_4.r1X;
                    dy = r1_4.r1Y;
                    dz = r1_4.r1Z;


                    eL_ID = r1_4.r1;

                    // When the neighbour ends where the gasket starts, the neighbour is extended
                    // over the gasket to its end and the deltas are added. When the neighbour shares
                    // the same end node, it runs opposite, so its delta is subtracted.
                    if (r1_4.r2T == r1_4.r1F)
                    {
                        // For example, gasket 10→20 with DX 5 and neighbour 5→10 with DX 100 give
                        // a neighbour of 5→20 with DX 105.
                        cseg1Node1 = r1_4.r2F;
                        dx = r1_4.r1X + r1_4.r2X;
                        dy = r1_4.r1Y + r1_4.r2Y;
                        dz = r1_4.r1Z + r1_4.r2Z;

                    }
                    else if (r1_4.r2F == r1_4.r1T)
                    {
                        cseg1Node2 = r1_4.r2T;

                        dx = r1_4.r1X + r1_4.r2X;
                        dy = r1_4.r1Y + r1_4.r2Y;
                        dz = r1_4.r1Z + r1_4.r2Z;
                    }


                    else if (r1_4.r2T == r1_4.r1T)
                    {
                        // For example, gasket 10→20 with DX 5 and neighbour 30→20 with DX -50 give
                        // 10→30 with DX 5 − (−50) = 55, so the neighbour now runs in the gasket's
                        // direction.
                        cseg1Node2 = r1_4.r2F;


                        dx = r1_4.r1X - r1_4.r2X;
                        dy = r1_4.r1Y - r1_4.r2Y;
                        dz = r1_4.r1Z - r1_4.r2Z;

                    }
                    else if (r1_4.r2F == r1_4.r1F)
                    {
                        cseg1Node1 = r1_4.r2T;


                        dx = r1_4.r1X - r1_4.r2X;
                        dy = r1_4.r1Y - r1_4.r2Y;
                        dz = r1_4.r1Z - r1_4.r2Z;

                    }

                    // The neighbour element takes over the merged nodes and delta. Its id, OD and
                    // class stay unchanged.
                    var q1 = CII_EL_TBLs.Where(r => r.EL_ID == r1_4.r2);

                    foreach (var r in q1)
                    {
                        r.EL_FROM = cseg1Node1;
                        r.EL_TO = cseg1Node2;
                        r.EL_DX = dx;
                        r.EL_DY = dy;
                        r.EL_DZ = dz;
                    }

                    var tbl1 = (from r in CII_EL_TBLs
                                where r.EL_ID == r1_4.r1
                                select r).FirstOrDefault();

                    if (tbl1 != null)
                    {
                        tbl1.EL_REF_GASKET = 1;
                    }


                }

                prevElId = r1_4.r2;
            }

            // The second pass drops the ordering by id and the a.EL_ID < b.EL_ID limit, so gaskets
            // that only have earlier neighbours are merged here. Unlike the first pass, it does
            // not check the gasket's flag again while looping.
            var R11 = from a in (from a in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0)
                                  from b in CII_EL_TBLs.Where(b => a.EL_REF_GASKET == 0 && a.EL_ID != b.EL_ID && (a.EL_FROM == b.EL_FROM || a.EL_FROM == b.EL_TO || a.EL_TO == b.EL_FROM || a.EL_TO == b.EL_TO)
                                 && !(a.EL_FROM == b.EL_FROM && a.EL_FROM == b.EL_TO && a.EL_TO == b.EL_FROM && a.EL_TO == b.EL_TO))
                                  select new
                                  {
                                      r1 = a,
                                      r2 = b
                                  })
                       select new
                       {
                           r1 = a.r1.EL_ID,
                           r1F = a.r1.EL_FROM,
                           r1T = a.r1.EL_TO,
                           r1X = a.r1.EL_DX,
                           r1Y = a.r1.EL_DY,
                           r1Z = a.r1.EL_DZ,
                           r2 = a.r2.EL_ID,
                           r2F = a.r2.EL_FROM,
                           r2T = a.r2.EL_TO,
                           r2X = a.r2.EL_DX,
                           r2Y = a.r2.EL_DY,
                           r2Z = a.r2.EL_DZ

                       };

            eT = 0;

            prevElId = -1 ;

            foreach (var r1_4 in R11)
            {

                eT = eT + 1;

                // As in the first pass, a neighbour that appears in consecutive rows is handled
                // only once.
                if (r1_4.r2 != prevElId)
                {
                    cseg1Node1 = r1_4.r1F;
                    cseg1Node2 = r1_4.r1T;
                    dx = r1_4.r1X;
                    dy = r1_4.r1Y;
                    dz = r1_4.r1Z;


                    eL_ID = r1_4.r1;

                    if (r1_4.r2T == r1_4.r1F)
                    {
                        cseg1Node1 = r1_4.r2F;
                        dx = r1_4.r1X + r1_4.r2X;
                        dy = r1_4.r1Y + r1_4.r2Y;
                        dz = r1_4.r1Z + r1_4.r2Z;

                    }
                    else if (r1_4.r2F == r1_4.r1T)
                    {
                        cseg1Node2 = r1_4.r2T;

                        dx = r1_4.r1X + r1_4.r2X;
                        dy = r1_4.r1Y + r1_4.r2Y;
                        dz = r1_4.r1Z + r1_4.r2Z;
                    }


                    else if (r1_4.r2T == r1_4.r1T)
                    {
                        cseg1Node2 = r1_4.r2F;


                        dx = r1_4.r1X - r1_4.r2X;
                        dy = r1_4.r1Y - r1_4.r2Y;
                        dz = r1_4.r1Z - r1_4.r2Z;

                    }
                    else if (r1_4.r2F == r1_4.r1F)
                    {
                        cseg1Node1 = r1_4.r2T;


                        dx = r1_4.r1X - r1_4.r2X;
                        dy = r1_4.r1Y - r1_4.r2Y;
                        dz = r1_4.r1Z - r1_4.r2Z;

                    }

                    var tbk4 = CII_EL_TBLs.Where(r => r.EL_ID == r1_4.r2);

                    foreach (var r in tbk4)
                    {
                        r.EL_FROM = cseg1Node1;
                        r.EL_TO = cseg1Node2;
                        r.EL_DX = dx;
                        r.EL_DY = dy;
                        r.EL_DZ = dz;
                    }

                    var tbl1 = CII_EL_TBLs.Where(r => r.EL_ID == r1_4.r1).FirstOrDefault();

                    if (tbl1 != null)
                    {
                        tbl1.EL_REF_GASKET = 1;
                    }

                }

                prevElId = r1_4.r2;
            }



            // Every GASK element is removed at this point, merged or not. Its length survives only
            // in the neighbour it was merged into.
            CII_EL_TBLs.RemoveAll(r => r.EL_REF_CLASS == "GASK");


            // Directions are recomputed from the deltas, which the gasket merge may have changed.
            // Zero-length elements keep their previous direction values.
            foreach (var r in CII_EL_TBLs.Where(r => MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ) > 0))
            {
                var vtlen = MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ);

                r.EL_REF_VX = (r.EL_DX / vtlen).Round(3);
                r.EL_REF_VY = (r.EL_DY / vtlen).Round(3);
                r.EL_REF_VZ = (r.EL_DZ / vtlen).Round(3);

            }



            // Finds elements that are nearly vertical but have a small horizontal offset: their
            // rounded VX and VZ are both below 0.001 in magnitude, while DX or DZ is nonzero.
            var R13 = CII_EL_TBLs.Where(r => (r.EL_DX.Abs() > 0 || r.EL_DZ.Abs() > 0) && r.EL_REF_VX.Abs() < 0.001 && r.EL_REF_VZ.Abs() < 0.001);

          foreach (var r1 in R13.ToList())
            {
                // VY is formatted with no decimals and parsed back with Val, which snaps it to a
                // whole number. For example, 0.9996 becomes 1. The horizontal components and
                // deltas are then cleared, so the element becomes exactly vertical.
                r1.EL_REF_VY = r1.EL_REF_VY.ToString("0").Val();

                r1.EL_REF_VX = 0;
                r1.EL_REF_VZ = 0;

                r1.EL_DX = 0;
                r1.EL_DZ = 0;
               

            }


            // Each distinct OD is converted to a size label only once, through NPSFROMOD with
            // UNITS_IDF_BORE and then PSize. The label is written to every element with that OD.
            var R14 = CII_EL_TBLs.Select(r => new { r.EL_OD }).Distinct();

            foreach (var r1 in R14)
            {

                eL_OD = Convert.ToDouble(r1.EL_OD);

                nps = eL_OD.NPSFROMOD( UNITS_IDF_BORE);

                elPSize = nps.PSize();


                var R14_2 = CII_EL_TBLs.Where(r => r.EL_OD == eL_OD); 

                    foreach (var r in R14_2)
                    {
                        r.EL_REF_PSIZE = elPSize;
                    }





            }




            // The same conversion runs for the branch ODs of SIFS rows. Rows marked with -1 or
            // still at 0 are converted like any other value.
            var R15 = CII_SIFS_TBLs.Select(r => new { r.SIFS_BR_OD }).Distinct();

            foreach (var r1 in R15)
            {
              bR_OD = r1.SIFS_BR_OD;

                nps = bR_OD.NPSFROMOD(UNITS_IDF_BORE);

                ps = nps.PSize();

                var R15_2 = CII_SIFS_TBLs.Where(r => r.SIFS_BR_OD  == bR_OD);

                    foreach (var r in R15_2)
                    {
                        r.SIFS_BR_PSIZE = ps;
                    }





            }


            // Selects the branch element of each SIFS row when that element ends at the SIFS node,
            // matching both the id and EL_TO. Only those elements are passed to ReverseElement_M.
            var R16 = from r1 in CII_SIFS_TBLs
                      join r2 in CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 1)
                      on new { s1 = r1.SIFS_BR_ELID, s2 = r1.SIFS_REF_NODE } equals new { s1 = r2.EL_ID, s2 = r2.EL_TO }
                      select r2;

            foreach (var r1 in R16)
            {
                ReverseElement_M( r1.EL_ID);
            }


            // The remaining steps run only if TableFill_IDF_ELEMENTS_REST_M leaves isError false.
            TableFill_IDF_ELEMENTS_REST_M(uNITS_CO_ORDS, ref   isError);

            if (!isError)
            {

                List<string> cATESforLined = new List<string> { "BEFL", "FPFL", "REFL", "TEFL" };

                // Lined-piping handling runs only when at least one source row has one of the
                // listed classes.
                if (SOURCE_TBLs.Select(r => r.SOUR_CATE).Distinct().Where(r => cATESforLined.Contains(r)).Count() > 0)
                {
                    ProcessforLinedPiping();
                }

                // The highest element id is passed by reference to the split step, which starts
                // from it. An empty table gives 0.
                int maxElement = CII_EL_TBLs.Count > 0 ? CII_EL_TBLs.Max(r => r.EL_ID) : 0;


                TableFill_IDF_ELEMENTS_SPLIT_BY_REST_M( ref maxElement);


                foreach (int sUPPNODE in REF_REST_TBLs.Select(r => r.REST_NODE).Distinct())
                {

                    // For each restraint node, the reference element is the largest-OD element
                    // touching the node. Ties go to the one with the smallest |VY|, that is, the
                    // most horizontal. A node with no element leaves its restraints unchanged.
                    var bk = ((from r in CII_EL_TBLs.Where(r => r.EL_FROM == sUPPNODE || r.EL_TO == sUPPNODE)
                               orderby r.EL_OD descending
                               select r).ThenBy(r => r.EL_REF_VY.Abs())).FirstOrDefault();

                    if (bk != null)
                    {
                        // The horizontal part of the element's direction is taken and normalised.
                        // For example, (0.6, 0.8, 0) becomes (1, 0, 0). A vertical element gives a
                        // zero vector, which the length check keeps from being normalised.
                        Vector3D hh = new Vector3D(bk.EL_REF_VX, 0, bk.EL_REF_VZ);

                        if (hh.Length > 0)
                            hh.Normalize();

                        // Every restraint at the node gets the same size label and horizontal
                        // vector.
                        foreach (var r1 in REF_REST_TBLs.Where(r => r.REST_NODE == sUPPNODE))
                        {
                            r1.REST_R_PSIZE = bk.EL_REF_PSIZE;
                            r1.REST_VHH = hh;
                        }
                    }

                }

            }




        }



    
    }
}
