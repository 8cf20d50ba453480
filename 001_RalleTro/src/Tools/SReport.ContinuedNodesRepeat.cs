/*
 * Builds the list of continuation nodes for one file and adds CONTINUATION_TBLs records holding
 * each node's point, direction, pipe size, linked file name id and type code. It gathers element
 * end nodes and restraint-linked nodes, then prunes existing continuation records through
 * CONTINUATION_TBL's helpers. It then walks each node touching an element with a referenced file
 * id, adding a record at a bend's tangent point or at the node's own coordinates. When sGenM has
 * continuation records, open-ended elements lying near one of them and running along it gain
 * records too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.S_GenM;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// nODES_Continued_All and cNODES_Continued_All are only passed on to RemoveInvalid. fid
        /// selects this file's records. sGenM may be null. nODES_Continued is reassigned several
        /// times through ref, so the caller sees the list from the last assignment.
        /// </summary>
        public void Return_Nodes_Continued_For_A_File(List<int> nODES_Continued_All, List<int> cNODES_Continued_All, int fid,
            SGenM sGenM, ref List<int> nODES_Continued)
        {
            // Every nonzero node at either end of any element. Union already yields each value
            // only once.
            var _eND_NODEs = CII_EL_TBLs.Where(r => r.EL_FROM > 0).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_TO > 0).Select(r => r.EL_TO)).ToList();
            var all = _eND_NODEs.Distinct();
            nODES_Continued.AddRange(all.Where(r => r > 0).ToList());


            // A node equal to a restraint's REST_CNODE brings that restraint's REST_NODE in as
            // well. For example, node 40 with a restraint (REST_NODE 35, REST_CNODE 40) adds 35.
            var p2 = all.Where(r1 => r1 > 0).Join(CII_REST_TBLs.Where(r => r.REST_CNODE > 0), r1 => r1, r2 => r2.REST_CNODE, (r1, r2) => r2.REST_NODE);
            if (p2.Count() > 0)
                nODES_Continued.AddRange(p2.ToList());

            // Sorted ascending and deduplicated. Later appends land after this block, because
            // Distinct keeps first-occurrence order.
            nODES_Continued = nODES_Continued.OrderBy(r => r).Distinct().ToList();
            List<CII_EL_TBL> _CII_EL_TBLs = new List<CII_EL_TBL>();

            // Only elements with a zero end are copied into new instances, so the node rewriting
            // below never touches CII_EL_TBLs itself.
            foreach (var aCII_EL_TBL in CII_EL_TBLs.Where(r => r.EL_FROM == 0 || r.EL_TO == 0))
            {
                _CII_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL.CopyFieldValues(aCII_EL_TBL, _CII_EL_TBLs.Last());
            }

            // For type 1 restraints, a FROM end equal to REST_CNODE is rewritten to REST_NODE. A
            // zero end cannot match because REST_CNODE > 0. For example, a copy 40→0 with
            // restraint (35, CNODE 40) becomes 35→0.
            var kvp = _CII_EL_TBLs.Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0), r1 => r1.EL_FROM, r2 => r2.REST_CNODE, (r1, r2) => new { r1, r2.REST_NODE });
            foreach (var pair in kvp)
            {
                pair.r1.EL_FROM = pair.REST_NODE;
            }
            // Same rewrite for the TO end. A copy can be matched by both joins only if neither end
            // is zero, which the copy filter excludes.
            var kvp2 = _CII_EL_TBLs.Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0), r1 => r1.EL_TO, r2 => r2.REST_CNODE, (r1, r2) => new { r1, r2.REST_NODE });
            foreach (var pair in kvp2)
            {
                pair.r1.EL_TO = pair.REST_NODE;
            }

            var kkp = _CII_EL_TBLs.Select(r => r.EL_FROM).ToList();
            kkp.AddRange(_CII_EL_TBLs.Select(r => r.EL_TO).ToList());
            // Values that appear exactly once across both ends of the open-ended copies. A node
            // shared by two copies drops out, and zero stays in only if exactly one copy has it.
            var END_NODEs = kkp.GroupBy(gr => gr).Where(gr => gr.Count() == 1).Select(gr => gr.Key).ToList();

            // Pruning runs before this file's records are read, so only records kept by both
            // helpers feed the node list below.
            CONTINUATION_TBL.RemoveDuplicate(CONTINUATION_TBLs);
            CONTINUATION_TBL.RemoveInvalid(CONTINUATION_TBLs, fid, END_NODEs, nODES_Continued_All, cNODES_Continued_All, CII_EL_TBLs);

            nODES_Continued.AddRange(CONTINUATION_TBLs.Where(r => r.CONTI_FID == fid).Select(r => r.CONTI_NODE));
            nODES_Continued = nODES_Continued.Distinct().ToList();

            foreach (var r1_1 in nODES_Continued)
            {
                // Elements at this node that carry a referenced file id, each paired with the
                // first segment of that file's FILE_NAME2 split on IdDelimiter. A node with no
                // such element gets no record in this loop.
                var kvps = CII_EL_TBLs.Where(r => r.EL_REF_FID > 0 && (r.EL_FROM == r1_1 || r.EL_TO == r1_1)).Join(REF_FILES_TBLs, r1 => r1.EL_REF_FID, r2 => r2.FILE_ID, (r1, r2) => new { EL_TBL = r1, FILE_NAMEID = r2.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0] }).ToList();
                if (kvps.Count() == 0) continue;

                foreach (var r2_1 in kvps)
                {
                    // Neither r1_1A nor the coordinate row depends on r2_1. So every pass over
                    // kvps for one node takes the same branch; only r2_1's element and FILE_NAMEID
                    // change.
                    var r1_1A = CII_EL_TBLs.Where(r => (r.EL_REF_FID == fid) && ((r.EL_FROM == r1_1 && r.EL_TO > 0) || (r.EL_TO == r1_1 && r.EL_FROM > 0))).FirstOrDefault();
                    var cII_COOR_TBL = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_1).FirstOrDefault();

                    // This branch needs an element of this very file whose other end is nonzero,
                    // plus coordinates for the node.
                    if (r1_1A != null && cII_COOR_TBL != null)
                    {
                        // it is end node of a branch
                        var r1_2a = CII_EL_TBLs.Where(r => (r.EL_FROM == r1_1 || r.EL_TO == r1_1) && (r != r1_1A)).FirstOrDefault();
                        if (r1_2a != null)
                        {
                            // R-1-2B --------------------------------
                            var cII_BEND_TBL = CII_BEND_TBLs.Where(r => r.BEND_NODE1 == r1_1 && r.BEND_R > 0).FirstOrDefault();
                            // Only a bend whose BEND_NODE1 is this node and whose radius is
                            // positive moves the point.
                            if (r1_2a != null && cII_BEND_TBL != null)
                            {
                                // R·tan(θ/2) is a bend's tangent length, and it scales r1_2a's
                                // reference vector. For example, R = 150 and θ = 90 give tan 45° =
                                // 1, so the offset is 150 times that vector.
                                System.Windows.Media.Media3D.Vector3D vector3D = cII_BEND_TBL.BEND_R * Math.Tan(0.5 * cII_BEND_TBL.BEND_DEG * Math.PI / 180) * new Vector3D(r1_2a.EL_REF_VX, r1_2a.EL_REF_VY, r1_2a.EL_REF_VZ);
                                var p3D = Point3D.Add(new Point3D(cII_COOR_TBL.COOR_X, cII_COOR_TBL.COOR_Y, cII_COOR_TBL.COOR_Z), vector3D);

                                // The stored direction is r1_2a's vector as given, and the pipe
                                // size comes from r1_1A.
                                if (CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1_1, r1_2a.EL_REF_VX, r1_2a.EL_REF_VY, r1_2a.EL_REF_VZ) == false)
                                {
                                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                                    {
                                        CONTI_FID = fid,
                                        CONTI_ISO = r2_1.FILE_NAMEID,
                                        CONTI_NODE = r1_1,
                                        CONTI_X = p3D.X,
                                        CONTI_Y = p3D.Y,
                                        CONTI_Z = p3D.Z,
                                        CONTI_VX = r1_2a.EL_REF_VX,
                                        CONTI_VY = r1_2a.EL_REF_VY,
                                        CONTI_VZ = r1_2a.EL_REF_VZ,
                                        CONTI_PSIZE = r1_1A.EL_REF_PSIZE,
                                        CONTI_TYPECODE = this.CII_SIFS_TBLs.Where(r => r.SIFS_NODE == r1_1).FirstOrDefault()?.SIFS_REF_TYPECODE ?? 0
                                    }
                                    );
                                }
                            }
                        }
                        // Skips only to the next kvps entry; the node's other branches are not
                        // tried.
                        continue;// it is end node of a branch
                    }
                    else if (cII_COOR_TBL != null)
                    {
                        // it is cooridinates node
                        double vX = 0, vY = 0, vZ = 0;
                        // The direction follows the element's vector when the node is its FROM end
                        // and is negated at its TO end. For example, vector (1,0,0) ending at the
                        // node gives (-1,0,0).
                        if (r2_1.EL_TBL.EL_FROM == r1_1)
                        {
                            vX = r2_1.EL_TBL.EL_REF_VX;
                            vY = r2_1.EL_TBL.EL_REF_VY;
                            vZ = r2_1.EL_TBL.EL_REF_VZ;
                        }
                        else
                        {
                            vX = -r2_1.EL_TBL.EL_REF_VX;
                            vY = -r2_1.EL_TBL.EL_REF_VY;
                            vZ = -r2_1.EL_TBL.EL_REF_VZ;
                        }


                        if (CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1_1, vX, vY, vZ) == false)
                        {
                            CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                            {
                                CONTI_FID = fid,
                                CONTI_ISO = r2_1.FILE_NAMEID,
                                CONTI_NODE = r1_1,
                                CONTI_X = cII_COOR_TBL.COOR_X,
                                CONTI_Y = cII_COOR_TBL.COOR_Y,
                                CONTI_Z = cII_COOR_TBL.COOR_Z,
                                CONTI_VX = vX,
                                CONTI_VY = vY,
                                CONTI_VZ = vZ,
                                CONTI_PSIZE = r2_1.EL_TBL.EL_REF_PSIZE,
                                CONTI_TYPECODE = this.CII_SIFS_TBLs.Where(r => r.SIFS_NODE == r1_1).FirstOrDefault()?.SIFS_REF_TYPECODE ?? 0
                            }
                            );
                        }
                        else
                        {
                            // When a matching record already exists, the first record for this
                            // node and fid has its CONTI_ISO replaced by this element's file name
                            // id. That record may not be the one IsExists matched.
                            var fILE = REF_FILES_TBLs.Where(r => (r.FILE_ID == r2_1.EL_TBL.EL_REF_FID)).FirstOrDefault();
                            if (fILE != null)
                            {
                                var r15A3 = CONTINUATION_TBLs.Where(r => r.CONTI_NODE == r1_1 & r.CONTI_FID == fid).FirstOrDefault();
                                if (r15A3 != null && r15A3.CONTI_ISO != fILE.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0])
                                {
                                    r15A3.CONTI_ISO = fILE.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0];
                                }
                            }
                        }
                    }
                }
            }
            // Without sGenM records the method stops here, leaving nODES_Continued as set just
            // above.
            if (sGenM == null || sGenM.CONTINUATION_TBLs.Count() == 0) return;
            // Copies with a nonzero TO end (already restraint-rewritten) are joined to coordinates
            // and crossed with every sGenM record. A pair is kept when MyFunctions.Dis of the two
            // points is under 100 for inch units (4 otherwise) and the dot product of the two
            // vectors exceeds 0.99. If both vectors are unit length, that allows roughly 8 degrees
            // of deviation in the same sense.
            var kkvp = _CII_EL_TBLs.Where(r => r.EL_TO > 0).Join(CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                .SelectMany(a => sGenM.CONTINUATION_TBLs, (a, r3) => new { a, r3 }).Where(a => MyFunctions.Dis(a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z, a.r3.CONTI_X, a.r3.CONTI_Y, a.r3.CONTI_Z) < (EL_PRITERO.UNIT_L == EL_PRITERO.UNITL.INCH ? 100 : 4)
                    && a.a.r1.EL_REF_VX * a.r3.CONTI_VX + a.a.r1.EL_REF_VY * a.r3.CONTI_VY + a.a.r1.EL_REF_VZ * a.r3.CONTI_VZ > 0.99)
                .Select(a => new
                {
                    NODE = a.a.r1.EL_TO,
                    a.a.r1.EL_REF_PSIZE,
                    a.a.r1.EL_REF_VX,
                    a.a.r1.EL_REF_VY,
                    a.a.r1.EL_REF_VZ,
                    COOR_X = a.a.r2.COOR_X,
                    COOR_Y = a.a.r2.COOR_Y,
                    COOR_Z = a.a.r2.COOR_Z,
                    a.r3.CONTI_ISO
                });
            // Each new record keeps the element's vector unchanged, and its node is appended to
            // the list.
            foreach (var r1_7A in kkvp.ToList())
            {
                if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1_7A.NODE, r1_7A.EL_REF_VX, r1_7A.EL_REF_VY, r1_7A.EL_REF_VZ))
                {
                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                    {
                        CONTI_FID = fid,
                        CONTI_ISO = r1_7A.CONTI_ISO,
                        CONTI_NODE = r1_7A.NODE,
                        CONTI_X = r1_7A.COOR_X,
                        CONTI_Y = r1_7A.COOR_Y,
                        CONTI_Z = r1_7A.COOR_Z,
                        CONTI_VX = r1_7A.EL_REF_VX,
                        CONTI_VY = r1_7A.EL_REF_VY,
                        CONTI_VZ = r1_7A.EL_REF_VZ,
                        CONTI_PSIZE = r1_7A.EL_REF_PSIZE,
                        CONTI_TYPECODE = this.CII_SIFS_TBLs.Where(r => r.SIFS_NODE == r1_7A.NODE).FirstOrDefault()?.SIFS_REF_TYPECODE ?? 0
                    }
                    );
                    nODES_Continued.Add(r1_7A.NODE);
                }
            }

            // At FROM ends the absolute dot product is used, so a record pointing the opposite way
            // also matches. For example, element (0,1,0) against record (0,-1,0) gives |−1| >
            // 0.99.
            kkvp = _CII_EL_TBLs.Where(r => r.EL_FROM > 0).Join(CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                .SelectMany(a => sGenM.CONTINUATION_TBLs, (a, r3) => new { a, r3 }).Where(a => MyFunctions.Dis(a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z, a.r3.CONTI_X, a.r3.CONTI_Y, a.r3.CONTI_Z) < (EL_PRITERO.UNIT_L == EL_PRITERO.UNITL.INCH ? 100 : 4)
                    && (a.a.r1.EL_REF_VX * a.r3.CONTI_VX + a.a.r1.EL_REF_VY * a.r3.CONTI_VY + a.a.r1.EL_REF_VZ * a.r3.CONTI_VZ).Abs() > 0.99)
                .Select(a => new 
                { 
                    NODE = a.a.r1.EL_FROM, 
                    a.a.r1.EL_REF_PSIZE, 
                    a.a.r1.EL_REF_VX, 
                    a.a.r1.EL_REF_VY, 
                    a.a.r1.EL_REF_VZ, 
                    COOR_X = a.a.r2.COOR_X, 
                    COOR_Y = a.a.r2.COOR_Y, 
                    COOR_Z = a.a.r2.COOR_Z, 
                    a.r3.CONTI_ISO 
                });
            foreach (var r1_7B in kkvp.ToList())
            {
                // Existence is checked against the negated vector, the same direction the record
                // stores.
                if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1_7B.NODE, -r1_7B.EL_REF_VX, -r1_7B.EL_REF_VY, -r1_7B.EL_REF_VZ))
                {
                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                    {
                        CONTI_FID = fid,
                        CONTI_ISO = r1_7B.CONTI_ISO,
                        CONTI_NODE = r1_7B.NODE,
                        CONTI_X = r1_7B.COOR_X,
                        CONTI_Y = r1_7B.COOR_Y,
                        CONTI_Z = r1_7B.COOR_Z,
                        CONTI_VX = -r1_7B.EL_REF_VX,
                        CONTI_VY = -r1_7B.EL_REF_VY,
                        CONTI_VZ = -r1_7B.EL_REF_VZ,
                        CONTI_PSIZE = r1_7B.EL_REF_PSIZE,
                        CONTI_TYPECODE = this.CII_SIFS_TBLs.Where(r => r.SIFS_NODE == r1_7B.NODE).FirstOrDefault()?.SIFS_REF_TYPECODE ?? 0
                    }
                    );
                    nODES_Continued.Add(r1_7B.NODE);
                }
            }

            // Appended nodes may repeat earlier ones; Distinct keeps each node's first position.
            nODES_Continued = nODES_Continued.Distinct().ToList();
        }
    }
}
