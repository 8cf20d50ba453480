/*
 * Builds 3D support markers for restraint and hanger nodes of a piping model, and offers two
 * lookups that take a file id or line number from a nearby element. Create_Supports3D first stores
 * a horizontal direction (COOR_VH) on the coordinate record of each restraint node. It then
 * collects free-end nodes among those whose COOR_VH has zero length, so that step must run after
 * the first. For each support node it picks a representative element, fills a SUPP_3D and gives it
 * one MeshSupport3D. The two lookups share a segment-type rule that decides which node they search
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows;
using RalleTro;
using System.Windows.Controls;
namespace S_Gen
{
    public partial class SGen
    {

        /// <summary>
        /// Appends to SUPP_3Ds without clearing it, so a second call adds a second set of supports.
        /// </summary>
        public void Create_Supports3D(SGenRunModes sGenRunMode)
        {
            SUPP_3D sUPP_3D;
            
            // Meshes are built at scale 1 in Highlight mode and 1.2 in every other mode.
            double objScale = (sGenRunMode == SGenRunModes.Highlight) ? 1 : 1.2;
            // Support nodes are positive restraint nodes plus all hanger nodes; the result is
            // de-duplicated and sorted ascending.
            var iNodes = CII_REST_TBLs.Where(r => r.REST_NODE > 0).Select(r => r.REST_NODE).Distinct().
                ToList();
            var hangerNodes = CII_HGRD_TBLs.Select(r => r.HGRD_NODE).Distinct().ToList();
            iNodes.AddRange(hangerNodes);
            iNodes = iNodes.Distinct().OrderBy(r => r).ToList();
            bool bFlag = false;
            foreach(var r1 in CII_REST_TBLs.Where(r => r.REST_NODE > 0).Select(r => r.REST_NODE).Distinct())
            {
            
                // Of the elements touching the node, takes the one with the largest outside
                // diameter; on a tie, the one with the smallest |EL_REF_VY| wins.
                var oElTbl = CII_EL_TBLs.Where(r => r.EL_FROM == r1 || r.EL_TO == r1).OrderByDescending(r => r.EL_OD).ThenBy(r=>Math.Abs( r.EL_REF_VY)).FirstOrDefault();
                
                if (oElTbl!=null)
                {
                    // First() throws if the node has no coordinate record.
                    var dd = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1).First();
                    

                    Vector3D vector3D = default;
                    // Projects the element's reference vector onto the horizontal plane by
                    // dropping Z when Z is up and Y otherwise, then normalizes it, e.g. (0.6, 0,
                    // 0.8) with Z up gives (1, 0, 0). A nearly vertical vector gives the zero
                    // vector.
                    if (EL_PRITERO.IsZUp)
                    {
                        if (Math.Abs(oElTbl.EL_REF_VZ) > 0.99)
                        {
                            vector3D = new Vector3D(0, 0, 0);
                        }
                        else
                        {
                            vector3D = new Vector3D(oElTbl.EL_REF_VX, oElTbl.EL_REF_VY, 0);
                            vector3D.Normalize();
                        }
                    }
                    else
                    {
                        if (Math.Abs(oElTbl.EL_REF_VY) > 0.99)
                        {
                            vector3D = new Vector3D(0, 0, 0);
                        }
                        else
                        {
                            vector3D = new Vector3D(oElTbl.EL_REF_VX, 0, oElTbl.EL_REF_VZ);
                            vector3D.Normalize();
                        }
                    }
                        
                    dd.COOR_VH = vector3D;
                }
            }
            // Keeps support nodes whose COOR_VH has zero length: nodes with a near-vertical
            // element, and nodes the loop above did not set.
            var Nodes = iNodes.Join(CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0), r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();
            List<int> fNodes = new List<int>();
            foreach (var node in Nodes)
            {
                
                // Of those, a node touched by exactly one element is a pipe end and is flagged for
                // MeshSupport3D.
                if (CII_EL_TBLs.Where(r => r.EL_FROM == node || r.EL_TO == node).Count()== 1)
                {
                    fNodes.Add(node);

                }
            }
            foreach (var SUPPNode in iNodes)
            {
                var rEST_IDs = CII_REST_TBLs.Where(r => r.REST_NODE == SUPPNode).Select(r => r.REST_ID).ToList();
                
                CII_EL_TBL dd = null;
                
                // A node with no restraint is a hanger: take the first element touching it, or
                // else the element ending at the reference node of a bend that lists the node.
                if (rEST_IDs.Count == 0)
                {
                    var touchingEl = CII_EL_TBLs.Where(r => r.EL_FROM == SUPPNode || r.EL_TO == SUPPNode).FirstOrDefault();
                    if (touchingEl == null)
                    {
                        var nodeBend = CII_BEND_TBLs.Where(r => r.BEND_NODE1 == SUPPNode || r.BEND_NODE2 == SUPPNode || r.BEND_NODE3 == SUPPNode).FirstOrDefault();
                        if (nodeBend!=null)
                            dd = CII_EL_TBLs.Where(r =>  r.EL_TO == nodeBend.BEND_REF_NODE).FirstOrDefault();
                    }
                    else
                        dd = touchingEl;
                    
                }
                else if (rEST_IDs.Count == 1)
                {
                    // With one restraint, take the element that carries that restraint id.
                    dd = CII_EL_TBLs.Where(r => r.EL_RESAUX == rEST_IDs[0]).FirstOrDefault();
                }
                else
                {
                    
                    // With several restraints, prefer one of type 8, otherwise take the first. The
                    // fallback cannot be null, because rEST_IDs came from the same table and is
                    // not empty.
                    var nodeRest = CII_REST_TBLs.Where(r => rEST_IDs.Contains(r.REST_ID) && ((r.REST_TYPE == 8))).FirstOrDefault();
                    if(nodeRest==null)
                        nodeRest = CII_REST_TBLs.Where(r => rEST_IDs.Contains(r.REST_ID) ).FirstOrDefault();
                    dd = CII_EL_TBLs.Where(r => r.EL_RESAUX==nodeRest.REST_ID).FirstOrDefault();
                }
                // A node with no usable element gets no SUPP_3D.
                if (dd == null) continue;
                
                var cOOR = CII_COOR_TBLs.Where(r => r.COOR_NODE == SUPPNode).First();

                // Coordinates are multiplied by GPS to give the model position.
                Point3D pP = new Point3D(cOOR.COOR_X9 * EL_PRITERO.GPS, cOOR.COOR_Y9 * EL_PRITERO.GPS, cOOR.COOR_Z9 * EL_PRITERO.GPS);
                 sUPP_3D = new SUPP_3D(pP);
                sUPP_3D.V3Ds = new List<MeshSupport3D>();
                
                // REST_ID is -1 when the chosen element carries no restraint id.
                if (dd.EL_RESAUX!=0)
                    sUPP_3D.REST_ID = dd.EL_RESAUX;
                else
                    sUPP_3D.REST_ID = -1;

                
                // The object is added before its fields are set; the later assignments still show
                // in the list because it is the same object.
                SUPP_3Ds.Add(sUPP_3D);
                sUPP_3D.EL_ID = dd.EL_ID;
                sUPP_3D.NODE = SUPPNode;
                sUPP_3D.SEGM_ID = dd.EL_REF_SEGNO;
                // Example: line "100", spec "A1", area "U2" gives "U2-100-A1"; area "_" leaves
                // "100-A1".
                sUPP_3D.LINE_NO_FULL = dd.EL_REF_LINENO + "-" + dd.EL_REF_PIPESPEC;
                if (dd.EL_REF_AREA!= "_")
                {
                    sUPP_3D.LINE_NO_FULL = dd.EL_REF_AREA + "-" + sUPP_3D.LINE_NO_FULL;
                }
                sUPP_3D.FILE_ID = dd.EL_REF_FID;
                // First() throws if the segment is missing from REF_SEGM_TBLs.
                sUPP_3D.GROUP = REF_SEGM_TBLs.Where(r => r.SEGM_ID == sUPP_3D.SEGM_ID).First().SEGM_PART;
                var rEST_TYPEs = new List<int>();
                bFlag = false;
                                // Distinct restraint types at the node; -1000 is added below for
                                // hangers.
                                rEST_TYPEs = CII_REST_TBLs.Where(r => r.REST_NODE == SUPPNode).Select(r => r.REST_TYPE).Distinct().ToList();
                bFlag = false;
                if (hangerNodes.Contains(SUPPNode))
                {
                    // bFlag is true when the hanger's HGRD_MXSPACE is negative.
                    bFlag = CII_HGRD_TBLs.Where(r => r.HGRD_NODE == SUPPNode).First().HGRD_MXSPACE<0;
                    rEST_TYPEs.Add(-1000);
                    
                }
                bool bFlag2 = false;
                // bFlag2 is true for pipe size "-1" unless the file id is -100, and always for
                // file id -101.
                if ((dd.EL_REF_PSIZE== "-1" && dd.EL_REF_FID != -100) || dd.EL_REF_FID == -101)
                    bFlag2 = true;
                List<RalleTro.Tools.CII_REST_TBL> aLLRests = null;
                // Keeps restraints whose direction has a component above 0.01 on both horizontal
                // axes, i.e. skewed ones.
                if (EL_PRITERO.IsZUp)
                {
                    aLLRests = CII_REST_TBLs.Where(r => r.REST_NODE == SUPPNode && r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Y.Abs() > 0.01).ToList();
                }
                else
                {
                    aLLRests = CII_REST_TBLs.Where(r => r.REST_NODE == SUPPNode && r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Z.Abs() > 0.01).ToList();
                }
                        // The multi-color and solid-color flags are false only in Color mode.
                        MeshSupport3D mainmesh = new MeshSupport3D(dd, cOOR,rEST_TYPEs
                    , fNodes.Contains(SUPPNode), BendNodes.Contains(SUPPNode), bFlag2,bFlag,aLLRests)
                { IsStressed=false, IsforSGen = true,IsforSGenMultiColor= (sGenRunMode!= SGenRunModes.Color), IsforSGenSolidColor =(sGenRunMode!= SGenRunModes.Color) };

                mainmesh.Create(false, 1, objScale);
                sUPP_3D.V3Ds.Add(mainmesh);
                // DColor is read after Create, which presumably sets it.
                sUPP_3D.DColor= mainmesh.DColor;
                

            }

        }
        /// <summary>
        /// Writes into fILE_ID the file id of the first available element with EL_REF_FID other
        /// than -1 near the segment. Segment types 9 and 19 search node SNODE+1, types 10, 20 and
        /// 21 search SNODE, and other types search both ends of element eL_ID. Returns false and
        /// leaves fILE_ID unchanged when no element matches; First() throws if the segment or
        /// element id is missing.
        /// </summary>
        public bool ReturnFILEIDforDummyandOthers(int sEGM_ID, int eL_ID, ref int fILE_ID)
        {

            var csegment = Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
            CII_EL_TBL dcii_EL_TBL = default;
            if (csegment.SEGM_TYPE == 9 || csegment.SEGM_TYPE == 19)
            {
                dcii_EL_TBL = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID != -1 && (r.EL_FROM == csegment.SEGM_SNODE + 1 || r.EL_TO == csegment.SEGM_SNODE + 1)).FirstOrDefault();
            }
            else if (csegment.SEGM_TYPE == 10 || csegment.SEGM_TYPE == 20 || csegment.SEGM_TYPE == 21)
            {
                dcii_EL_TBL = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID != -1 && (r.EL_FROM == csegment.SEGM_SNODE|| r.EL_TO == csegment.SEGM_SNODE)).FirstOrDefault();
            }
            else
            {

                var oEL_TBL = CII_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
                dcii_EL_TBL = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID != -1 && (r.EL_FROM == oEL_TBL.EL_FROM || r.EL_TO == oEL_TBL.EL_FROM
                || r.EL_FROM == oEL_TBL.EL_TO || r.EL_TO == oEL_TBL.EL_TO)).FirstOrDefault();
            }
            if (dcii_EL_TBL != null)
            {
                fILE_ID = dcii_EL_TBL.EL_REF_FID;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the line number from the first element whose line number lacks "_DUM-DUM", using
        /// the LINE_NO_FULL format. Segment types 9 and 19 search node SNODE+1 and all others
        /// search SNODE. Returns false when the segment is missing or no element matches.
        /// </summary>
        public bool ReturnLINENOforDummy(int sEGM_ID, ref string lINE_NO)
        {

            var csegment = Segments.Where(r => r.SEGM_ID == sEGM_ID).FirstOrDefault();
            if (csegment == null) return false;
            CII_EL_TBL dcii_EL_TBL = default;
            if (csegment.SEGM_TYPE == 9 || csegment.SEGM_TYPE == 19)
            {
                dcii_EL_TBL = CII_EL_TBLs.Where(r =>!r.EL_REF_LINENO.Contains("_DUM-DUM")).Where(r => r.EL_FROM == csegment.SEGM_SNODE + 1 || r.EL_TO == csegment.SEGM_SNODE + 1).FirstOrDefault();
            }
            else 
            {
                dcii_EL_TBL = CII_EL_TBLs.Where(r => !r.EL_REF_LINENO.Contains("_DUM-DUM")).Where(r => r.EL_FROM == csegment.SEGM_SNODE || r.EL_TO == csegment.SEGM_SNODE 
                ).FirstOrDefault();
            }
            if (dcii_EL_TBL != null)
            {
                lINE_NO = dcii_EL_TBL.EL_REF_LINENO + "-" + dcii_EL_TBL.EL_REF_PIPESPEC;
                if (dcii_EL_TBL.EL_REF_AREA != "_")
                {
                    lINE_NO = dcii_EL_TBL.EL_REF_AREA + "-" + lINE_NO;
                }
                return true;
            }
            return false;
        }
    }
}
