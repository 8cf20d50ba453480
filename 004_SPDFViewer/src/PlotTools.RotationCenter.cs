/*
 * Re-centres an orthographic Helix camera on a picked point along its current viewing direction,
 * and also holds a coordinate-with-points type and a direction setting.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xbim.Common.Metadata;
using OffsetTuple = System.Tuple<int, System.Windows.Media.Color, int, System.Windows.Media.Color, System.Windows.Media.Color>;
using StringTuple = System.Tuple<string, int>;


namespace SPDFViewer
{
    public static partial class PlotTools
    {


        public static void SetRotationCenter(Point3D pntTarget, HelixViewport3D mainViewPort)
        {

            Vector3D cLookInVector = mainViewPort.CameraController.CameraLookDirection;
            // Normalizing makes the back-off distance equal the camera width, whatever the look
            // vector's length.
            cLookInVector.Normalize();


            Point3D r = new Point3D();
            r.X = 0;
            r.Y = 0;
            r.Z = 0;


            var cam = mainViewPort.Camera as OrthographicCamera;
            double dist = cam.Width;

            // The camera is placed one camera width behind the target, e.g. target (10,0,0),
            // direction (0,0,-1), width 5 gives position (10,0,5).
            r.X = pntTarget.X - (cLookInVector.X * dist);
            r.Y = pntTarget.Y - (cLookInVector.Y * dist);
            r.Z = pntTarget.Z - (cLookInVector.Z * dist);

            mainViewPort.Camera.Position = r;


            // The controller target is set to the same point the camera now faces.
            mainViewPort.CameraController.CameraTarget = pntTarget;

        }





        /// <summary>
        /// Pairs one coordinate value with a list of 3D points.
        /// </summary>
        public class CoordAndPoints
        {
            public double Coord { get; set; } = 0;
            public List<Point3D> Point3Ds { get; set; }


        }

        public static string NorthDir { get; set; } = "-X";
    }
}
