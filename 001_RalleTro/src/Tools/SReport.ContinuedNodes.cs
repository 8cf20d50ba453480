/*
 * Builds continuation rows for one file's run of elements. It collects the file's nodes that are
 * shared with other files, either directly or through restraints that link a connected node to a
 * restraint node. It then finds the run's free ends and adds or corrects rows in
 * CONTINUATION_TBLs, giving each row a position, an outward direction, a pipe size and the
 * neighbouring file's name prefix. The method reads the partial class's shared tables and changes
 * CONTINUATION_TBLs, which holds rows for every file. An optional second model's rows are matched
 * to the free ends by position and direction.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Fills nODES_Continued with the nodes where file fid meets other files.
        /// nODES_Continued_All nodes count directly, while cNODES_Continued_All nodes count only
        /// through restraints whose REST_CNODE names them. The first additions go into the list
        /// object the caller passed in. Later steps rebind the ref variable to new lists, so the
        /// caller's original object keeps only those first additions.
        /// </summary>
        public void Return_Nodes_Continued_For_A_File(List<int> nODES_Continued_All, List<int> cNODES_Continued_All, int fid, S_GenM.SGenM sGenM, ref List<int> nODES_Continued)
        {
            // Every node touched by the file's elements, as start or end, listed once.
            List<int> _NODES_In_File = CII_EL_TBLs.Where(r => r.EL_REF_FID == fid).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fid).Select(r => r.EL_TO)).Distinct().ToList();
            nODES_Continued.AddRange(_NODES_In_File.Where(r => nODES_Continued_All.Contains(r)).ToList()); //Get already exists nodes which it continues
            // For nodes in the connected-node list, the matching restraint's REST_NODE is taken
            // instead. Restraint rows with a REST_CNODE of 0 or below never match.
            var _REST_NODEs = _NODES_In_File.Where(r => cNODES_Continued_All.Contains(r)).Join(CII_REST_TBLs.Where(r => r.REST_CNODE > 0), r1 => r1, r2 => r2.REST_CNODE, (r1, r2) => r2.REST_NODE); //Get restraint nodes if it continues		
            if (_REST_NODEs.Count() > 0) nODES_Continued.AddRange(_REST_NODEs.ToList());

            // Sorted and deduplicated here; nodes appended later are not re-sorted, so only this
            // first part stays in order.
            nODES_Continued = nODES_Continued.OrderBy(r => r).Distinct().ToList();

            // Working copies of the file's elements, so the node renaming below leaves the shared
            // CII_EL_TBLs rows as they are.
            List<CII_EL_TBL> cF_EL_TBLs = new List<CII_EL_TBL>();

            foreach (var r in CII_EL_TBLs.Where(r => r.EL_REF_FID == fid))
            {
                cF_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL.CopyFieldValues(r, cF_EL_TBLs.Last());
            }
            //to change from rest node for cfile
            var _TEMP_CF_EL_TBLsA = cF_EL_TBLs.Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0), r1 => r1.EL_FROM, r2 => r2.REST_CNODE, (r1, r2) => new { pCF_EL_TBL = r1, REST_NODE = r2.REST_NODE });
            foreach (var r in _TEMP_CF_EL_TBLsA)
            {
                r.pCF_EL_TBL.EL_FROM = r.REST_NODE;
            }
            // Same renaming for the end node of each copied element.
            var _TEMP_CF_EL_TBLsB = cF_EL_TBLs.Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0), r1 => r1.EL_TO, r2 => r2.REST_CNODE, (r1, r2) => new { pCF_EL_TBL = r1, REST_NODE = r2.REST_NODE });
            foreach (var r in _TEMP_CF_EL_TBLsB)
            {
                r.pCF_EL_TBL.EL_TO = r.REST_NODE;
            }
            // Start and end nodes of all copies go into one list, with duplicates kept for
            // counting.
            List<int> _tmpNodes = cF_EL_TBLs.Select(r => r.EL_FROM).ToList();
            _tmpNodes.AddRange(cF_EL_TBLs.Select(r => r.EL_TO).ToList());

            // A node that occurs exactly once is a free end of the run. Example: copies 10->20 and
            // 20->30 give counts 10:1, 20:2, 30:1, so the ends are 10 and 30. A closed loop gives
            // no ends.
            List<int> _eND_NODEs = (from gr in _tmpNodes.GroupBy(gr => gr) where gr.Count() == 1 select gr.Key).ToList();
            CONTINUATION_TBL.RemoveDuplicate(CONTINUATION_TBLs);
            // Drops rows for this file that are already in the table when their node is neither a
            // free end nor in either shared-node list, before any new rows are added.
            CONTINUATION_TBLs.RemoveAll(r => r.CONTI_FID == fid && !_eND_NODEs.Contains(r.CONTI_NODE) && !nODES_Continued_All.Contains(r.CONTI_NODE) && !cNODES_Continued_All.Contains(r.CONTI_NODE));
            // Nodes of the remaining rows join the list. Distinct keeps first occurrences, so the
            // result is the sorted nodes followed by any new ones.
            nODES_Continued.AddRange(CONTINUATION_TBLs.Where(r => r.CONTI_FID == fid).Select(r => r.CONTI_NODE));
            nODES_Continued = nODES_Continued.Distinct().ToList();

            //find continued nodes
            foreach (var r1 in nODES_Continued)
            {
                // Name prefix (the first piece of FILE_NAME2 split on IdDelimiter) of the first
                // other file with an element touching r1. Null means no other file touches the
                // node, and the node is skipped.
                string cISO = (from r in CII_EL_TBLs where r.EL_REF_FID != fid && (r.EL_FROM == r1 || r.EL_TO == r1) join r2 in REF_FILES_TBLs on r.EL_REF_FID equals r2.FILE_ID select r2.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0]).FirstOrDefault();
                if (cISO == null) continue;
                // An element of this file that ends at r1 and carries a bend reference (EL_BENDAUX
                // > 0).
                var _CII_EL_TBL = CII_EL_TBLs.Where(r => r.EL_REF_FID == fid && r.EL_BENDAUX > 0 && r.EL_TO == r1).FirstOrDefault();
                var _CII_COOR_TBL = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1).FirstOrDefault();
                if (_CII_EL_TBL != null && _CII_COOR_TBL != null)
                {
                    // The element whose EL_ID is one above the bend element supplies the direction
                    // leaving the bend.
                    var _CII_EL_TBL_AUX = CII_EL_TBLs.Where(r => r.EL_ID == _CII_EL_TBL.EL_ID + 1).FirstOrDefault();
                    var _CII_BEND_TBL = CII_BEND_TBLs.Where(r => r.BEND_ID == _CII_EL_TBL.EL_BENDAUX).FirstOrDefault();
                    if (_CII_EL_TBL_AUX != null && _CII_BEND_TBL != null)
                    {
                        // Offsets the row along that direction by the tangent length R·tan(θ/2).
                        // Example: BEND_R 150 and BEND_DEG 90 give 150·tan(45°) = 150, so the row
                        // sits 150 units from the node's coordinate.
                        Vector3D _VC = _CII_BEND_TBL.BEND_R * Math.Tan(0.5 * _CII_BEND_TBL.BEND_DEG * Math.PI / 180) * new Vector3D(_CII_EL_TBL_AUX.EL_REF_VX, _CII_EL_TBL_AUX.EL_REF_VY, _CII_EL_TBL_AUX.EL_REF_VZ);
                        Point3D _PT = Point3D.Add(new Point3D(_CII_COOR_TBL.COOR_X, _CII_COOR_TBL.COOR_Y, _CII_COOR_TBL.COOR_Z), _VC);
                        // The row is added only when IsExists finds none for this node and
                        // direction; the pipe size comes from the bend element.
                        if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1, _CII_EL_TBL_AUX.EL_REF_VX, _CII_EL_TBL_AUX.EL_REF_VY, _CII_EL_TBL_AUX.EL_REF_VZ))
                        {
                            CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                            {
                                CONTI_FID = fid,
                                CONTI_ISO = cISO,
                                CONTI_NODE = r1,
                                CONTI_X = _PT.X,
                                CONTI_Y = _PT.Y,
                                CONTI_Z = _PT.Z,
                                CONTI_VX = _CII_EL_TBL_AUX.EL_REF_VX,
                                CONTI_VY = _CII_EL_TBL_AUX.EL_REF_VY,
                                CONTI_VZ = _CII_EL_TBL_AUX.EL_REF_VZ,
                                CONTI_PSIZE = _CII_EL_TBL.EL_REF_PSIZE
                            });
                        }
                    }
                }
                else if (_CII_COOR_TBL != null)
                {
                    double _VX = 0, _VY = 0, _VZ = 0;
                    // Elements of other files that touch r1; elements with EL_REF_FID below zero
                    // are left out.
                    var _CII_EL_TBLs = CII_EL_TBLs.Where(r => r.EL_REF_FID >= 0 && r.EL_REF_FID != fid && (r.EL_FROM == r1 || r.EL_TO == r1));
                    // This branch runs when r1 meets exactly one other file: either one element,
                    // or several whose EL_REF_FID minimum and maximum are equal. Example: two
                    // elements from file 7 give max 7 = min 7.
                    if (_CII_EL_TBLs.Count() == 1 || (_CII_EL_TBLs.Count() >= 2 && _CII_EL_TBLs.Max(r => r.EL_REF_FID) == _CII_EL_TBLs.Min(r => r.EL_REF_FID)))
                    {
                        _CII_EL_TBL = CII_EL_TBLs.Where(r => (r.EL_FROM == r1 || r.EL_TO == r1) && r.EL_REF_FID == fid).FirstOrDefault();
                        if (_CII_EL_TBL != null)
                        {
                            // The direction points out of this file at r1: the element's own
                            // vector when it ends at r1, negated when it starts there.
                            if (_CII_EL_TBL.EL_TO == r1) { _VX = _CII_EL_TBL.EL_REF_VX; _VY = _CII_EL_TBL.EL_REF_VY; _VZ = _CII_EL_TBL.EL_REF_VZ; }
                            else { _VX = -_CII_EL_TBL.EL_REF_VX; _VY = -_CII_EL_TBL.EL_REF_VY; _VZ = -_CII_EL_TBL.EL_REF_VZ; }

                            if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1, _VX, _VY, _VZ))
                            {
                                CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                                {
                                    CONTI_FID = fid,
                                    CONTI_ISO = cISO,
                                    CONTI_NODE = r1,
                                    CONTI_X = _CII_COOR_TBL.COOR_X,
                                    CONTI_Y = _CII_COOR_TBL.COOR_Y,
                                    CONTI_Z = _CII_COOR_TBL.COOR_Z,
                                    CONTI_VX = _VX,
                                    CONTI_VY = _VY,
                                    CONTI_VZ = _VZ,
                                    CONTI_PSIZE = _CII_EL_TBL.EL_REF_PSIZE
                                });
                            }
                            else
                            {
                                // When a row for this node and direction already exists, its ISO
                                // is set to the other file's prefix. That row is found as the
                                // first at r1 whose dot product with the new direction exceeds
                                // 0.99, which for unit vectors means nearly parallel.
                                REF_FILES_TBL _REF_FILES_TBL = REF_FILES_TBLs.Where(r => r.FILE_ID == _CII_EL_TBLs.First().EL_REF_FID).FirstOrDefault();
                                if (_REF_FILES_TBL != null)
                                {
                                    CONTINUATION_TBL _CONTINUATION_TBL = CONTINUATION_TBLs.Where(r => r.CONTI_NODE == r1 && (r.CONTI_VX * _VX + r.CONTI_VY * _VY + r.CONTI_VZ * _VZ) > 0.99).FirstOrDefault();
                                    if (_CONTINUATION_TBL != null && _CONTINUATION_TBL.CONTI_ISO != _REF_FILES_TBL.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0])
                                    {
                                        _CONTINUATION_TBL.CONTI_ISO = _REF_FILES_TBL.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0];
                                    }
                                }
                            }
                        }
                    }
                    else if (_CII_EL_TBLs.Count() >= 2)
                    {
                        // Several other files meet at r1, so each of their elements gets its own
                        // row named after its file.
                        foreach (var r1_1 in _CII_EL_TBLs)
                        {
                            // This splits on IdDelimiter as used elsewhere.
                            string cisoL = (from r in REF_FILES_TBLs where r.FILE_ID == r1_1.EL_REF_FID select r.FILE_NAME2.Split2(REF_FILES_TBL.IdDelimiter)[0]).FirstOrDefault();
                            if (cisoL != null)
                            {
                                // The vector points away from r1 along the other file's element:
                                // kept when that element starts at r1, negated when it ends there.
                                if (r1_1.EL_FROM == r1) { _VX = r1_1.EL_REF_VX; _VY = r1_1.EL_REF_VY; _VZ = r1_1.EL_REF_VZ; }
                                else { _VX = -r1_1.EL_REF_VX; _VY = -r1_1.EL_REF_VY; _VZ = -r1_1.EL_REF_VZ; }

                                if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r1, _VX, _VY, _VZ))
                                {
                                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                                    {
                                        CONTI_FID = fid,
                                        CONTI_ISO = cisoL,
                                        CONTI_NODE = r1,
                                        CONTI_X = _CII_COOR_TBL.COOR_X,
                                        CONTI_Y = _CII_COOR_TBL.COOR_Y,
                                        CONTI_Z = _CII_COOR_TBL.COOR_Z,
                                        CONTI_VX = _VX,
                                        CONTI_VY = _VY,
                                        CONTI_VZ = _VZ,
                                        CONTI_PSIZE = r1_1.EL_REF_PSIZE
                                    });
                                }
                            }
                        }
                    }
                }
            }
            // With no second model, or none of its rows, the matching below is skipped; the list
            // is already deduplicated at this point.
            if (sGenM == null || sGenM.CONTINUATION_TBLs.Count() == 0) return;
            // Pairs each free end where a copied element ends with every sGenM row that lies
            // within the distance limit and points the same way (dot product above 0.99). The
            // limit is 100 when EL_PRITERO.UNIT_L is 0, otherwise 4. Because EL_TO may have been
            // renamed to a restraint node, coordinates are looked up for the renamed node.
            var _TEMPA = (from a in (from r1 in cF_EL_TBLs.Where(r => _eND_NODEs.Contains(r.EL_TO)) join r2 in CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE select new { r1, r2 }) from r3 in sGenM.CONTINUATION_TBLs where MyFunctions.Dis(a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, r3.CONTI_X, r3.CONTI_Y, r3.CONTI_Z) < (EL_PRITERO.UNIT_L == 0 ? 100 : 4) && a.r1.EL_REF_VX * r3.CONTI_VX + a.r1.EL_REF_VY * r3.CONTI_VY + a.r1.EL_REF_VZ * r3.CONTI_VZ > 0.99 select new { a.r1.EL_TO, a.r1.EL_REF_PSIZE, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, r3.CONTI_ISO });
            foreach (var r in _TEMPA)
            {
                // The row takes the element's direction, which already points out of the run at
                // its end, plus the other model's ISO. The node is added to the list only when the
                // row is new.
                if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r.EL_TO, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ))
                {
                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                    {
                        CONTI_FID = fid,
                        CONTI_ISO = r.CONTI_ISO,
                        CONTI_NODE = r.EL_TO,
                        CONTI_X = r.COOR_X,
                        CONTI_Y = r.COOR_Y,
                        CONTI_Z = r.COOR_Z,
                        CONTI_VX = r.EL_REF_VX,
                        CONTI_VY = r.EL_REF_VY,
                        CONTI_VZ = r.EL_REF_VZ,
                        CONTI_PSIZE = r.EL_REF_PSIZE
                    });
                    nODES_Continued.Add(r.EL_TO);
                }
            }//foreach (var r in _TEMPA)
            // Same matching for free ends where a copied element starts, except the direction test
            // uses the absolute dot product, so opposite vectors also match.
            var _TEMPB = (from a in (from r1 in cF_EL_TBLs.Where(r => _eND_NODEs.Contains(r.EL_FROM)) join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE select new { r1, r2 }) from r3 in sGenM.CONTINUATION_TBLs where MyFunctions.Dis(a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, r3.CONTI_X, r3.CONTI_Y, r3.CONTI_Z) < (EL_PRITERO.UNIT_L == 0 ? 100 : 4) && Math.Abs(a.r1.EL_REF_VX * r3.CONTI_VX + a.r1.EL_REF_VY * r3.CONTI_VY + a.r1.EL_REF_VZ * r3.CONTI_VZ) > 0.99 select new { a.r1.EL_FROM, a.r1.EL_REF_PSIZE, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, r3.CONTI_ISO });
            foreach (var r in _TEMPB)
            {
                // The direction is negated so that it points out of the run at its start.
                if (!CONTINUATION_TBL.IsExists(CONTINUATION_TBLs, r.EL_FROM, -r.EL_REF_VX, -r.EL_REF_VY, -r.EL_REF_VZ))
                {
                    CONTINUATION_TBLs.Add(new CONTINUATION_TBL
                    {
                        CONTI_FID = fid,
                        CONTI_ISO = r.CONTI_ISO,
                        CONTI_NODE = r.EL_FROM,
                        CONTI_X = r.COOR_X,
                        CONTI_Y = r.COOR_Y,
                        CONTI_Z = r.COOR_Z,
                        CONTI_VX = -r.EL_REF_VX,
                        CONTI_VY = -r.EL_REF_VY,
                        CONTI_VZ = -r.EL_REF_VZ,
                        CONTI_PSIZE = r.EL_REF_PSIZE
                    });
                    nODES_Continued.Add(r.EL_FROM);
                }
            }
            // Both passes can add a node that is already listed, so the final list is deduplicated
            // again.
            nODES_Continued = nODES_Continued.Distinct().ToList();
        }
    }
}
