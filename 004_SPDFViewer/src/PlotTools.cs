/*
 * Resets a HelixViewport3D scene to default lighting and can re-attach a sorting container. It
 * also re-aims the camera at the point under the cursor, from a distance set by the model's
 * coordinate extents. A short overload of the 3D model builder checks its inputs before delegating
 * with the current length unit and null trailing arguments.
 */
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using static SPDFViewer.iFuncs;
using System.Windows.Controls;
using ViewportPlot3D;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        public static void ViewPortReset(HelixViewport3D mainViewPort, SortingVisual3D sortViewPort)
        {
            sortViewPort.Children.Clear();

            // Clearing the main viewport also detaches the sorting visual, so it is added again
            // after the lights.
            mainViewPort.Children.Clear();

            DefaultLights defaultLights = new DefaultLights();
            mainViewPort.Children.Add(defaultLights);
            mainViewPort.Children.Add(sortViewPort);
        }
        public static void ViewPortReset(HelixViewport3D mainViewPort)
        {
            mainViewPort.Children.Clear();

            DefaultLights defaultLights = new DefaultLights();
            mainViewPort.Children.Add(defaultLights);
        }
        

        public static void CameraResetforCursorPosition(HelixViewport3D mainViewPort, List<CII_COOR_TBL> cOOR_TBLs)
        {
            // The cursor position is only computed while this flag is on; with no hit it stays
            // null and the camera is left unchanged.
            mainViewPort.CalculateCursorPosition = true;
            var point = mainViewPort.CursorPosition;
            if (point is null) return;

            var oldcamUP = mainViewPort.Camera.UpDirection;
            var oldcamLD = mainViewPort.Camera.LookDirection;

            oldcamLD.Normalize();
            // The coordinate list must be non-empty, because Max and Min throw on an empty
            // sequence.
            var difX = cOOR_TBLs.Max(r => r.COOR_X) - cOOR_TBLs.Min(r => r.COOR_X);
            var difY = cOOR_TBLs.Max(r => r.COOR_Y) - cOOR_TBLs.Min(r => r.COOR_Y);
            var difZ = cOOR_TBLs.Max(r => r.COOR_Z) - cOOR_TBLs.Min(r => r.COOR_Z);
            // The distance is the model's largest extent on any axis, but never less than the
            // unit-dependent floor, then scaled by EL_PRITERO.GPS. This keeps the camera from landing
            // almost on top of a small model.
            double max = EL_PRITERO.GPS * Math.Max(EL_PRITERO.UNIT_L == Unit_Ls.Meter ? 3937.0078740157483 : 1000 * 1.0E+2, Math.Max(Math.Max(difX, difY), difZ));
            

            // With target (0,0,0), look direction (0,0,-1) and max 5000, the camera moves to
            // (0,0,5000) and the new look vector is (0,0,-5000), so orientation is kept.
            var newLP = Point3D.Add(point.Value, Vector3D.Multiply(-max, oldcamLD));
            var newcamLD = Point3D.Subtract((Point3D)point, newLP);
            mainViewPort.SetView(newLP, newcamLD, oldcamUP, 100);
            mainViewPort.CameraController.CameraTarget = (Point3D)point;
        }
        
        /// <summary>
        /// 응력 정보를 포함한 3차원 모델 정보 생성
        /// </summary>
        public static void Create_Elements3D_sGenM(SPDF sPDF, bool isLatest, bool isStressed, int showCase)
        {
            // If the document or its sGenM is null, nothing is built and no error is raised.
            if (sPDF == null) return;
            if (sPDF.sGenM == null) return;
            Create_Elements3D_sGenM(sPDF, isLatest, isStressed, showCase, EL_PRITERO.UNIT_L, null, null);
        }
    }
}
