/*
 * Groups the 3D meshes and text labels drawn for one FILE_ID and NODE so they can be shown or
 * hidden together, and holds static default brushes shared by every instance.
 */
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class DISPL_3D
    {
        private bool isVisible = false;
        public int FILE_ID { get; set; }
        public int NODE { get; set; }
        public List<MeshElement3D> V3Ds = new();
        public List<TextVisual3D_JS> T_V3Ds = new();
        /// <summary>
        /// Setting this pushes the value to every mesh, every text label and any non-null leader
        /// line; items added later keep their own visibility until this is set again.
        /// </summary>
        public bool IsVisible 
        { 
            get => isVisible;
            set 
            { 
                isVisible = value; 
                foreach (var V3D in V3Ds) V3D.Visible = isVisible;
                foreach (var T_V3D in T_V3Ds) 
                {
                    T_V3D.IsVisible = isVisible;
                    if (T_V3D.LeaderLine != null) { T_V3D.LeaderLine.Visible = isVisible; }
                }
            }
        }

        public static Brush DBackground = null;
        public static Brush DForeground = Brushes.Orange;
        public static Brush DBorderBrush = null;

    }
}
