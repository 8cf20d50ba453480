/*
 * Splits pipe elements at support restraints that lie between their end nodes, so that each such
 * restraint becomes a node shared by two consecutive elements. For every PIPE or FPFL element
 * whose component has type-11 restraints on nodes that no element starts or ends at, the method
 * sorts those restraint nodes by distance from the element's start. It then builds a chain of new
 * elements: start → restraint nodes → end. Each new element copies the original's properties and
 * takes its coordinate deltas from CII_COOR_TBLs. New elements get IDs from the caller's counter
 * mAXELID and fresh negative component numbers. They are added, and the originals removed, only
 * after every element has been scanned; a flag is raised when any split happened.
 */
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Generates Modified ELEMENTS for all SUPPORT REST to ensure All REST are on Nodal Points.
        /// </summary>
        private void TableFill_IDF_ELEMENTS_SPLIT_BY_REST_M(ref int mAXELID)
        {
            int i = 0; int j = 0; int INELREFNO = 0; double EX1 = 0; double EY1 = 0; double EZ1 = 0;

            // COLL starts at the smallest existing component number, or at 0 if that number is
            // positive or none is set. It is decremented before each use, so every generated
            // element gets a negative number below all existing ones. For example, an existing
            // minimum of 5 gives COLL 0 and a first new number of -1; an existing minimum of -3
            // gives -4 first.
            int TEMPFROM = 0; int COLL = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value));

            // New elements are buffered here instead of being added to CII_EL_TBLs inside the
            // loop. The outer query enumerates that list, so adding to it during enumeration would
            // throw, and the inner queries would also see the new elements' nodes.
            List<CII_EL_TBL> CII_EL_TBLs_AddList = new List<CII_EL_TBL>();
            // Holds the EL_IDs, not component numbers, of split elements that are removed at the
            // end. New pieces take fresh IDs from mAXELID, so that removal leaves them in place.
            List<int> DEL_COMPS = new List<int>();

            /** Check every ELEMENT **/
            var query = from r1 in CII_EL_TBLs
                        where r1.EL_REF_CLASS == "PIPE" || r1.EL_REF_CLASS == "FPFL"
                        join r2 in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11).Select(r => new { r.REST_MCOMP_NO }).Distinct() on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                        select new { r1.EL_ID, EL_REF_COMP_NO = r1.EL_REF_COMP_NO };
            // One row for each PIPE or FPFL element whose component number matches a component
            // having at least one type-11 restraint.
            foreach (var r1_1 in query)
            {
                j++;
                /** Check every SUPPORT REST on that ELEMENT **/
                var query2 = (from r in REF_REST_TBLs
                              where r.REST_MCOMP_TYPE == 11 && r.REST_MCOMP_NO == r1_1.EL_REF_COMP_NO
                              select new { r.REST_NODE, r.REST_MCOMP_NO }).Distinct();

                // Left anti-join: keeps only restraint nodes that are neither EL_FROM nor EL_TO of
                // any element. Restraints already on a nodal point need no split.
                var query2_1 = (from r1 in query2
                                join r2 in (from r1 in CII_EL_TBLs.Select(r1 => new { NODE = r1.EL_FROM }).Distinct()
                                            .Union(from r2 in CII_EL_TBLs.Select(r2 => new { NODE = r2.EL_TO }).Distinct()
                                                   select r2)
                                            select r1).Distinct() on r1.REST_NODE equals r2.NODE into rs2D
                                from r2 in rs2D.DefaultIfEmpty()
                                where r2 == null
                                select r1);

                // For the current element only, pairs each remaining restraint node with the
                // coordinates of the element's start, its end and the restraint node itself. Rows
                // whose node has no coordinate entry drop out of the inner joins. Ordering by
                // distance from the start node sets the order in which restraint nodes are visited
                // along the element.
                var query2_2 = from r1 in CII_EL_TBLs
                               where r1.EL_ID == r1_1.EL_ID
                               join r2 in query2_1 on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                               join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE
                               join r4 in CII_COOR_TBLs on r1.EL_TO equals r4.COOR_NODE
                               join r5 in CII_COOR_TBLs on r2.REST_NODE equals r5.COOR_NODE
                               orderby MyFunctions.Dis(r3.COOR_X, r3.COOR_Y, r3.COOR_Z, r5.COOR_X, r5.COOR_Y, r5.COOR_Z)
                               select new
                               {
                                   // Copied unchanged into every generated piece. X1..Z1 are the
                                   // start coordinates, X2..Z2 the restraint node, X3..Z3 the end.
                                   EL_FROM = r1.EL_FROM,
                                   EL_TO = r1.EL_TO,
                                   EL_REF_FID = r1.EL_REF_FID,
                                   EL_MATCODE = r1.EL_MATCODE,
                                   EL_OD = r1.EL_OD,
                                   EL_THK = r1.EL_THK,
                                   EL_REF_CLASS = r1.EL_REF_CLASS,
                                   EL_REF_PIPESPEC = r1.EL_REF_PIPESPEC,
                                   EL_REF_PSIZE = r1.EL_REF_PSIZE,
                                   EL_REF_PSCH = r1.EL_REF_PSCH,
                                   EL_REF_LINENO = r1.EL_REF_LINENO,
                                   EL_REF_AREA = r1.EL_REF_AREA,
                                   EL_REF_BRAN = r1.EL_REF_BRAN,
                                   EL_REF_VX = r1.EL_REF_VX,
                                   EL_REF_VY = r1.EL_REF_VY,
                                   EL_REF_VZ = r1.EL_REF_VZ,
                                   EL_UNIT_L = r1.EL_UNIT_L,
                                   REST_MCOMP_NO = r2.REST_MCOMP_NO,
                                   NEW_NODE = r2.REST_NODE,
                                   COOR_NODE = r2.REST_NODE,
                                   X1 = r3.COOR_X,
                                   Y1 = r3.COOR_Y,
                                   Z1 = r3.COOR_Z,
                                   X2 = r5.COOR_X,
                                   Y2 = r5.COOR_Y,
                                   Z2 = r5.COOR_Z,
                                   X3 = r4.COOR_X,
                                   Y3 = r4.COOR_Y,
                                   Z3 = r4.COOR_Z
                               };

                // query2_2 is deferred, so Count() and First() each run it again. The results stay
                // the same because CII_EL_TBLs does not change until after the outer loop. No rows
                // means all restraints are already on nodes, and the element is kept as it is.
                if (query2_2.Count() > 0)
                {
                    DEL_COMPS.Add(r1_1.EL_ID);
                    // i counts processed rows so the last row can be detected. TEMPFROM and
                    // EX1..EZ1 track the node and coordinates where the next piece starts,
                    // beginning at the element's start.
                    i = 0;
                    TEMPFROM = query2_2.First().EL_FROM;
                    EX1 = query2_2.First().X1;
                    EY1 = query2_2.First().Y1;
                    EZ1 = query2_2.First().Z1;
                    foreach (var r5 in query2_2)
                    {
                        //make all elements in this pipe fit for a step ways update of removed elements
                        i++;
                        // A piece is created only when the restraint node differs from the current
                        // start. Otherwise no zero-length element is made and the start stays
                        // where it is.
                        if (TEMPFROM != r5.NEW_NODE)
                        {
                            CII_EL_TBLs_AddList.Add(new CII_EL_TBL());
                            // ++mAXELID advances the caller's counter, so IDs continue after the
                            // value passed in. For example, 40 becomes 41, 42 and 43 for an
                            // element split at two nodes.
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_ID = ++mAXELID;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_FROM = TEMPFROM;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_TO = r5.NEW_NODE;
                            --COLL;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_COMP_NO = COLL;
                            // The delta is the restraint node minus the previous piece's start
                            // point, not minus the original start, so the pieces chain end to end.
                            // Example: start node 10 at (0,0,0), end node 20 at (6,0,0),
                            // restraints at node 15 (4,0,0) and node 12 (2,0,0). Sorting visits 12
                            // first and then 15, giving pieces 10→12 with DX 2 and 12→15 with DX
                            // 2.
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DX = (r5.X2 - EX1);
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DY = (r5.Y2 - EY1);
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DZ = (r5.Z2 - EZ1);

                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_FID = r5.EL_REF_FID;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_MATCODE = r5.EL_MATCODE;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_OD = r5.EL_OD;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_THK = r5.EL_THK;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_CLASS = r5.EL_REF_CLASS;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PIPESPEC = r5.EL_REF_PIPESPEC;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PSIZE = r5.EL_REF_PSIZE;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PSCH = r5.EL_REF_PSCH;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_LINENO = r5.EL_REF_LINENO;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_AREA = r5.EL_REF_AREA;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_BRAN = r5.EL_REF_BRAN;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VX = r5.EL_REF_VX;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VY = r5.EL_REF_VY;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VZ = r5.EL_REF_VZ;
                            CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_UNIT_L = r5.EL_UNIT_L;

                            // The restraint node becomes the start point of the next piece.
                            EX1 = r5.X2;
                            EY1 = r5.Y2;
                            EZ1 = r5.Z2;

                            TEMPFROM = r5.NEW_NODE;
                        }

                        // On the last row, after that row's own piece is made, a closing piece
                        // runs from the last restraint node to the original end. In the example
                        // this is 15→20 with DX 6 - 4 = 2.
                        if (i == query2_2.Count())
                        {
                            // The closing piece is skipped if the chain already ended on EL_TO.
                            if (TEMPFROM != r5.EL_TO)
                            {
                                CII_EL_TBLs_AddList.Add(new CII_EL_TBL());
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_ID = ++mAXELID;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_FROM = TEMPFROM;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_TO = r5.EL_TO;
                                --COLL;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_COMP_NO = COLL;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DX = (r5.X3 - EX1);
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DY = (r5.Y3 - EY1);
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_DZ = (r5.Z3 - EZ1);

                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_FID = r5.EL_REF_FID;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_MATCODE = r5.EL_MATCODE;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_OD = r5.EL_OD;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_THK = r5.EL_THK;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_CLASS = r5.EL_REF_CLASS;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PIPESPEC = r5.EL_REF_PIPESPEC;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PSIZE = r5.EL_REF_PSIZE;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_PSCH = r5.EL_REF_PSCH;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_LINENO = r5.EL_REF_LINENO;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_AREA = r5.EL_REF_AREA;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_BRAN = r5.EL_REF_BRAN;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VX = r5.EL_REF_VX;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VY = r5.EL_REF_VY;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_REF_VZ = r5.EL_REF_VZ;
                                CII_EL_TBLs_AddList[CII_EL_TBLs_AddList.Count - 1].EL_UNIT_L = r5.EL_UNIT_L;
                            }
                        }
                    }
                }
            }

            /** Add machted ELEMENTS to model **/
            if (CII_EL_TBLs_AddList.Count() > 0)
            {
                // Added only now, once every query has finished enumerating CII_EL_TBLs.
                CII_EL_TBLs.AddRange(CII_EL_TBLs_AddList);
                // Set only when at least one piece was generated. Removing the split originals
                // follows, so the model never holds an original and its pieces at the same time
                // once the method returns.
                FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = true;
            }
            /** Remove ELEMENTS splitted in 2 before **/
            if (DEL_COMPS.Count() > 0)
                CII_EL_TBLs.RemoveAll(r => DEL_COMPS.Contains(r.EL_ID));
        }
    }
}
