using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    /// <summary>
    /// A pipe support in the 3D views, beside EL_PRITERO for the pipe: its node, the element it sits
    /// on, its restraint meshes (V3Ds), its load lines (L3Ds) and its "MAX" load row; selecting it
    /// colours them all.
    /// </summary>
    public class SUPP_PRITERO
    {
        /// <summary>
        /// Colour of a selected support and of its load lines.
        /// </summary>
        public static Brush SColor = Brushes.Yellow;
        public static Color SLColor = Colors.Yellow;


        /// <summary>
        /// Transparency (percent) of supports drawn see-through (anchors).
        /// </summary>
        public double Transparency = 50;

        /// <summary>
        /// Colour a review gives the support instead of its meshes' own; null for none.
        /// </summary>
        public Brush RColor;

        public Point3D PT0 { get; set; }
        public CII_EL_TBL EL_TBL { get; set; }
        public LOADS_TBL LOADS_TBL_MAX { get; set; }
        public bool IsSlopedTOS { get; set; }

        /// <summary>
        /// Colour of the load lines when not selected, and the mesh roundness factor (times 12
        /// divisions); the plot picks them per model.
        /// </summary>
        public Color DLColor = Colors.Magenta;
        public double ThetaDivFactor = 1;

        /// <summary>
        /// The sPDF the support was drawn from, and the node's coordinate row.
        /// </summary>
        public SPDF sPDF;
        public CII_COOR_TBL COOR_TBL { get; set; }

        public bool IsJacketSupport { get; set; }
        public bool IsCNodeAnchor { get; set; }
        public bool IsEquipment { get; set; }

        public int NODE = 0;
        public int CNODE = 0;
        public int REST_ID = 0;

        public List<MeshSupport3D> V3Ds = new List<MeshSupport3D>();
        public List<LinesVisual3D> L3Ds = new List<LinesVisual3D>();
        public SLOADS_3D sLOADS_3D;

        public SUPP_PRITERO()
        {
        }

        public SUPP_PRITERO(Point3D pT0, CII_EL_TBL eL_TBL, bool isSlopedTOS)
            : this(pT0, eL_TBL, null, isSlopedTOS)
        {
        }

        /// <summary>
        /// pT0 is the node's position in the scene; lOADS_TBL_MAX the node's "MAX" load row, or null.
        /// </summary>
        public SUPP_PRITERO(Point3D pT0, CII_EL_TBL eL_TBL, LOADS_TBL lOADS_TBL_MAX, bool isSlopedTOS)
        {
            PT0 = pT0;
            EL_TBL = eL_TBL;
            LOADS_TBL_MAX = lOADS_TBL_MAX;
            IsSlopedTOS = isSlopedTOS;
        }

        public string PSIZE => EL_TBL?.EL_REF_PSIZE;
        public double OD => EL_TBL == null ? 0 : EL_TBL.EL_OD;
        private string nPS;
        /// <summary>
        /// The size shown for the support; the element's nominal size until the plot sets it.
        /// </summary>
        public string NPS { get => nPS ?? PSIZE?.PSize_NPS(); set => nPS = value; }

        /// <summary>
        /// Insulation thickness of the element the support sits on.
        /// </summary>
        public double INSUL_THK => EL_TBL == null ? 0 : EL_TBL.EL_INSULTHK;

        /// <summary>
        /// True when the pipe at the node runs vertically (no horizontal direction).
        /// </summary>
        public bool IsVertical => COOR_TBL != null && COOR_TBL.COOR_VH.Length == 0;

        /// <summary>
        /// The restraint types of the support's meshes.
        /// </summary>
        public List<int> REST_TYPEs => V3Ds.Where(r => r.REST_TYPEs != null).SelectMany(r => r.REST_TYPEs).Distinct().ToList();

        private bool isSelected;
        /// <summary>
        /// Selecting paints the meshes SColor itself (the views tell a selected support by that brush)
        /// and the load lines SLColor; deselecting gives back the review colour or each mesh's own
        /// (see-through for anchors), and DLColor to the lines.
        /// </summary>
        public virtual bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                bool seeThrough = REST_TYPEs.Contains(1);
                foreach (var mv3 in V3Ds)
                {
                    Brush b = isSelected ? SColor : (RColor ?? mv3.DColor);
                    mv3.Fill = !isSelected && seeThrough && b is SolidColorBrush sb ? sb.ApplyTranspancy(Transparency) : b;
                }
                foreach (var lv3 in L3Ds)
                    lv3.Color = isSelected ? SLColor : DLColor;
                if (sLOADS_3D != null)
                    sLOADS_3D.IsSelected = isSelected;
            }
        }

        public int EL_ID => EL_TBL == null ? 0 : EL_TBL.EL_ID;
        public int SEGM_ID => EL_TBL == null ? 0 : EL_TBL.EL_REF_SEGNO;
        /// <summary>
        /// The stress file (EL_REF_FID) and line of the element the support sits on, as EL_PRITERO
        /// gives them for the pipe.
        /// </summary>
        public int FILE_ID => EL_TBL == null ? -1 : EL_TBL.EL_REF_FID;
        public string LINE_NO => EL_TBL?.EL_REF_LINENO == null ? "N/A" : EL_TBL.EL_REF_LINENO.Replace("N/A-N/A", "N/A").Replace('^', '-');
        /// <summary>
        /// The line with its area in front ("area-line"), as EL_PRITERO.LINE_NO_FULL.
        /// </summary>
        public string LINE_NO_FULL
        {
            get
            {
                string area = EL_TBL?.EL_REF_AREA;
                if (LINE_NO == "N/A") return "N/A";
                return string.IsNullOrEmpty(area) || area == "N/A" || area == "_" ? LINE_NO : area + "-" + LINE_NO;
            }
        }
        /// <summary>
        /// The node as the tables show it: "node @cnode" when connected to another node.
        /// </summary>
        public string NODE_S => CNODE > 0 ? string.Format("{0} @{1}", NODE, CNODE) : NODE.ToString();
        /// <summary>
        /// A hanger (restraint type -1000 among the meshes' types).
        /// </summary>
        public bool IsSpring => REST_TYPEs.Contains(-1000);
        /// <summary>
        /// A vertical restraint (Y/+Y, or Z/+Z in a Z-up model) is among the support's types.
        /// </summary>
        public bool IsIncludeYSupp => REST_TYPEs.Any(t => EL_PRITERO.IsZUp ? (t == 4 || t == 15) : (t == 3 || t == 14));
        /// <summary>
        /// The support carries a line up to the structure above it (set by the IFC export's callers).
        /// </summary>
        public bool IswithUppderLine { get; set; }
        /// <summary>
        /// A displaced (hot case) copy made by ReturnDeformedSupports.
        /// </summary>
        public bool IsforHot { get; set; }

        /// <summary>
        /// The texts the IFC export writes into the support's stress property set: types, loads per
        /// case, friction, gap, engineering tag and note; the programs fill them from their tables.
        /// </summary>
        public string StringforTypes { get; set; }
        public string StringforLoads { get; set; }
        public string StringforLoads_HYD { get; set; }
        public string StringforLoads_SUS { get; set; }
        public string StringforLoads_OPE { get; set; }
        public string StringforLoads_WNC { get; set; }
        public string StringforLoads_FV_MAX { get; set; }
        public string StringforLoads_FX_OPE { get; set; }
        public string StringforLoads_FY_OPE { get; set; }
        public string StringforLoads_FZ_OPE { get; set; }
        public string StringforLoads_FY_T { get; set; }
        public string StringforLoads_FZ_T { get; set; }
        public string StringforLoads_FX_T { get; set; }
        public string StringforFriction { get; set; }
        public string StringforGap { get; set; }
        public string StringEngTag { get; set; }
        public string StringNote { get; set; }

        /// <summary>
        /// Adds to sUPP_PRITEROHs a hot copy (IsforHot) of each support, moved by its node's
        /// displacement (DX/DY/DZ_MAX times shapeFactor), as EL_PRITERO.ReturnDeformedPiping does for
        /// the pipe: matched by node alone for one stress file (stressfile_ID given), else by file
        /// and node. Supports without a displacement row are copied in place only when
        /// isIncludeNotDisplaced.
        /// </summary>
        public static void ReturnDeformedSupports(List<SUPP_PRITERO> sUPP_3DMs, List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs, string stressfile_ID,
            double shapeFactor, bool isIncludeNotDisplaced, List<SUPP_PRITERO> sUPP_PRITEROHs)
        {
            bool isPart = stressfile_ID != "";
            foreach (var supp in sUPP_3DMs.Where(r => !r.IsforHot))
            {
                var dis = dISPLACEMENTS_TBLs.FirstOrDefault(r => r.NODE == supp.NODE && (isPart || r.FID == supp.FILE_ID));
                if (dis == null && !isIncludeNotDisplaced) continue;
                var v = dis == null ? new Vector3D() : shapeFactor * new Vector3D(dis.DX_MAX, dis.DY_MAX, dis.DZ_MAX);

                var hot = (SUPP_PRITERO)supp.MemberwiseClone();
                hot.IsforHot = true;
                hot.PT0 = Point3D.Add(supp.PT0, v * EL_PRITERO.GPS);
                if (supp.COOR_TBL != null)
                {
                    hot.COOR_TBL = supp.COOR_TBL.Clone();
                    hot.COOR_TBL.COOR_X += v.X;
                    hot.COOR_TBL.COOR_Y += v.Y;
                    hot.COOR_TBL.COOR_Z += v.Z;
                }
                hot.V3Ds = new List<MeshSupport3D>();
                foreach (var m in supp.V3Ds)
                {
                    var coor = m.COOR_TBL?.Clone();
                    if (coor != null) { coor.COOR_X += v.X; coor.COOR_Y += v.Y; coor.COOR_Z += v.Z; }
                    hot.V3Ds.Add(new MeshSupport3D(m.EL_TBL, coor, m.REST_TYPEs, m.IsDeadEnd, m.IsBendPoint, m.IsEquipment, m.IsHanger, m.SkewedRests, m.IsJacketSupport, m.IsCNode));
                }
                hot.L3Ds = new List<LinesVisual3D>();
                hot.sLOADS_3D = null;
                sUPP_PRITEROHs.Add(hot);
            }
        }

        /// <summary>
        /// The horizontal direction square to the pipe direction v (the lateral one); for a vertical
        /// pipe, the first horizontal axis.
        /// </summary>
        public static Vector3D GetLateralVector(Vector3D v)
        {
            Vector3D lat = EL_PRITERO.IsZUp ? new Vector3D(-v.Y, v.X, 0) : new Vector3D(-v.Z, 0, v.X);
            if (lat.Length < 1e-9) return new Vector3D(1, 0, 0);
            lat.Normalize();
            return lat;
        }
    }
}
