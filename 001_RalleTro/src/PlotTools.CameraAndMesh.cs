/*
 * Holds viewport and mesh helpers for the 3D plot. SetRotationCenter moves an orthographic camera
 * so that it orbits a chosen point. RecreateMeshElement swaps an element's mesh for a freshly
 * built copy of the same type. SetIsoViewUp switches the model's up axis, relabels the view cube
 * and fits an isometric view. The methods share no state and can be called in any order.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace RalleTro
{
    public static partial class PlotTools
    {







        /// <summary>
        /// Pairs one coordinate value with a list of points; Coord starts at 0, and Point3Ds stays
        /// null until it is assigned.
        /// </summary>
        public class CoordAndPoints
        { public double Coord { get; set; } = 0;
            public List<Point3D> Point3Ds { get; set; }
        }
        /// <summary>
        /// The camera is placed back along the look direction at a distance equal to the
        /// orthographic width, then aimed at the target. Example: target (0,0,0), look (0,0,-2),
        /// width 100 gives position (0,0,100). The camera must be an OrthographicCamera, or the
        /// cast yields null and reading Width throws.
        /// </summary>
        public static void SetRotationCenter(Point3D pntTarget, HelixViewport3D mainViewPort)
        {
            Vector3D camDir = mainViewPort.CameraController.CameraLookDirection;
            // Normalizing keeps the camera's distance from the target equal to the width whatever
            // the length of the look vector.
            camDir.Normalize();
            Point3D startPoint = new Point3D();
            var width = (mainViewPort.Camera as OrthographicCamera).Width;
            startPoint.X = pntTarget.X - camDir.X * width;
            startPoint.Y = pntTarget.Y - camDir.Y * width;
            startPoint.Z = pntTarget.Z - camDir.Z * width;
            mainViewPort.Camera.Position = startPoint;
            mainViewPort.CameraController.CameraTarget = pntTarget;
        }
        /// <summary>
        /// Builds a new mesh of the exact same runtime type and copies its points, diameters and
        /// Fill, then calls Create and replaces V3D. GetType equality is used, so subclasses and
        /// other types leave V3D unchanged, and a null V3D throws.
        /// </summary>
        public static void RecreateMeshElement(EL_PRITERO eL_3D)
        {
            if (eL_3D.V3D.GetType() == typeof(MeshElbow3D))
            {
                MeshElbow3D elbow = (MeshElbow3D)eL_3D.V3D;
                MeshElbow3D newElbow = new MeshElbow3D();
                newElbow.Point1 = elbow.Point1;
                newElbow.PointB = elbow.PointB;
                newElbow.PointA = elbow.PointA;
                newElbow.Point2 = elbow.Point2;
                newElbow.PointC = elbow.PointC;
                newElbow.Diameter = elbow.Diameter;
                newElbow.Fill = elbow.Fill;
                // Create runs only after every property is copied, so the new geometry is built
                // from the copied values.
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
            else if (eL_3D.V3D.GetType() == typeof(MeshExpJoint3D))
            {
                MeshExpJoint3D expJoint = (MeshExpJoint3D)eL_3D.V3D;
                // The expansion joint takes its points and diameter through the constructor
                // instead of through setters.
                MeshExpJoint3D newElbow = new MeshExpJoint3D(expJoint.Point1, expJoint.Point2, expJoint.Diameter);
                newElbow.Fill = expJoint.Fill;
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
            else if (eL_3D.V3D.GetType() == typeof(MeshFlange3D))
            {
                MeshFlange3D elbow = (MeshFlange3D)eL_3D.V3D;
                MeshFlange3D newElbow = new MeshFlange3D();
                newElbow.Point1 = elbow.Point1;
                newElbow.Point2 = elbow.Point2;
                newElbow.PointC = elbow.PointC;
                newElbow.Diameter1 = elbow.Diameter1;
                newElbow.Diameter2 = elbow.Diameter2;
                newElbow.Diameter3 = elbow.Diameter3;
                newElbow.Conn = elbow.Conn;
                newElbow.Fill = elbow.Fill;
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
            else if (eL_3D.V3D.GetType() == typeof(MeshValve3D))
            {
                MeshValve3D expJoint = (MeshValve3D)eL_3D.V3D;
                MeshValve3D newElbow = new MeshValve3D();
                newElbow.Point1 = expJoint.Point1;
                newElbow.Point2 = expJoint.Point2;
                newElbow.Diameter = expJoint.Diameter;
                newElbow.Fill = expJoint.Fill;
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
            else if (eL_3D.V3D.GetType() == typeof(MeshPipe3D))
            {
                MeshPipe3D expJoint = (MeshPipe3D)eL_3D.V3D;
                MeshPipe3D newElbow = new MeshPipe3D();
                newElbow.Point1 = expJoint.Point1;
                newElbow.Point2 = expJoint.Point2;
                newElbow.Fill = expJoint.Fill;
                newElbow.Diameter = expJoint.Diameter;
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
            else if (eL_3D.V3D.GetType() == typeof(MeshReducer3D))
            {
                MeshReducer3D expJoint = (MeshReducer3D)eL_3D.V3D;
                MeshReducer3D newElbow = new MeshReducer3D();
                newElbow.Point1 = expJoint.Point1;
                newElbow.Point2 = expJoint.Point2;
                newElbow.Diameter1 = expJoint.Diameter1;
                newElbow.Diameter2 = expJoint.Diameter2;
                newElbow.Fill = expJoint.Fill;
                // NVector is copied as well as the points and diameters, so the rebuilt reducer
                // keeps the orientation vector of the original.
                newElbow.NVector = expJoint.NVector;
                newElbow.Create();
                eL_3D.V3D = newElbow;
            }
        }
        /// <summary>
        /// Sets Z or Y as the up axis and relabels the six view cube faces to match. It then fits
        /// the scene along an isometric diagonal with a margin of 400.
        /// </summary>
        public static void SetIsoViewUp(HelixViewport3D viewPort, bool isZUp)
        {
            double mar = 400; //margin
            viewPort.ModelUpDirection = isZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0);
            viewPort.ViewCubeTopText = isZUp ? "Z" : "Y";
            viewPort.ViewCubeBottomText = isZUp ? "-Z" : "-Y";
            viewPort.ViewCubeFrontText = isZUp ? "-X" : "Z";
            viewPort.ViewCubeBackText = isZUp ? "X" : "-Z";
            viewPort.ViewCubeLeftText = isZUp ? "-Y" : "X";
            viewPort.ViewCubeRightText = isZUp ? "Y" : "-X";
            // With Z up the view looks down along (1,1,-1); with Y up it looks along (-1,-1,-1).
            var lookDir = isZUp ? new Vector3D(1, 1, -1) : new Vector3D(-1, -1, -1);
            viewPort.FitView(lookDir, isZUp ? new Vector3D(0, 0, 1) : (new Vector3D(0, 1, 0)), mar);
        }
    }
}
