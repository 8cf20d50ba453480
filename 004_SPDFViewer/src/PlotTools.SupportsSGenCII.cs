/*
 * Builds 3D support markers for a pipe stress model from CII tables, and fits a report's 3D
 * viewport to its piping. Create_Supports3D_sGen_CII gathers bend nodes, end nodes of zero-weight
 * rigid elements, and the restraint and hanger nodes that have coordinates. For each support node
 * it picks an element to attach to, then builds a SUPP_PRITERO holding one MeshSupport3D and
 * appends it to the caller's list. ZoomReset_sReport sets a fixed view direction, zooms to the
 * bounding box of all element endpoints, switches to orthographic, and finishes with
 * ZoomAll_sReport.
 */
using System;
using System.Collections.Generic;
using RalleTro.Tools;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Syncfusion.UI.Xaml.Charts;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.Linq;
using Syncfusion.PdfViewer.Windows;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        public static void Create_Supports3D_sGen_CII(List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_RIGID_TBL> cII_RIGID_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<REF_SEGM_TBL> pCF_SEGM_TBLs, List<SUPP_PRITERO> sUPP_3DMs, bool isJacketPiping, bool isforSGen, bool isforSGenMultiColor, bool isforSGenSolidColor)
        {
            // The caller's list is emptied first, so afterwards it holds only the supports built
            // by this call.
            sUPP_3DMs.Clear();
            List<int> NodesElbows = new List<int>();
            foreach (var item in cII_BEND_TBLs)
            {
                // Zero means the bend has no node in that slot. Duplicates are harmless because
                // the list is only queried with Contains, to flag supports sitting on an elbow.
                if (item.BEND_NODE1 != 0) { NodesElbows.Add(item.BEND_NODE1); }
                if (item.BEND_NODE2 != 0) { NodesElbows.Add(item.BEND_NODE2); }
                if (item.BEND_NODE3 != 0) { NodesElbows.Add(item.BEND_NODE3); }
            }

            var RigidNodes = cII_RIGID_TBLs.Where(r => r.RIGI_WGT == 0).Select(r => r.RIGI_ID).ToList();
            // Both end nodes of every element whose EL_RBAUX matches a zero-weight rigid are
            // collected; the equipment test below uses this list.
            List<int> LargBoreList = cII_EL_TBLs.Where(r => RigidNodes.Contains(r.EL_RBAUX)).Select(r => r.EL_FROM).Union(cII_EL_TBLs.Where(r => RigidNodes.Contains(r.EL_RBAUX)).Select(r => r.EL_TO)).Distinct().ToList();
            List<int> NODEs = cII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
            List<int> suppNodesVER = cII_REST_TBLs.Where(r => NODEs.Contains(r.REST_NODE)).Select(r => r.REST_NODE).ToList();
            var suppNodesHGRDs = cII_HGRD_TBLs.Where(r => NODEs.Contains(r.HGRD_NODE)).Select(r => r.HGRD_NODE).Distinct().ToList();
            suppNodesVER.AddRange(suppNodesHGRDs);
            // Restraint and hanger nodes are merged, deduplicated and sorted. For example,
            // restraints at 30 and 10 plus a hanger at 10 give 10, 30.
            suppNodesVER = suppNodesVER.Distinct().OrderBy(r => r).ToList();
            // Keeps only nodes whose coordinate row has an empty COOR_VH. A node with several such
            // rows appears once per row.
            var suppNodesVERAvail = suppNodesVER.Join(cII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0).ToList(), r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();

            List<int> SupportsATEnd = new List<int>();
            foreach (var item in suppNodesVERAvail)
            {
                // A node that only one element touches as EL_FROM or EL_TO is a free end of the
                // run.
                if (cII_EL_TBLs.Where(r => r.EL_FROM == item || r.EL_TO == item).Count() == 1)
                {
                    SupportsATEnd.Add(item);
                }
            }


            List<int> SupportTypes = new List<int>();
            foreach (var item in suppNodesVER)
            {
                List<int> restids = cII_REST_TBLs.Where(r => r.REST_NODE == item).Select(r => r.REST_ID).ToList();

                CII_EL_TBL EL_TBL;
                // With no restraint (a hanger-only node), the first element touching the node is
                // used. Failing that, the element ending at the reference node of a bend that
                // contains it is used.
                if (restids.Count == 0)
                {
                    // Check Supports as CII

                    EL_TBL = cII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == item || r.EL_TO == item);
                    if (EL_TBL == null)
                    {
                        var bend = cII_BEND_TBLs.FirstOrDefault(r => r.BEND_NODE1 == item || r.BEND_NODE2 == item || r.BEND_NODE3 == item);
                        if (bend != null)
                        {
                            EL_TBL = cII_EL_TBLs.FirstOrDefault(r => r.EL_TO == bend.BEND_REF_NODE);
                        }
                    }
                }
                else if (restids.Count == 1)
                {
                    EL_TBL = cII_EL_TBLs.FirstOrDefault(r => r.EL_RESAUX == restids[0]);
                }
                else
                {
                    // With several restraints, one of REST_TYPE 8 is preferred; otherwise the
                    // first restraint at the node is used.
                    CII_REST_TBL restTBL = cII_REST_TBLs.FirstOrDefault(r => restids.Contains(r.REST_ID) && r.REST_TYPE == 8);
                    if (restTBL == null)
                    {
                        restTBL = cII_REST_TBLs.FirstOrDefault(r => restids.Contains(r.REST_ID));
                    }
                    EL_TBL = cII_EL_TBLs.FirstOrDefault(r => r.EL_RESAUX == restTBL.REST_ID);
                }

                // A node with no element found gets no support at all.
                if (EL_TBL != null)
                {
                    var issloped = CII_REST_TBL.IsSlopedTOS(cII_REST_TBLs, item);
                    // First cannot fail here, since every node in suppNodesVER was filtered
                    // against the coordinate table.
                    var coor = cII_COOR_TBLs.Where(r => r.COOR_NODE == item).First();
                    // Coordinates are scaled by EL_PRITERO.GPS so supports line up with the element
                    // geometry.
                    Point3D point3D = new Point3D(coor.COOR_X9 * EL_PRITERO.GPS, coor.COOR_Y9 * EL_PRITERO.GPS, coor.COOR_Z9 * EL_PRITERO.GPS);
                    SUPP_PRITERO supp_PRITERO = new SUPP_PRITERO(point3D, EL_TBL, issloped);
                    supp_PRITERO.V3Ds = new List<MeshSupport3D>();
                    if (EL_TBL.EL_RESAUX != 0) supp_PRITERO.REST_ID = EL_TBL.EL_RESAUX;
                    supp_PRITERO.NODE = item;
                    sUPP_3DMs.Add(supp_PRITERO);
                    var restTBLs = cII_REST_TBLs.Where(r => r.REST_NODE == item);
                    // SupportTypes is rebuilt for each node from that node's restraint types; it
                    // does not accumulate across nodes.
                    SupportTypes = restTBLs.Select(r => r.REST_TYPE).ToList();
                    if (restTBLs.Where(r => r.REST_CNODE > 0).Count() > 0)
                    {
                        // The first restraint at the node with a positive REST_CNODE supplies the
                        // connected node.
                        supp_PRITERO.CNODE = restTBLs.Where(r => r.REST_CNODE > 0).First().REST_CNODE;
                    }
                    bool isTrunnion = false;
                    if (suppNodesHGRDs.Contains(item))
                    {
                        // Only the first hanger row at the node is checked; a negative
                        // HGRD_MXSPACE marks a trunnion, and -1000 is added to the type list as
                        // its code.
                        isTrunnion = cII_HGRD_TBLs.Where(r => r.HGRD_NODE == item).First().HGRD_MXSPACE < 0;
                        SupportTypes.Add(-1000); // for Trunnions
                    }

                    bool isEquipment;
                    // This needs both an unknown reference size ("-1") and either a zero-weight
                    // rigid end or an OD above EL_PRITERO.MaxPipeOD.
                    if (EL_TBL.EL_REF_PSIZE == "-1" && (LargBoreList.Contains(item) || EL_TBL.EL_OD > EL_PRITERO.MaxPipeOD)) // large bore
                    {
                        isEquipment = true;
                    }
                    else
                    {
                        isEquipment = false;

                    }
                    // Selects restraints whose direction has both X and Z components above 0.01 in
                    // magnitude.
                    var jacketSupports = cII_REST_TBLs.Where(r => r.REST_NODE == item).Where(r => r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Z.Abs() > 0.01).ToList();
                    var RestObj = cII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == item);
                    if(RestObj!=null)
                    {
                        // The jacket flag comes from the first restraint at the node. Hanger-only
                        // nodes keep the default value.
                        supp_PRITERO.IsJacketSupport = RestObj.REST_ISJACKET;
                    }
                    // The final flag tells the mesh whether a connected node was found.
                    MeshSupport3D meshSupport3D = new MeshSupport3D(EL_TBL, coor, SupportTypes, SupportsATEnd.Contains(item), NodesElbows.Contains(item), isEquipment, isTrunnion, jacketSupports, supp_PRITERO.IsJacketSupport, supp_PRITERO.CNODE>0)
                    {
                        IsLatest = EL_TBL.EL_REF_AVAIL,
                        IsStressed = true,
                        IsforSGen = isforSGen,
                        IsforSGenMultiColor = isforSGenMultiColor,
                        IsforSGenSolidColor = isforSGenSolidColor
                    };
                    // The mesh is built before it is stored, so the support is complete when it
                    // lands in V3Ds.
                    meshSupport3D.Create(false);
                    supp_PRITERO.V3Ds.Add(meshSupport3D);
                    supp_PRITERO.REST_TYPEs.AddRange(SupportTypes);
                    supp_PRITERO.COOR_TBL = coor;
                    supp_PRITERO.IsEquipment = isEquipment;
                }
            }
        }

        public static void ZoomReset_sReport(SReport sReport, HelixViewport3D mainViewPort, Point3D cameraDefaultPosition, Point3D cameraDefaultTarget)
        {

            // Looks along (-1, -1, -1) with Y up, from the current camera position, before fitting
            // to the model.
            mainViewPort.SetView(mainViewPort.Camera.Position, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 1000);

            // Both ends of every element feed the bounds. Min and Max throw
            // InvalidOperationException when EL_3DMs is empty.
            var MinX = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Min();
            var MinY = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Min();
            var MinZ = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Min();
            var MaxX = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Max();
            var MaxY = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Max();
            var MaxZ = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Max();


            // The box is given by its minimum corner and sizes; for example, X from 2 to 10 gives
            // a width of 8.
            Rect3D rect3D = new Rect3D(MinX, MinY, MinZ, MaxX - MinX, MaxY - MinY, MaxZ - MinZ);
            // A zero animation time makes the zoom apply immediately.
            mainViewPort.ZoomExtents(rect3D, 0);
            mainViewPort.Orthographic = true;
            cameraDefaultPosition = mainViewPort.Camera.Position;
            cameraDefaultTarget = mainViewPort.CameraController.CameraTarget;
            // The zoom is finished with a factor of 1.0 on the same viewport.
            ZoomAll_sReport(sReport, 1.0,mainViewPort);
        }




    }
}
