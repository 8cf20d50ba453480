/*
 * Builds 3D support models from element, bend, rigid, restraint, HGRD and coordinate tables and
 * fills the caller's sUPP_3DMs list with them. It first derives shared node lookups: bend nodes,
 * nodes of zero-weight rigids, plain pipe nodes, free ends, and the sorted support nodes taken
 * from REST and HGRD rows that also have a coordinate row. For each support node it picks one
 * representative element, then decides whether the node is an equipment support and whether it is
 * an HGRD with negative spacing. It then builds one SUPP_PRITERO holding a single created
 * MeshSupport3D. Positions are scaled by EL_PRITERO.GPS, and the direction filter depends on
 * EL_PRITERO.IsZUp.
 */
namespace RalleTro
{
    using Extensions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Tools;
    using System;
    using System.Windows.Controls;
    using System.IO;

    public static partial class PlotTools
    {
        /// <summary>
        /// The pCF_SEGM_TBLs and isJacketPiping parameters are not read here. The three SGen flags
        /// are only copied onto each MeshSupport3D.
        /// </summary>
        public static void Create_Supports3D_sGen_CII(List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_RIGID_TBL> cII_RIGID_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<REF_SEGM_TBL> pCF_SEGM_TBLs, List<SUPP_PRITERO> sUPP_3DMs, bool isJacketPiping, bool isforSGen, bool isforSGenMultiColor, bool isforSGenSolidColor)
        {
            // The output list is cleared first, so each call replaces earlier results instead of
            // appending to them.
            sUPP_3DMs.Clear();
            List<int> weightlessRigidNodes;
            List<int> pipeEndNodes;
            List<int> heavyHGRDs;
            List<int> supportNodes;
            List<int> nodesBy;
            List<int> zeroVHNodes;
            List<int> freeEndNodes;
            List<int> nODEs;
            List<int> col = new List<int>();

            // Every nonzero bend node goes into col, and zero is treated as an empty slot.
            // Duplicates are harmless because col is only queried with Contains.
            foreach (CII_BEND_TBL bend in cII_BEND_TBLs)
            {
                if (bend.BEND_NODE1 != 0)
                {
                    col.Add(bend.BEND_NODE1);
                }
                if (bend.BEND_NODE2 != 0)
                {
                    col.Add(bend.BEND_NODE2);
                }
                if (bend.BEND_NODE3 != 0)
                {
                    col.Add(bend.BEND_NODE3);
                }
            }
            // Rigid elements with zero weight; their end nodes go into weightlessRigidNodes and are later used to
            // flag equipment supports.
            List<int> rIGI_IDs = (from r in cII_RIGID_TBLs
                where r.RIGI_WGT == 0.0
                select r.RIGI_ID).ToList();
            // End nodes of every element whose EL_RBAUX points to a zero-weight rigid. These feed
            // the equipment test further down.
            weightlessRigidNodes = (from r in cII_EL_TBLs
                where rIGI_IDs.Contains(r.EL_RBAUX)
                select r.EL_FROM).Union(from r in cII_EL_TBLs
                where rIGI_IDs.Contains(r.EL_RBAUX)
                select r.EL_TO).Distinct().ToList<int>();
            // Nodes of ordinary pipe elements: the size is not "-1" and both EL_RBAUX and EL_EJAUX
            // are zero. The equipment test uses this set to check whether an element's far end is
            // pipe.
            pipeEndNodes = (from r in cII_EL_TBLs
                where r.EL_REF_PSIZE != "-1" && r.EL_RBAUX == 0 && r.EL_EJAUX == 0
                select r.EL_FROM).Union(from r in cII_EL_TBLs
                where r.EL_REF_PSIZE != "-1" && r.EL_RBAUX == 0 && r.EL_EJAUX == 0
                select r.EL_TO).Distinct().ToList<int>();
            List<int> coordNodes = (from r in cII_COOR_TBLs
                select r.COOR_NODE).ToList<int>();
            // Only REST nodes with a coordinate row are kept. A node with several REST rows
            // appears several times here until the Distinct below.
            supportNodes = (from r in cII_REST_TBLs
                where coordNodes.Contains(r.REST_NODE)
                select r.REST_NODE).ToList<int>();
            // HGRD nodes with coordinates, deduplicated. They are merged into the support set and
            // later marked with -1000 in the type list.
            heavyHGRDs = (from r in cII_HGRD_TBLs
                where coordNodes.Contains(r.HGRD_NODE)
                select r.HGRD_NODE).Distinct<int>().ToList<int>();
            supportNodes.AddRange(heavyHGRDs);
            // Distinct ascending node numbers, which fixes the order of the output items.
            nodesBy = (from r in supportNodes.Distinct<int>()
                orderby r
                select r).ToList<int>();
            // Support nodes whose coordinate row has a COOR_VH of zero Length. The join yields a
            // node once per matching coordinate row.
            zeroVHNodes = nodesBy.Join(from r in cII_COOR_TBLs
                where r.COOR_VH.Length == 0.0
                select r, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList<int>();
            freeEndNodes = new List<int>();
            // A node touched by exactly one element is a free end. For example, a node appearing
            // only as EL_TO of one element gives a count of 1 and is added.
            foreach (int node in zeroVHNodes)
            {
                if ((from r in cII_EL_TBLs
                    where (r.EL_FROM == node) || (r.EL_TO == node)
                    select r).Count<CII_EL_TBL>() == 1)
                {
                    freeEndNodes.Add(node);
                }
            }
            nODEs = new List<int>();
            foreach (int supportNode in nodesBy)
            {
                List<int> restIDs = (from r in cII_REST_TBLs
                    where r.REST_NODE == supportNode
                    select r.REST_ID).ToList<int>();
                CII_EL_TBL fOREL = null;
                // With no REST rows, which is an HGRD-only node, the first element touching the
                // node is used. Failing that, the code takes the first bend containing the node
                // and then the element ending at that bend's BEND_REF_NODE.
                if (restIDs.Count == 0)
                {
                    fOREL = (from r in cII_EL_TBLs
                        where (r.EL_FROM == supportNode) || (r.EL_TO == supportNode)
                        select r).FirstOrDefault<CII_EL_TBL>();
                    if (fOREL == null)
                    {
                        CII_BEND_TBL bendTBL = (from r in cII_BEND_TBLs
                            where (r.BEND_NODE1 == supportNode) || (r.BEND_NODE2 == supportNode) || (r.BEND_NODE3 == supportNode)
                            select r).FirstOrDefault<CII_BEND_TBL>();
                        if (bendTBL != null)
                        {
                            fOREL = (from r in cII_EL_TBLs
                                where r.EL_TO == bendTBL.BEND_REF_NODE
                                select r).FirstOrDefault<CII_EL_TBL>();
                        }
                    }
                }
                else
                {
                    CII_REST_TBL btmRESTs;
                    // With one REST row, the element whose EL_RESAUX equals that REST_ID is used.
                    // With several, the REST_TYPE 8 row is preferred, else the first row, and the
                    // element referencing it is chosen.
                    if (restIDs.Count == 1)
                    {
                        fOREL = (from r in cII_EL_TBLs
                            where r.EL_RESAUX == restIDs[0]
                            select r).FirstOrDefault<CII_EL_TBL>();
                    }
                    else
                    {
                        btmRESTs = (from r in cII_REST_TBLs
                            where (restIDs.Contains(r.REST_ID) && (r.REST_TYPE == 8))
                            select r).FirstOrDefault<CII_REST_TBL>();
                        if (btmRESTs == null)
                        {
                            btmRESTs = (from r in cII_REST_TBLs
                                where restIDs.Contains(r.REST_ID)
                                select r).FirstOrDefault<CII_REST_TBL>();
                        }
                        fOREL = (from r in cII_EL_TBLs
                            where r.EL_RESAUX == btmRESTs.REST_ID
                            select r).FirstOrDefault<CII_EL_TBL>();
                    }
                }
                bool isRestSlopedTOS = CII_REST_TBL.IsSlopedTOS(cII_REST_TBLs, supportNode);
                // Nodes for which no element could be found produce no item at all.
                if (fOREL != null)
                {
                    // First cannot miss here, because every node in nodesBy was filtered to those
                    // present in the coordinate table.
                    CII_COOR_TBL currentCOOR = (from r in cII_COOR_TBLs
                        where r.COOR_NODE == supportNode
                        select r).First<CII_COOR_TBL>();
                    // Coordinates are scaled by EL_PRITERO.GPS to get the model position.
                    Point3D zerasAloc = new Point3D(currentCOOR.COOR_X9 * EL_PRITERO.GPS, currentCOOR.COOR_Y9 * EL_PRITERO.GPS, currentCOOR.COOR_Z9 * EL_PRITERO.GPS);
                    SUPP_PRITERO item = new SUPP_PRITERO(zerasAloc, fOREL, null, isRestSlopedTOS) {
                        V3Ds = new List<MeshSupport3D>()
                    };
                    // REST_ID is set only when the element references a restraint; otherwise it
                    // keeps its default.
                    if (fOREL.EL_RESAUX != 0)
                    {
                        item.REST_ID = fOREL.EL_RESAUX;
                    }
                    item.NODE = supportNode;
                    sUPP_3DMs.Add(item);
                    // raws is a deferred query and is re-evaluated against cII_REST_TBLs at each
                    // use below.
                    var raws = from r in cII_REST_TBLs
                        where r.REST_NODE == supportNode
                        select r;
                    // nODEs is rebuilt per node from its REST_TYPE values. It is later passed both
                    // to the mesh and to item.REST_TYPEs.
                    nODEs = (from r in raws
                        select r.REST_TYPE).ToList<int>();
                    // CNODE takes the first positive REST_CNODE at the node. Its being above zero
                    // is later passed to the mesh as a flag.
                    if ((from r in raws
                        where r.REST_CNODE > 0
                        select r).Count<CII_REST_TBL>() > 0)
                    {
                        item.CNODE = (from r in raws
                            where r.REST_CNODE > 0
                            select r).First<CII_REST_TBL>().REST_CNODE;
                    }
                    bool isHGRD = false;
                    // isHGRD is true only when the first HGRD row for the node has a negative
                    // HGRD_MXSPACE. The -1000 marker is added for every HGRD node regardless.
                    if (heavyHGRDs.Contains(supportNode))
                    {
                        isHGRD = (from r in cII_HGRD_TBLs
                            where r.HGRD_NODE == supportNode
                            select r).First<CII_HGRD_TBL>().HGRD_MXSPACE < 0.0;
                        nODEs.Add(-1000);
                    }
                    bool isEquipment = false;
                    // For an element of size "-1", the node counts as equipment when both its
                    // EL_FROM and the support node are zero-weight rigid nodes, or when EL_OD
                    // exceeds EL_PRITERO.MaxPipeOD.
                    if (fOREL.EL_REF_PSIZE == "-1")
                    {
                        if (weightlessRigidNodes.Contains(fOREL.EL_FROM) && weightlessRigidNodes.Contains(supportNode))
                        {
                            isEquipment = true;
                        }
                        else if (fOREL.EL_OD > RalleTro.Tools.EL_PRITERO.MaxPipeOD)
                        {
                            isEquipment = true;
                        }
                    }
                    else if (weightlessRigidNodes.Contains(supportNode))
                    {
                        // For a sized element at a zero-weight rigid node, it is equipment when
                        // the element's far end is not a plain pipe node.
                        if ((fOREL.EL_FROM != supportNode) && !pipeEndNodes.Contains(fOREL.EL_FROM))
                        {
                            isEquipment = true;
                        }
                        else if ((fOREL.EL_TO != supportNode) && !pipeEndNodes.Contains(fOREL.EL_TO))
                        {
                            isEquipment = true;
                        }
                        else if (fOREL.EL_FROM != supportNode)
                        {
                            // When the far end is pipe, it is equipment only if no other element
                            // there has a dot product of EL_REF_V components under 0.01 in
                            // magnitude with this one. For example, directions (1,0,0) and (0,0,1)
                            // give 0, so the neighbour counts and the flag stays false.
                            if ((from r in cII_EL_TBLs
                                where ((r.EL_ID != fOREL.EL_ID) && (((r.EL_FROM == fOREL.EL_FROM) || (r.EL_TO == fOREL.EL_FROM)) && (Math.Abs(((r.EL_REF_VX * fOREL.EL_REF_VX) + (r.EL_REF_VY * fOREL.EL_REF_VY)) + (r.EL_REF_VZ * fOREL.EL_REF_VZ)) < 0.01)))
                                select r).Count<CII_EL_TBL>() == 0)
                            {
                                isEquipment = true;
                            }
                        }
                        else if (fOREL.EL_TO != supportNode)
                        {
                            if ((from r in cII_EL_TBLs
                                where ((r.EL_ID != fOREL.EL_ID) && (((r.EL_FROM == fOREL.EL_TO) || (r.EL_TO == fOREL.EL_TO)) && (Math.Abs(((r.EL_REF_VX * fOREL.EL_REF_VX) + (r.EL_REF_VY * fOREL.EL_REF_VY)) + (r.EL_REF_VZ * fOREL.EL_REF_VZ)) < 0.01)))
                                select r).Count<CII_EL_TBL>() == 0)
                            {
                                isEquipment = true;
                            }
                        }
                    }
                    List<CII_REST_TBL> rESTDIRs = null;
                    // Keeps REST rows at the node whose X component and other non-vertical
                    // component both exceed 0.01 in magnitude. That other component is Y when
                    // IsZUp is set and Z otherwise.
                    if (EL_PRITERO.IsZUp)
                    {
                        rESTDIRs = (from r in cII_REST_TBLs
                            where (r.REST_NODE == supportNode) && (Math.Abs(r.REST_DIR_X) > 0.01) && (Math.Abs(r.REST_DIR_Y) > 0.01)
                            select r).ToList<CII_REST_TBL>();
                    }
                    else
                    {
                        rESTDIRs = (from r in cII_REST_TBLs
                            where (r.REST_NODE == supportNode) && (Math.Abs(r.REST_DIR_X) > 0.01) && (Math.Abs(r.REST_DIR_Z) > 0.01)
                            select r).ToList<CII_REST_TBL>();
                    }
                    // The jacket flag comes from the node's first REST row. It stays at its
                    // default for nodes with no REST rows.
                    CII_REST_TBL FirstREST = cII_REST_TBLs.FirstOrDefault<CII_REST_TBL>(r => r.REST_NODE == supportNode);
                    if (FirstREST != null)
                    {
                        item.IsJacketSupport = FirstREST.REST_ISJACKET;
                    }
                    // IsStressed is always set true here. The mesh is created before being
                    // attached, so the item holds finished geometry.
                    MeshSupport3D newSupport3D = new MeshSupport3D(fOREL, currentCOOR, nODEs, freeEndNodes.Contains(supportNode), col.Contains(supportNode), isEquipment, isHGRD, rESTDIRs, item.IsJacketSupport, item.CNODE > 0) {
                        IsLatest = fOREL.EL_REF_AVAIL,
                        IsStressed = true,
                        IsforSGen = isforSGen,
                        IsforSGenMultiColor = isforSGenMultiColor,
                        IsforSGenSolidColor = isforSGenSolidColor
                    };
                    newSupport3D.Create(false);
                    item.V3Ds.Add(newSupport3D);
                    // REST_TYPEs receives the same list, including the -1000 marker for HGRD
                    // nodes.
                    item.REST_TYPEs.AddRange(nODEs);
                    item.COOR_TBL = currentCOOR;
                    item.IsEquipment = isEquipment;
                }
            }
        }
    }
}
