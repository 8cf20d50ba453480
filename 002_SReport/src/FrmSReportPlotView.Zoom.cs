/*
 * Frames parts of the pipe model in the 3D viewport by fitting a bounding box and moving the
 * camera onto its centre. Each method builds a box, either from the coordinates of selected
 * elements' end nodes, from a cube around one node, or from all model element end points. All
 * three then share the same camera step: they look at the box centre along the current look
 * direction and switch to an orthographic camera sized from the box diagonal.
 */
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using static RalleTro.Tools.EL_PRITERO;

namespace S_Report
{
    /// <summary>
    /// FrmSReportPlotView.xaml 的互動邏輯
    /// </summary>
    public partial class FrmSReportPlotView
    {
        public void ZoomSelectedELs(List<int> eLIDs)
        {
            // An empty selection leaves the view unchanged.
            if (eLIDs.Count==0) return;
            // Collects both end nodes of every selected element; Union drops node IDs shared by
            // connected elements.
            List<int> nODEs = sReport.CII_EL_TBLs.Where(r => eLIDs.Contains(r.EL_ID)).Select(r=>r.EL_FROM).
                Union(sReport.CII_EL_TBLs.Where(r => eLIDs.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList();
            if (nODEs.Count == 0) return;
            #region ZoomIn
            double XMin, YMin, ZMin, XMax, YMax, ZMax;
            var coorTBL1 = sReport.CII_COOR_TBLs.Where(r => (nODEs.Contains(r.COOR_NODE)));
            // Coordinates are multiplied by GPS so the box is in the same scale as the viewport
            // geometry.
            XMin = coorTBL1.Min(r => r.COOR_X9) * GPS; YMin = coorTBL1.Min(r => r.COOR_Y9) * GPS; ZMin = coorTBL1.Min(r => r.COOR_Z9) * GPS;
            XMax = coorTBL1.Max(r => r.COOR_X9) * GPS; YMax = coorTBL1.Max(r => r.COOR_Y9) * GPS; ZMax = coorTBL1.Max(r => r.COOR_Z9) * GPS;
            Point3D center = new(0.5 * (XMin + XMax), 0.5 * (YMin + YMax), 0.5 * (ZMin + ZMax));
            var new_v = MainViewPort.CameraController.CameraLookDirection;
            new_v.Normalize();
            Point3D new_p = new();
            // The box size uses twice the Y extent, and it has a floor of 3000 (scaled by 1/25.4
            // when UNIT_L is not mm, then by GPS) so very small selections are not zoomed in too
            // far.
            double len = Math.Max(MyFunctions.Dis(XMin, 2 * YMin, ZMin, XMax, 2 * YMax, ZMax), 3000 * (UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * GPS);
            // Steps back from the centre along the normalized look direction by len, so the camera
            // looks straight at the centre.
            new_p.X = center.X - new_v.X * len; new_p.Y = center.Y - new_v.Y * len; new_p.Z = center.Z - new_v.Z * len;

            MainViewPort.Orthographic = true;
            ((OrthographicCamera)MainViewPort.Camera).Width = len * 1.1;

            // The look vector of length len reaches exactly the centre; the up direction is fixed
            // to +Y and the change is animated over 500.
            MainViewPort.SetView(new_p, new Vector3D(new_v.X * len, new_v.Y * len, new_v.Z * len), new Vector3D(0, 1, 0), 500);
            #endregion
        }
        public void ZoomSelectedNode(int nODE, double len)
        {
            var coorTBL1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE==nODE).FirstOrDefault();
            // Unknown node numbers leave the view unchanged.
            if (coorTBL1 == null) return;
            #region Zoom
            // A cube of half-size len in raw units around the node, so its centre is the node's
            // scaled position.
            double XMin = (coorTBL1.COOR_X9-len) * GPS, YMin = (coorTBL1.COOR_Y9-len) * GPS, ZMin = (coorTBL1.COOR_Z9-len) * GPS;
            double XMax = (coorTBL1.COOR_X9+len) * GPS, YMax = (coorTBL1.COOR_Y9+len) * GPS, ZMax = (coorTBL1.COOR_Z9+len) * GPS;
            Point3D center = new(0.5 * (XMin + XMax), 0.5 * (YMin + YMax), 0.5 * (ZMin + ZMax));
            var new_v = MainViewPort.CameraController.CameraLookDirection;
            new_v.Normalize();
            Point3D new_p = new();
            // The floor here is 20000 rather than 3000.
            double len2 = Math.Max(MyFunctions.Dis(XMin, 2 * YMin, ZMin, XMax, 2 * YMax, ZMax), 20000 * (UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * GPS);
            new_p.X = center.X - new_v.X * len2; new_p.Y = center.Y - new_v.Y * len2; new_p.Z = center.Z - new_v.Z * len2;

            MainViewPort.Orthographic = true;
            ((OrthographicCamera)MainViewPort.Camera).Width = len2 * 1.1;

            MainViewPort.SetView(new_p, new Vector3D(new_v.X * len2, new_v.Y * len2, new_v.Z * len2), new Vector3D(0, 1, 0), 500);
            #endregion
        }
        public void ZoomAll(double zoomFactor)
        {
            // Nothing happens without a report or without model elements.
            if (sReport == null || sReport.EL_3DMs.Count() == 0) return;
            #region FunctionZoom
            double XMin, YMin, ZMin, XMax, YMax, ZMax;
            List<EL_PRITERO> eL_3DMs = sReport.EL_3DMs;
            if (IsReviewOn && frmSReportReview.IsExcludeRefModel)
            {
                // In review mode with reference models excluded, only elements whose EL_REF_FID is
                // not -1 count; if none remain the view is unchanged.
                eL_3DMs = eL_3DMs.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();
                if (eL_3DMs.Count == 0) return;
            }
            // PT_FROM and PT_TO are used without GPS scaling.
            XMin = (eL_3DMs).Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Min();
            YMin = (eL_3DMs).Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Min();
            ZMin = (eL_3DMs).Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Min();
            XMax = (eL_3DMs).Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Max();
            YMax = (eL_3DMs).Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Max();
            ZMax = (eL_3DMs).Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Max();
            double X0 = 0.5 * (XMin + XMax), Y0 = 0.5 * (YMin + YMax), Z0 = 0.5 * (ZMin + ZMax);
            // zoomFactor scales the extents about the centre, e.g. X from 0 to 100 with factor 1.2
            // gives -10 to 110.
            XMin = X0 + (XMin - X0) * zoomFactor;
            YMin = Y0 + (YMin - Y0) * zoomFactor;
            ZMin = Z0 + (ZMin - Z0) * zoomFactor;
            XMax = X0 + (XMax - X0) * zoomFactor;
            YMax = Y0 + (YMax - Y0) * zoomFactor;
            ZMax = Z0 + (ZMax - Z0) * zoomFactor;

            // The centre stays unscaled, so zoomFactor only changes len and the camera width.
            Point3D center = new(X0, Y0, Z0);
            var new_v = MainViewPort.CameraController.CameraLookDirection;
            new_v.Normalize();
            Point3D new_p = new();
            double len = Math.Max(MyFunctions.Dis(XMin, 2 * YMin, ZMin, XMax, 2 * YMax, ZMax), 20000 * (UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * GPS);
            new_p.X = center.X - new_v.X * len; new_p.Y = center.Y - new_v.Y * len; new_p.Z = center.Z - new_v.Z * len;

            MainViewPort.Orthographic = true;
            ((OrthographicCamera)MainViewPort.Camera).Width = len * 1.1;

            MainViewPort.SetView(new_p, new Vector3D(new_v.X * len, new_v.Y * len, new_v.Z * len), new Vector3D(0, 1, 0), 500);
            #endregion
        }
    }
}
