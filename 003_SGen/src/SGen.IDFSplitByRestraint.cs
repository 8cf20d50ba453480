/*
 * Splits pipe elements at the restraint nodes that lie along them. PIPE or FPFL elements whose
 * component number has a type-11 restraint are picked out. For each one, restraint nodes that are
 * not yet the end of any element are ordered by distance from the element's FROM point and chained
 * into new elements FROM→node→…→TO. The new elements are gathered in a separate list, then
 * appended to CII_EL_TBLs, and the originals are removed by ID. mAXELID is advanced by reference,
 * and FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET is set when any split happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using ADODB;

namespace S_Gen{
    public partial class SGen
    {
        /// <summary>
        /// mAXELID should hold the highest element ID on entry, because each new element takes the
        /// next value. The originals are later removed by ID, so new IDs must not repeat theirs.
        /// The caller gets the final value back.
        /// </summary>
        private void TableFill_IDF_ELEMENTS_SPLIT_BY_REST(ref int mAXELID)
        {
            int lASTREST = 0, ii = 0; double x1 = 0, y1 = 0, z1 = 0;
            int compIDPIPE = 0;
            // Starting point for new component numbers: zero or the lowest existing one, whichever
            // is smaller. It is decremented before each use, so new numbers fall below every
            // existing one. For example, a lowest existing value of 5 starts at 0 and gives -1,
            // -2, …, while a lowest of -3 gives -4, -5, ….
            int mINCOMPID = Math.Min(0, (CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0) ? 0 : 
                CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));
            

            // Restraint component numbers are made distinct before the join, so each matching
            // element appears here once even when several type-11 restraints share its component
            // number.
            var plidsL = CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE" || r.EL_REF_CLASS == "FPFL")
                .Join(REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11).Select(r => new { REST_MCOMP_NO = r.REST_MCOMP_NO }).Distinct(), 
                r1 => r1.EL_REF_COMP_NO, r2 => (int?)r2.REST_MCOMP_NO, (r1, r2) => new { EL_ID = r1.EL_ID, EL_REF_COMP_NO = r1.EL_REF_COMP_NO }).ToList();

            // New elements are buffered here rather than added to CII_EL_TBLs at once. The
            // deferred queries below re-read CII_EL_TBLs on every enumeration, and they must see
            // the unsplit table.
            List<CII_EL_TBL> gg = new List<CII_EL_TBL>();

            // IDs of the elements that were split; they are removed only after all pipes are
            // processed.
            List<int> dEL_COMPS = new List<int>();
            foreach (var r1 in plidsL)
            {
                compIDPIPE++;

                // get which pipe has rest and the corrslt RESTNODE from REF_REST_TBL and split the pipe at that node with the FROM node in CII_EL_Tbl
                var plRESTNODEL = REF_REST_TBLs.Where(r => r.REST_MCOMP_NO == r1.EL_REF_COMP_NO)
                    .Select(r => new { REST_NODE = r.REST_NODE, REST_MCOMP_NO = r.REST_MCOMP_NO }).Distinct();

                // Left anti-join: keeps only restraint nodes that appear as neither EL_FROM nor
                // EL_TO of any element, so a pipe is not split at a node it already ends on.
                var plRESTNODEL1 = plRESTNODEL.GroupJoin(CII_EL_TBLs.Select(r1 => new { NODE = r1.EL_FROM }).Distinct()
                                .Union(CII_EL_TBLs.Select(r2 => new { NODE = r2.EL_TO }).Distinct()),
                                r1 => r1.REST_NODE, r2 => r2.NODE, (r1, rs2D) => new { r1, rs2D })
                                .SelectMany(a => a.rs2D.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                                .Where(a => a.r2 == null).Select(a => a.a.r1);



                // Adds the coordinates of FROM, TO and the restraint node, and sorts restraint
                // nodes by distance from FROM so that they are chained in order along the pipe. A
                // restraint node with no coordinate row drops out of the inner join. The query is
                // deferred and is re-run by each Count() and First() call.
                var plRESTNODEL2 = CII_EL_TBLs.Where(r => r.EL_ID == r1.EL_ID).Join(plRESTNODEL1, 
                    r1 => r1.EL_REF_COMP_NO, r2 => (int?)r2.REST_MCOMP_NO, (r1, r2) => new  {
                    r1 = r1, r2 = r2
                }).Join(CII_COOR_TBLs, a => a.r1.EL_FROM, r3 => r3.COOR_NODE, (a, r3) => 
                        new  { a = a, r3 = r3 }).Join(CII_COOR_TBLs, a => a.a.r1.EL_TO, r4 => r4.COOR_NODE, (a, r4) => 
                            new  { a = a, r4 = r4 }).Join(CII_COOR_TBLs, a => a.a.a.r2.REST_NODE, r5 => r5.COOR_NODE, (a, r5) => 
                                new  { a = a, r5 = r5 }).OrderBy(a => 
                                        (MyFunctions.Dis(a.a.a.r3.COOR_X, a.a.a.r3.COOR_Y, a.a.a.r3.COOR_Z, a.r5.COOR_X, a.r5.COOR_Y, a.r5.COOR_Z)))
                    .Select(a => new
                    {
                        EL_FROM = a.a.a.a.r1.EL_FROM,
                        EL_TO = a.a.a.a.r1.EL_TO,
                        EL_REF_FID = a.a.a.a.r1.EL_REF_FID,
                        EL_MATCODE = a.a.a.a.r1.EL_MATCODE,
                        EL_OD = a.a.a.a.r1.EL_OD,
                        EL_THK = a.a.a.a.r1.EL_THK,
                        EL_REF_CLASS = a.a.a.a.r1.EL_REF_CLASS,
                        EL_REF_PIPESPEC = a.a.a.a.r1.EL_REF_PIPESPEC,
                        EL_REF_PSIZE = a.a.a.a.r1.EL_REF_PSIZE,
                        EL_REF_PSCH = a.a.a.a.r1.EL_REF_PSCH,
                        EL_REF_LINENO = a.a.a.a.r1.EL_REF_LINENO,
                        EL_REF_AREA = a.a.a.a.r1.EL_REF_AREA,
                        EL_REF_BRAN = a.a.a.a.r1.EL_REF_BRAN,
                        EL_REF_VX = a.a.a.a.r1.EL_REF_VX,
                        EL_REF_VY = a.a.a.a.r1.EL_REF_VY,
                        EL_REF_VZ = a.a.a.a.r1.EL_REF_VZ,
                        EL_UNIT_L = a.a.a.a.r1.EL_UNIT_L,
                        REST_MCOMP_NO = a.a.a.a.r2.REST_MCOMP_NO,
                        NEW_NODE = a.a.a.a.r2.REST_NODE,
                        REST_NODE = a.a.a.a.r2.REST_NODE,
                        X1 = a.a.a.r3.COOR_X,
                        Y1 = a.a.a.r3.COOR_Y,
                        Z1 = a.a.a.r3.COOR_Z,
                        X2 = a.r5.COOR_X,
                        Y2 = a.r5.COOR_Y,
                        Z2 = a.r5.COOR_Z,
                        X3 = a.a.r4.COOR_X,
                        Y3 = a.a.r4.COOR_Y,
                        Z3 = a.a.r4.COOR_Z
                    });

                if (plRESTNODEL2.Count() > 0)
                {
                    dEL_COMPS.Add(r1.EL_ID);

                    // The chain starts at the original FROM node and its coordinates; each segment
                    // then starts where the previous one ended.
                    ii = 0; lASTREST = plRESTNODEL2.First().EL_FROM;
                    x1 = plRESTNODEL2.First().X1; y1 = plRESTNODEL2.First().Y1;
                    z1 = plRESTNODEL2.First().Z1;
                    foreach (var r in plRESTNODEL2)
                    {

                        ii++;

                        // A node equal to the current start would give a zero-length element, so
                        // it is skipped.
                        if (lASTREST != r.NEW_NODE)
                        {
                            mAXELID++;
                            gg.Add(new CII_EL_TBL());
                            gg[gg.Count - 1].EL_ID = mAXELID;
                            gg[gg.Count - 1].EL_FROM = lASTREST;
                            gg[gg.Count - 1].EL_TO = r.NEW_NODE;
                            mINCOMPID--;
                            gg[gg.Count - 1].EL_REF_COMP_NO = mINCOMPID;
                            // Deltas run from the previous point to this restraint node. For
                            // example, with FROM at (0,0,0) and restraints at x=300 and x=600, the
                            // segments get DX 300 and then 300.
                            gg[gg.Count - 1].EL_DX = r.X2 - x1;
                            gg[gg.Count - 1].EL_DY = r.Y2 - y1;
                            gg[gg.Count - 1].EL_DZ = r.Z2 - z1;
                            gg[gg.Count - 1].EL_REF_FID = r.EL_REF_FID;
                            gg[gg.Count - 1].EL_MATCODE = r.EL_MATCODE;
                            gg[gg.Count - 1].EL_OD = r.EL_OD;
                            gg[gg.Count - 1].EL_THK = r.EL_THK;
                            gg[gg.Count - 1].EL_REF_CLASS = r.EL_REF_CLASS;
                            gg[gg.Count - 1].EL_REF_PIPESPEC = r.EL_REF_PIPESPEC;
                            gg[gg.Count - 1].EL_REF_PSIZE = r.EL_REF_PSIZE;
                            gg[gg.Count - 1].EL_REF_PSCH = r.EL_REF_PSCH;
                            gg[gg.Count - 1].EL_REF_LINENO = r.EL_REF_LINENO;
                            gg[gg.Count - 1].EL_REF_AREA = r.EL_REF_AREA;
                            gg[gg.Count - 1].EL_REF_BRAN = r.EL_REF_BRAN;
                            gg[gg.Count - 1].EL_REF_VX = r.EL_REF_VX;
                            gg[gg.Count - 1].EL_REF_VY = r.EL_REF_VY;
                            gg[gg.Count - 1].EL_REF_VZ = r.EL_REF_VZ;
                            gg[gg.Count - 1].EL_UNIT_L = r.EL_UNIT_L;
                            x1 = r.X2;
                            y1 = r.Y2;
                            z1 = r.Z2;
                            lASTREST = r.NEW_NODE;
                        }
                        // After the last restraint node, a closing segment is needed to reach the
                        // original TO node.
                        if (ii == plRESTNODEL2.Count())
                        {
                            if (lASTREST != r.EL_TO)
                            {
                                mAXELID++;
                                gg.Add(new CII_EL_TBL());
                                gg[gg.Count - 1].EL_ID = mAXELID;
                                gg[gg.Count - 1].EL_FROM = lASTREST;
                                gg[gg.Count - 1].EL_TO = r.EL_TO;
                                mINCOMPID--;
                                gg[gg.Count - 1].EL_REF_COMP_NO = mINCOMPID;
                                // Closing delta from the last point to TO. Continuing the example
                                // with TO at x=1000, the last segment gets DX 400. The deltas sum
                                // to the original span of 1000.
                                gg[gg.Count - 1].EL_DX = r.X3 - x1;
                                gg[gg.Count - 1].EL_DY = r.Y3 - y1;
                                gg[gg.Count - 1].EL_DZ = r.Z3 - z1;
                                gg[gg.Count - 1].EL_REF_FID = r.EL_REF_FID;
                                gg[gg.Count - 1].EL_MATCODE = r.EL_MATCODE;
                                gg[gg.Count - 1].EL_OD = r.EL_OD;
                                gg[gg.Count - 1].EL_THK = r.EL_THK;
                                gg[gg.Count - 1].EL_REF_CLASS = r.EL_REF_CLASS;
                                gg[gg.Count - 1].EL_REF_PIPESPEC = r.EL_REF_PIPESPEC;
                                gg[gg.Count - 1].EL_REF_PSIZE = r.EL_REF_PSIZE;
                                gg[gg.Count - 1].EL_REF_PSCH = r.EL_REF_PSCH;
                                gg[gg.Count - 1].EL_REF_LINENO = r.EL_REF_LINENO;
                                gg[gg.Count - 1].EL_REF_AREA = r.EL_REF_AREA;
                                gg[gg.Count - 1].EL_REF_BRAN = r.EL_REF_BRAN;
                                gg[gg.Count - 1].EL_REF_VX = r.EL_REF_VX;
                                gg[gg.Count - 1].EL_REF_VY = r.EL_REF_VY;
                                gg[gg.Count - 1].EL_REF_VZ = r.EL_REF_VZ;
                                gg[gg.Count - 1].EL_UNIT_L = r.EL_UNIT_L;
                            }
                        }
                    }
                } // if this pipe has rest
            }

            // The split elements are appended only after the loop, once every pipe has been read
            // from the unchanged table.
            if (gg.Count() > 0)
            {
                CII_EL_TBLs.AddRange(gg);
                FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = true;
            }

            // Originals are removed after the new elements are added; this relies on the new IDs
            // differing from theirs.
            if (dEL_COMPS.Count() > 0)
            {
                CII_EL_TBLs.RemoveAll(r => dEL_COMPS.Contains(r.EL_ID));
            }
        }

    }
}
