/*
 * Parses PCF text lines into trimmed point text, a connection code, coordinates and bore size,
 * removes duplicate components from SOURCE_TBLs, collects elbow nodes and fills continuation
 * records from element and coordinate tables. The two static parsers return their extra results
 * through ref parameters. The instance methods read and change the shared lists SOURCE_TBLs,
 * CONTINUATION_TBLs, CII_EL_TBLs and CII_COOR_TBLs in place. The continuation fill keeps only
 * records that receive a nonzero direction, so CII_EL_TBLs and CII_COOR_TBLs must be filled before
 * it runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO.Compression;
using RalleTro.Extensions;
using RalleTro.Tools;



namespace RalleTro.S_GenM
{
    public partial class SGenM
    {

        /// <summary>
        /// Counts word starts, where a non-space follows a space. At the fifth such start the text
        /// before it becomes the result and the two characters there go to sOUR_PCF_CONN. For
        /// example, "END-POINT 1 2 3 4 SW" returns "END-POINT 1 2 3 4" with "SW". With six words or
        /// fewer, the whole trimmed text is returned and sOUR_PCF_CONN is left unchanged.
        /// </summary>
        public static string TrimPoint_PCF(string st1, ref string sOUR_PCF_CONN)
        {
            string sTrim;
            string st2;
            int i, sp;
            sTrim = st1.Trim();
            sp = 0;
            st2 = sTrim;
            for (i = 2; i <= sTrim.Length; i++)
            {
                if (sTrim.Mid(i - 1, 1) == " " && sTrim.Mid(i, 1) != " ")
                {
                    sp += 1;
                }
                if (sp == 5 && sTrim.Mid(i, 1) != " ")
                {
                    st2 = sTrim.Left(i - 1).Trim();
                    sOUR_PCF_CONN = sTrim.Mid(i, 2);
                    break;
                }
            }
            sTrim = st2;
            return sTrim;
        }





        /// <summary>
        /// Token 0 is skipped. For flag 0, "X 100 200 300" gives x=-200, y=300, z=-100. For flag 1
        /// it gives x=100, y=300, z=-200. Any other flag leaves x1, y1 and z1 as they were, and the
        /// return value is 1 in every case.
        /// </summary>
        public static int GetCoordinatesFromString_PCF(string eL_COORD, ref double x1, ref double y1, ref double z1, int flag_COORD,ref double pSIZEN,string uNITS_BORE)
        {
            //-- flag=0 ---> x=dEast y=dNorth z=dElevation
            //-- flag=1 ---> x=dEast y=dElevation z=dNorth
            //---- Return 1--->X,Y,Z
            //----   :2-->PSIZE IN NPS
            string[] st;
            int res = 1;
            st = eL_COORD.SplitSpace(1);
            switch (flag_COORD)
            {
                case 0:
                    x1 = st[2].ToDouble() * -1;
                    y1 = st[3].ToDouble();
                    z1 = st[1].ToDouble() * -1;
                    break;
                case 1:
                    x1 = st[1].ToDouble();
                    y1 = st[3].ToDouble();
                    z1 = st[2].ToDouble() * -1;
                    break;
            }
            // A fifth token holds the bore. With "INCH" units it is read as is. Otherwise it is
            // read as an integer and converted through PSizeFromSI and PSize_NPS_INCH.
            if (st.Length - 1 >= 4)
            {
                switch (uNITS_BORE)
                {
                    case "INCH":
                        pSIZEN = st[4].ToDouble();
                        break;
                    default:
                        pSIZEN = st[4].ToInt32().PSizeFromSI().PSize_NPS_INCH();
                        break;
                }

            }
            else
            {
                pSIZEN =0.0;
            }


            return res;
        }

        /// <summary>
        /// Each component is reduced to the node pair formed by its type-3 and type-4 rows (same
        /// FID and component number). Components that share a node pair with one of lower FID are
        /// deleted. The same is then done for the pair formed by type-1 and type-2 rows.
        /// </summary>
        private void DeleteDuplicateComponets( )
        {
            //@@ operation
            // to delet duplicate items inline in SOURCE_TBL
            var rs1_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3)
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4) on
                        new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                        select new { r1.SOUR_FID, NODE1 = r1.SOUR_NODE, NODE2 = r2.SOUR_NODE, r1.SOUR_COMP_NO };

            // Because of the strict FID comparison, of three components on one node pair the
            // lowest FID survives and the other two are deleted.
            var rs1_2 = from q in rs1_1
                        join b in rs1_1 on new { q.NODE1, q.NODE2 } equals new { b.NODE1, b.NODE2 }
                        where q.SOUR_FID < b.SOUR_FID
                        select b.SOUR_COMP_NO;

            if (rs1_2.Count() > 0)
            {
                List<int> del_COMP_NO = rs1_2.ToList();
                // Removes every row of the listed component numbers, whatever its node type, not
                // only the rows used for matching.
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }

            //@@ deleting dumy component(duplicate)

            var rz1_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1)
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on
                        new { r1.SOUR_FID, r1.SOUR_COMP_NO } equals new { r2.SOUR_FID, r2.SOUR_COMP_NO }
                        select new { r1.SOUR_FID, NODE1 = r1.SOUR_NODE, NODE2 = r2.SOUR_NODE, r1.SOUR_COMP_NO };

            // Runs on the list already pruned by the first pass, so components deleted there are
            // not matched again.
            var rz1_2 = from q in rz1_1
                        join b in rz1_1 on new { q.NODE1, q.NODE2 } equals new { b.NODE1, b.NODE2 }
                        where q.SOUR_FID < b.SOUR_FID
                        select b.SOUR_COMP_NO;
            if (rz1_2.Count() > 0)
            {
                List<int> del_COMP_NO = rz1_2.ToList();
                SOURCE_TBLs.RemoveAll(r => del_COMP_NO.Contains(r.SOUR_COMP_NO));
            }


        }


        /// <summary>
        /// Starts from the type-3 nodes of elbow, bend and trap-angle rows.
        /// </summary>
        private List<int> Return_NODES_ELBW_PCF_M(List<SOURCE_TBL> sOURCE_TBLs)
        {
            List<int> pCFNODE_ELBW = sOURCE_TBLs.Where(r => (r.SOUR_CATE.Contains("ELBOW") || r.SOUR_CATE.Contains("BEND") || r.SOUR_CATE.Contains("TRAP-ANGLE"))  && r.SOUR_NODE_TYPE == 3 && r.SOUR_NODE.HasValue).Select(r => r.SOUR_NODE.Value).ToList();


            // Finds the type-3 nodes of components that have an SKEY row ending in "EL**" and
            // whose type-1 row has connection SW or SC.
            var rs1_1 = from r1 in sOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY") && r.SOUR_CONTENTS.EndsWith("EL**"))
                        join r2 in sOURCE_TBLs.Where(r => (r.SOUR_CATE.Contains("ELBOW") || r.SOUR_CATE.Contains("BEND") || r.SOUR_CATE.Contains("TRAP-ANGLE")) && r.SOUR_NODE_TYPE == 1 && (r.SOUR_PCF_CONN == "SW" || r.SOUR_PCF_CONN == "SC")) on
                                r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                        select r1 into q
                        join s3 in sOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 3 && r.SOUR_NODE.HasValue) on q.SOUR_COMP_NO equals s3.SOUR_COMP_NO
                        select s3.SOUR_NODE;

            if (rs1_1.Count() > 0)
            {
                // Removes by node value, so every occurrence of a matched node number leaves the
                // list.
                pCFNODE_ELBW.RemoveAll(r => rs1_1.Contains(r));
            }
            

            return pCFNODE_ELBW;
        }




        private void TableFill_PCF_CONTINUATIONs()
        {
            int node;
            double xvalue = 0.0, yvalue = 0.0, zvalue = 0.0;

            foreach (CONTINUATION_TBL r in CONTINUATION_TBLs)
            {
                node = r.CONTI_NODE;
                // Takes the first element touching the node, whichever end it is on.
                CII_EL_TBL r1 = CII_EL_TBLs.Where(r3 => (r3.EL_FROM == node || r3.EL_TO == node)).FirstOrDefault();
                CII_COOR_TBL r1_1 = CII_COOR_TBLs.Where(r3 => r3.COOR_NODE == node).FirstOrDefault();
                // A node with coordinates but no element moves to the nearest other coordinate
                // node if it lies within the tolerance. That is 6 when EL_PRITERO.UNIT_L casts to
                // 0, else 0.25.
                if (r1 == null && r1_1 != null)
                {
                    var rs5 = CII_COOR_TBLs.Where(r3 => r3.COOR_NODE != node).OrderBy(r3 => MyFunctions.Dis(r3.COOR_X, r3.COOR_Y, r3.COOR_Z, r1_1.COOR_X, r1_1.COOR_Y, r1_1.COOR_Z))
                                .Select(r3 => new { r3.COOR_NODE, dif = MyFunctions.Dis(r3.COOR_X, r3.COOR_Y, r3.COOR_Z, r1_1.COOR_X, r1_1.COOR_Y, r1_1.COOR_Z) }).FirstOrDefault();
                    if (rs5.dif < ((int)EL_PRITERO.UNIT_L == 0 ? 6 : 0.25))
                    {
                        node = rs5.COOR_NODE;
                        r1 = CII_EL_TBLs.Where(r3 => (r3.EL_FROM == node || r3.EL_TO == node)).FirstOrDefault();
                        // If the nearby node also has no element, r1 stays null and the record is
                        // left as it was.
                        if (r1 != null)
                        {
                            r1_1 = CII_COOR_TBLs.Where(r3 => r3.COOR_NODE == node).FirstOrDefault();
                        }
                    }
                }
                if (r1 != null && r1_1 != null)
                {
                    // At the element's FROM end the reference vector is negated, so (0,0,1) is
                    // stored as (0,0,-1). At the TO end it is kept.
                    if (r1.EL_FROM == node)
                    {
                        xvalue = -r1.EL_REF_VX;
                        yvalue = -r1.EL_REF_VY;
                        zvalue = -r1.EL_REF_VZ;
                    }
                    else
                    {
                        xvalue = r1.EL_REF_VX;
                        yvalue = r1.EL_REF_VY;
                        zvalue = r1.EL_REF_VZ;
                    }
                    // Stores the node that was actually matched, which may be the nearby node
                    // instead of the original one.
                    r.CONTI_NODE = node; r.CONTI_PSIZE = r1.EL_REF_PSIZE;
                    r.CONTI_VX = xvalue.Round(3);
                    r.CONTI_VY = yvalue.Round(3);
                    r.CONTI_VZ = zvalue.Round(3);
                    r.CONTI_X = r1_1.COOR_X;
                    r.CONTI_Y = r1_1.COOR_Y;
                    r.CONTI_Z = r1_1.COOR_Z;
                }
            }
            //--- To delete unused items
            CONTINUATION_TBLs.RemoveAll(r => r.CONTI_VX == 0 && r.CONTI_VY == 0 && r.CONTI_VZ == 0);
        }


    }
}
