/*
 * Computes the axis-aligned box spanning all node coordinates of a model, or null when the model
 * has no nodes.
 */
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.OpenSTAAD {    
    public static class STAADRenderer {
        /// <summary>
        /// Example: nodes (0,0,0) and (4,2,-1) give location (0,0,-1) and size (4,2,1).
        /// </summary>
        private static Rect3D? ComputeBounds(STAADModel staad) {
            if (staad.Nodes.Count == 0) return null;

            double minX = staad.Nodes.Min(r => r.CoordPoint.X);
            double minY = staad.Nodes.Min(r => r.CoordPoint.Y);
            double minZ = staad.Nodes.Min(r => r.CoordPoint.Z);
            double maxX = staad.Nodes.Max(r => r.CoordPoint.X);
            double maxY = staad.Nodes.Max(r => r.CoordPoint.Y);
            double maxZ = staad.Nodes.Max(r => r.CoordPoint.Z);

            return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
        }

    }
}
