/*
 * Static helpers for a Helix 3D viewport. The viewport resets clear its children and add default
 * lights back, optionally followed by a sorting visual. The camera resets move the camera onto the
 * point under the cursor by backing it off along its current look direction, scaled by
 * EL_PRITERO.GPS. A guarded overload forwards element building to a fuller overload using the
 * current length unit.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using static RalleTro.Tools.EL_PRITERO;

namespace RalleTro
{
    /// <summary>
    /// The tool box for 3D PLOT
    /// </summary>
    public static partial class PlotTools
    {
        /// <summary>
        /// The value is read from EL_PRITERO on every access, so it follows any change made there.
        /// </summary>
        public static string NorthDir { get => Tools.EL_PRITERO.NorthDir; }



        #region PART I: VIEW PORT
        /// <summary>
        /// Reset the PlotViewPort
        /// </summary>
        /// <param name="mainViewPort"></param>
        /// <param name="sortViewPort"></param>
        public static void ViewPortReset(HelixViewport3D mainViewPort, SortingVisual3D sortViewPort)
        {
            //SORT
            sortViewPort.Children.Clear();
            //MAIN
            mainViewPort.Children.Clear();
            // Clearing the children also removes the lights, so they must be added back or the
            // scene renders unlit.
            var d_light = new DefaultLights();
            mainViewPort.Children.Add(d_light);
            // The sorting visual is emptied first and then attached after the lights, so it can be
            // refilled without duplicating the old content.
            mainViewPort.Children.Add(sortViewPort);
        }
        public static void ViewPortReset(HelixViewport3D mainViewPort)
        {
            //MAIN
            mainViewPort.Children.Clear();
            var d_light = new DefaultLights();
            mainViewPort.Children.Add(d_light);
        }

        /// <summary>
        /// Create a View for a area by combing points on PLOT pipe
        /// </summary>
        /// <param name="mainViewPort"></param>
        /// <param name="cOOR_TBLs"></param>
        public static void CameraResetforCursorPosition(HelixViewport3D mainViewPort, List<CII_COOR_TBL> cOOR_TBLs)
        {
            // Get Cursor Position
            mainViewPort.CalculateCursorPosition = true;
            // CursorPosition is read only after CalculateCursorPosition is enabled, and it may be
            // null when nothing is under the cursor, in which case the camera stays unchanged.
            var cursorPosition = mainViewPort.CursorPosition;

            if(cursorPosition != null)
            {
                var normalDir = mainViewPort.Camera.UpDirection;
                var lookDir = mainViewPort.Camera.LookDirection;
                lookDir.Normalize();

                // normal dirs and the move distance
                double v_lx = cOOR_TBLs.Max(r => r.COOR_X) - cOOR_TBLs.Min(r => r.COOR_X);
                // The coordinate extents come from LINQ Max and Min, which throw on an empty list.
                double v_ly = cOOR_TBLs.Max(r => r.COOR_Y) - cOOR_TBLs.Min(r => r.COOR_Y);
                double v_lz = cOOR_TBLs.Max(r => r.COOR_Z) - cOOR_TBLs.Min(r => r.COOR_Z);
                double gps = EL_PRITERO.GPS;
                // For extents of 10, 20 and 5 with a non-inch unit, amp = GPS * max(1e5, 20) = GPS
                // * 1e5, so the unit-based floor dominates small models.
                var amp = gps * Math.Max(
                    (UNIT_L == Unit_Ls.inch ? 3937.00787401574803149606 : 1e+5),
                    Math.Max(Math.Max(v_lx, v_ly), v_lz));

                //setup camera
                var c1 = Point3D.Add(cursorPosition.Value, Vector3D.Multiply(-amp, lookDir));
                // The look vector runs from the new camera position to the cursor, with length
                // amp, so the view stays aimed exactly at that point.
                lookDir = (Vector3D)Point3D.Subtract(cursorPosition.Value, c1);
                mainViewPort.SetView(c1, lookDir, normalDir, 100);

                // setup point of view for rotation axis
                mainViewPort.CameraController.CameraTarget = cursorPosition.Value;

            }        
        }

        public static void CameraResetforCursorPosition(HelixViewport3D mainViewPort)
        {
            // Get Cursor Position
            mainViewPort.CalculateCursorPosition = true;
            var cursorPosition = mainViewPort.CursorPosition;

            if (cursorPosition != null)
            {
                var normalDir = mainViewPort.Camera.UpDirection;
                var lookDir = mainViewPort.Camera.LookDirection;
                lookDir.Normalize();

                // normal dirs and the move distance
                double gps = EL_PRITERO.GPS;
                // This overload has no coordinates, so it uses only a fixed unit-dependent
                // distance.
                var amp = gps * (UNIT_L == Unit_Ls.inch ? 39370.078740157485 : 1e6);

                //setup camera
                var c1 = Point3D.Add(cursorPosition.Value, Vector3D.Multiply(-amp, lookDir));
                lookDir = (Vector3D)Point3D.Subtract(cursorPosition.Value, c1);
                mainViewPort.SetView(c1, lookDir, normalDir, 100);

                // setup point of view for rotation axis
                mainViewPort.CameraController.CameraTarget = cursorPosition.Value;

            }
        }









        #endregion

        #region PART II: ELEMENTS


        public static void Create_Elements3D_sGenM(SPDF sPDF, bool isLatest, bool isStressed, int showCase)
        {
            // A null SPDF or a null sGenM makes the call return without doing anything.
            if(sPDF == null) return;
            if(sPDF.sGenM == null) return;
            Create_Elements3D_sGenM(sPDF, isLatest, isStressed, showCase, EL_PRITERO.UNIT_L, null,null);
        }




        #endregion
    }


}
