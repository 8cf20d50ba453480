/*
 * Holds an in-memory structural model: nodes, members, shells, loads and per-member orientation
 * data keyed by integer ids, along with unit, design-standard and file-path settings. Rotation and
 * translation state, with a reference node and its coordinates, sits beside the geometry. The
 * static IsNodesToBeSwapped chooses member end order from a north-direction string.
 */
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        public string NorthDir { get; set; } = "-X";

        public string FilePath { get; set; } = "";
        /// <summary>
        /// FileName keeps the extension and FileName2 drops it; both return an empty string while
        /// FilePath is empty.
        /// </summary>
        public string FileName => System.IO.Path.GetFileName(FilePath);
        public string FileName2 => System.IO.Path.GetFileNameWithoutExtension(FilePath);
        /// <summary>
        /// Static, so the flag is shared by every model instance.
        /// </summary>
        public static bool IsTobeSaved { get; set; }
        public List<SteelNode> Nodes { get; } = new List<SteelNode>();
        public List<SteelMember3D> Members { get; } = new List<SteelMember3D>();

        public MemberStandards MemberStandard { get; set; } = MemberStandards.Canadian;

        public List<STAADShell> Shells { get; } = new List<STAADShell>();
        public Unit_Ls Unit_L { get; set; } = Unit_Ls.m;
        public ForceUnits Unit_F { get; set; } = ForceUnits.kN_3;

        public List<STAAD_SOURCE_TBL> STAAD_SOURCE_TBLs { get; } = new List<STAAD_SOURCE_TBL>();

        public Dictionary<int, string> MemberBetaFlags { get; } = new Dictionary<int, string>();
        public Dictionary<int, (double refX, double refY, double refZ)> MemberRefVector { get; } = new Dictionary<int, (double refX, double refY, double refZ)>();
        public Dictionary<int, int> MemberRefJoints { get; } = new Dictionary<int, int>();

        public bool IsFromSTAAD { get; set; } = false;
        public double RotatedAngle { get; set; } = 0;
        /// <summary>
        /// Any nonzero angle counts, negative ones included.
        /// </summary>
        public bool IsRotated => RotatedAngle != 0;

        public bool IsTranslated { get; set; } = false;
        public int TranslateOption { get; set; } = -1;
        public SteelNode RefNode { get; set; }
        public double RefNode_X { get; set; }
        public double RefNode_Y { get; set; }
        public double RefNode_Z { get; set; }

        public List<SteelLoad3D> SteelLoad3Ds { get; set; } = new List<SteelLoad3D>();

        public STAADModel(bool isFromSTAAD)
        {
            IsFromSTAAD = isFromSTAAD;
        }

        /// <summary>
        /// With "-Z" the X component decides first: swap when it is negative, or when it is exactly
        /// zero and Z is positive. Every other string decides on Z first, then X. For example, with
        /// "-X", node1 (0,0,0) and node2 (0,0,5) give Z = 1, so the result is true. A purely
        /// vertical member, with X and Z both zero, is never swapped.
        /// </summary>
        public static bool IsNodesToBeSwapped(string northDir, SteelNode node1, SteelNode node2)
        {
            Vector3D vec = new Vector3D(node2.CoordPoint.X - node1.CoordPoint.X, node2.CoordPoint.Y - node1.CoordPoint.Y, node2.CoordPoint.Z - node1.CoordPoint.Z);
            vec.Normalize();
            if (northDir == "-Z")
            {
                if (vec.X < 0) return true;
                if (vec.X == 0)
                {
                    if (vec.Z > 0) return true;
                }
            }
            else
            {
                if (vec.Z > 0) return true;
                if (vec.Z == 0)
                {
                    if (vec.X > 0) return true;
                }
            }
            return false;
        }
    }
}
