/*
 * Splits pipe, fixed-pipe and tee elements in CII_EL_TBLs at the nodes of restraints of type 11 or
 * 13 that belong to the same component, so that each restraint lands on an element end. For each
 * affected element, the restraint nodes are sorted by distance from the element's start node. They
 * are then chained into new elements (start, first restraint, next restraint, …, end), with
 * coordinate deltas taken from CII_COOR_TBLs and all reference data copied from the original. New
 * elements are collected first, added to the table after every query has finished, and then the
 * originals are removed and FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET is set. Tee elements are split
 * only at restraints that lie on their run, as tested by IsOnTeeRun.
 */
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {

        /// <summary>
        /// mAXELID is passed by ref and is advanced once for each new element, so the caller sees
        /// the last EL_ID written.
        /// </summary>
        void TableFill_PCF_ELEMENTS_SPLIT_BY_REST_M(ref int mAXNODE, ref int mAXELID, int flag_COORD,
            string uNITS_BORE, string uNITS_CO_ORDS)
        {
            int count = 0;
            int COUNT = 0;
            double x1 = 0, y1 = 0, z1 = 0;

            int dEL_EL_FID = 0;
            // New component numbers count down from the smaller of 0 and the lowest non-null
            // EL_REF_COMP_NO, which is 0 when there is none. For example, if the lowest is 5, the
            // start is 0 and new elements get -1, -2, -3; if the lowest is -4, they get -5, -6,
            // and so on.
            int mAXELEID = Math.Min(0, this.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null)
                .Count() == 0 ? 0 : this.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null)
                .Min(r => r.EL_REF_COMP_NO.Value));

            var dEL_ELIDs = new List<int>();
            var iNsertedELements = new List<CII_EL_TBL>();
            // Restraints at a bend's reference node are excluded in both queries below, so they
            // never cause a split here.
            var nodes_bend = this.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
            // The restraint side is reduced to distinct component numbers, so an element with
            // several restraints appears in q1 only once for its component.
            var q1 = from r1 in this.CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE" ||
            r.EL_REF_CLASS == "PIPE-FIXED" || r.EL_REF_CLASS == "TEE")
                     join r2 in this.REF_REST_TBLs.Where(r => !nodes_bend.Contains(r.REST_NODE) &&
                    (r.REST_MCOMP_TYPE == 11 ||
             r.REST_MCOMP_TYPE == 13)).Select(r => new { r.REST_MCOMP_NO })
                    .Distinct() on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                     orderby r1.EL_REF_COMP_NO
                     select new { r1.EL_ID, r1.EL_REF_COMP_NO };
            foreach (var r0 in q1)
            {
                COUNT++;
                // This gives one row per distinct restraint node on the element. Each row carries
                // the coordinates of the from node (X1..Z1), the restraint node (X2..Z2) and the
                // to node (X3..Z3). A row drops out if any of these nodes has no coordinate row.
                // Rows are ordered by straight-line distance from the from node, so the chain
                // follows the pipe.
                var cUMEMT_SEGMENTS_PIPE_collection =
                    from r1 in this.CII_EL_TBLs.Where(r => r.EL_ID == r0.EL_ID)
                    join r2 in this.REF_REST_TBLs
                             .Where(r => r.REST_MCOMP_NO == r0.EL_REF_COMP_NO &&
                             !nodes_bend.Contains(r.REST_NODE) &&
                             (r.REST_MCOMP_TYPE == 11 ||
                              r.REST_MCOMP_TYPE == 13))
                             .Select(r => new { r.REST_NODE, r.REST_MCOMP_NO })
                             .Distinct()
                    on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                    join r3 in this.CII_COOR_TBLs
                        on r1.EL_FROM equals r3.COOR_NODE
                    join r4 in this.CII_COOR_TBLs
                        on r1.EL_TO equals r4.COOR_NODE
                    join r5 in this.CII_COOR_TBLs
                        on r2.REST_NODE equals r5.COOR_NODE
                    where r1.EL_REF_CLASS != "TEE" || IsOnTeeRun(r3.COOR_X, r3.COOR_Y, r3.COOR_Z,
                        r5.COOR_X, r5.COOR_Y, r5.COOR_Z, r4.COOR_X, r4.COOR_Y, r4.COOR_Z)
                    orderby Tools.MyFunctions.Dis(r3.COOR_X,
                        r3.COOR_Y,
                        r3.COOR_Z,
                        r5.COOR_X,
                        r5.COOR_Y,
                        r5.COOR_Z)
                    select new
                    {
                        r1.EL_FROM,
                        r1.EL_TO,
                        r1.EL_REF_FID,
                        r1.EL_MATCODE,
                        r1.EL_OD,
                        r1.EL_THK,
                        r1.EL_REF_CLASS,
                        r1.EL_REF_PIPESPEC,
                        r1.EL_REF_PSIZE,
                        r1.EL_REF_PSCH,
                        r1.EL_REF_LINENO,
                        r1.EL_REF_AREA,
                        r1.EL_REF_BRAN,
                        r1.EL_REF_VX,
                        r1.EL_REF_VY,
                        r1.EL_REF_VZ,
                        r1.EL_UNIT_L,
                        NEW_NODE = r2.REST_NODE,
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

                if (cUMEMT_SEGMENTS_PIPE_collection.Count() > 0)
                {
                    count = 0;
                    // The chain starts at the element's from node. From here on, dEL_EL_FID and
                    // x1..z1 hold the end node and end point of the last segment written.
                    dEL_EL_FID = cUMEMT_SEGMENTS_PIPE_collection
                        .First().EL_FROM;

                    x1 = cUMEMT_SEGMENTS_PIPE_collection
                        .First().X1;
                    y1 = cUMEMT_SEGMENTS_PIPE_collection
                        .First().Y1;
                    z1 = cUMEMT_SEGMENTS_PIPE_collection
                        .First().Z1;

                    foreach (var t1 in cUMEMT_SEGMENTS_PIPE_collection)
                    {
                        // This is the same test as IsOnTeeRun: a restraint farther from the from
                        // node than the to node is, or lying more than about 8 degrees off the
                        // from-to direction, is skipped.
                        if (t1.EL_REF_CLASS == "TEE")
                        {
                            Vector3D v1 = new Vector3D(t1.X3 - t1.X1,
                                t1.Y3 - t1.Y1,
                                t1.Z3 - t1.Z1);

                            Vector3D v2 = new Vector3D(t1.X2 - t1.X1,
                               t1.Y2 - t1.Y1,
                               t1.Z2 - t1.Z1);
                            if (v2.Length > v1.Length)
                            {
                                continue;
                            }
                            if (v1.Length > 0) v1.Normalize();
                            if (v2.Length > 0) v2.Normalize();
                            if (Vector3D.DotProduct(v1, v2) < 0.99)
                            {
                                continue;
                            }
                        }
                        count++;
                        // The original ID is recorded once per accepted restraint, so it can
                        // appear several times. The list is only queried with Contains, so the
                        // repeats are harmless.
                        dEL_ELIDs.Add(r0.EL_ID);
                        // A restraint at the current chain end, such as one on the from node
                        // itself, would make a zero-length segment, so none is written. The
                        // element is still marked for removal, and the closing segment below then
                        // recreates it whole, from EL_FROM to EL_TO.
                        if (dEL_EL_FID != t1.NEW_NODE)
                        {
                            mAXELID++;
                            iNsertedELements.Add(new CII_EL_TBL());
                            iNsertedELements[iNsertedELements.Count - 1].EL_ID = mAXELID;
                            iNsertedELements[iNsertedELements.Count - 1].EL_FROM = dEL_EL_FID;
                            iNsertedELements[iNsertedELements.Count - 1].EL_TO = t1.NEW_NODE;
                            // Each new element takes its own component number, one below the
                            // previous one.
                            mAXELEID--;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_COMP_NO = mAXELEID;
                            iNsertedELements[iNsertedELements.Count - 1].EL_DX = t1.X2 - x1;
                            iNsertedELements[iNsertedELements.Count - 1].EL_DY = t1.Y2 - y1;
                            iNsertedELements[iNsertedELements.Count - 1].EL_DZ = t1.Z2 - z1;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_FID = t1.EL_REF_FID;
                            iNsertedELements[iNsertedELements.Count - 1].EL_MATCODE = t1.EL_MATCODE;
                            iNsertedELements[iNsertedELements.Count - 1].EL_OD = t1.EL_OD;
                            iNsertedELements[iNsertedELements.Count - 1].EL_THK = t1.EL_THK;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_CLASS = t1.EL_REF_CLASS;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_PIPESPEC = t1.EL_REF_PIPESPEC;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_PSIZE = t1.EL_REF_PSIZE;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_PSCH = t1.EL_REF_PSCH;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_LINENO = t1.EL_REF_LINENO;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_AREA = t1.EL_REF_AREA;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_BRAN = t1.EL_REF_BRAN;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_VX = t1.EL_REF_VX;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_VY = t1.EL_REF_VY;
                            iNsertedELements[iNsertedELements.Count - 1].EL_REF_VZ = t1.EL_REF_VZ;
                            iNsertedELements[iNsertedELements.Count - 1].EL_UNIT_L = t1.EL_UNIT_L;
                            x1 = t1.X2;
                            y1 = t1.Y2;
                            z1 = t1.Z2;
                            dEL_EL_FID = t1.NEW_NODE;
                        }
                        // count equals the row count only on the last accepted row. That row adds
                        // the closing segment from the last restraint to the element's to node.
                        // For example, take from node 10 at (0,0,0), to node 20 at (1000,0,0), and
                        // restraints at node 15 (x=300) and node 17 (x=700): this writes 10→15
                        // with DX 300, 15→17 with DX 400, and then 17→20 with DX 300 here.
                        if (count == cUMEMT_SEGMENTS_PIPE_collection.Count())
                        {
                            // When the last restraint sits on the to node, the previous segment
                            // already ends there, so no closing segment is added.
                            if (dEL_EL_FID != t1.EL_TO)
                            {
                                mAXELID++;
                                iNsertedELements.Add(new CII_EL_TBL());
                                iNsertedELements[iNsertedELements.Count - 1].EL_ID = mAXELID;
                                iNsertedELements[iNsertedELements.Count - 1].EL_FROM = dEL_EL_FID;
                                iNsertedELements[iNsertedELements.Count - 1].EL_TO = t1.EL_TO;
                                mAXELEID--;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_COMP_NO = mAXELEID;
                                iNsertedELements[iNsertedELements.Count - 1].EL_DX = t1.X3 - x1;
                                iNsertedELements[iNsertedELements.Count - 1].EL_DY = t1.Y3 - y1;
                                iNsertedELements[iNsertedELements.Count - 1].EL_DZ = t1.Z3 - z1;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_FID = t1.EL_REF_FID;
                                iNsertedELements[iNsertedELements.Count - 1].EL_MATCODE = t1.EL_MATCODE;
                                iNsertedELements[iNsertedELements.Count - 1].EL_OD = t1.EL_OD;
                                iNsertedELements[iNsertedELements.Count - 1].EL_THK = t1.EL_THK;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_CLASS = t1.EL_REF_CLASS;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_PIPESPEC = t1.EL_REF_PIPESPEC;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_PSIZE = t1.EL_REF_PSIZE;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_PSCH = t1.EL_REF_PSCH;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_LINENO = t1.EL_REF_LINENO;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_AREA = t1.EL_REF_AREA;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_BRAN = t1.EL_REF_BRAN;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_VX = t1.EL_REF_VX;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_VY = t1.EL_REF_VY;
                                iNsertedELements[iNsertedELements.Count - 1].EL_REF_VZ = t1.EL_REF_VZ;
                                iNsertedELements[iNsertedELements.Count - 1].EL_UNIT_L = t1.EL_UNIT_L;
                            }
                        }
                    }
                }
            }

            // Table changes wait until now because q1 and the per-element queries are deferred
            // over CII_EL_TBLs and are re-run by each Count() and First(). Modifying the list
            // while q1 is being enumerated would throw.
            if (iNsertedELements.Count() > 0)
            {
                this.CII_EL_TBLs.AddRange(iNsertedELements);
                this.FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = true;
            }
            // Removal matches on EL_ID, so every element that took part in a split is removed in
            // one pass, including one that was recreated whole.
            if (dEL_ELIDs.Count() > 0)
            {
                this.CII_EL_TBLs.RemoveAll(r => dEL_ELIDs.Contains(r.EL_ID));
            }
        }

        /// <summary>
        /// Reports whether point 2 lies on the segment from point 1 toward point 3: no farther from
        /// point 1 than point 3 is, and pointing the same way within a small angle.
        /// </summary>
        public static bool IsOnTeeRun(double x1, double y1, double z1, double x2, double y2, double z2,
            double x3, double y3, double z3)
        {
            Vector3D v1 = new Vector3D(x3 - x1, y3 - y1, z3 - z1);
            Vector3D v2 = new Vector3D(x2 - x1, y2 - y1, z2 - z1);
            // A point beyond the far end is rejected by distance alone, before any direction test.
            if (v2.Length > v1.Length) return false;
            if (v1.Length > 0) v1.Normalize();
            if (v2.Length > 0) v2.Normalize();
            // 0.99 is the cosine of roughly 8.1 degrees. A zero-length vector is left unnormalized
            // and gives a dot product of 0, so point 2 coinciding with point 1, or points 1 and 3
            // coinciding, returns false.
            return Vector3D.DotProduct(v1, v2) >= 0.99;
        }
    }
}
