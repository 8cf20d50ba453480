using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Media;

namespace RalleTro.Tools
{
    /// <summary>
    /// Displacement markers for one node in one file. Meshes, labels and leader lines are shown or
    /// hidden together.
    /// </summary>
    public class DISPL_3D
    {
        public int FILE_ID { get; set; }
        public int NODE { get; set; }
        public List<MeshElement3D> V3Ds;
        public List<RalleTro.Extensions.TextVisual3D_JS> T_V3Ds;

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            // V3Ds and T_V3Ds have no initializer, so both must be assigned before this setter
            // runs. A null LeaderLine is skipped.
            set
            {
                isVisible = value;
                foreach (var item in V3Ds)
                {
                    item.Visible = isVisible;
                }
                foreach (var item in T_V3Ds)
                {
                    item.IsVisible = isVisible;
                    if (item.LeaderLine != null)
                    {
                        item.LeaderLine.Visible = isVisible;
                    }
                }
            }
        }

        public static Brush DBackground = null;
        public static Brush DForeground = Brushes.Orange;
        public static Brush DBorderBrush = null;
    }
}
