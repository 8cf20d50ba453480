/*
 * Models one steel member running between two nodes and turns it into WPF 3D visuals. It gives the
 * member's coordinates in three forms: raw node coordinates, coordinates moved by the CII_COOR_TBL
 * shifts, and display points that are shifted and then multiplied by EL_PRITERO.GPS. Section data
 * is found from the prefix of SecName. UpdateSectionHeight does this for many members at once, and
 * CreateVisual3D does it for one member while building either an extruded mesh or a wireframe,
 * plus a text label. The constructor calls CreateVisual3D only when a section name and both nodes
 * are present. Later property setters such as IsSelected rely on the visuals it made, and all
 * members share the static SColor.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace RalleTro.Steel
{
    /// <summary>
    /// Holds the nodes, section and display state of one member; the geometry and colour properties
    /// are computed again on every read, so they always follow the current nodes and flags.
    /// </summary>
    public class SteelMember3D
    {
        public int ID { get; set; }

        private string name = "";
        /// <summary>
        /// An empty or numeric name is replaced with a label built from the ID current at
        /// assignment, for example value "123" with ID 7 gives "BeamID: 7". This is why the
        /// constructor assigns ID before Name.
        /// </summary>
        public string Name { get => name; set => name = value != "" && !value.IsNumeric() ? value : $"BeamID: {ID}"; }

        public bool IsSecDB { get; set; } = false;
        public SteelNode SteelNode1 { get; set; } = null;
        public SteelNode SteelNode2 { get; set; } = null;
        /// <summary>
        /// Node numbers read as 0 when the matching node is not set.
        /// </summary>
        public int N1 { get => SteelNode1 != null ? SteelNode1.No : 0; }
        public int N2 { get => SteelNode2 != null ? SteelNode2.No : 0; }
        public string SecName { get; set; } = "";
        public double SecHeight { get; set; } = 0;
        private double betaDeg = 0;
        public double BetaDeg { get => betaDeg; set 
            {
                betaDeg = value;
            } }
        public BeamTypes BeamType { get; set; } = BeamTypes.TBD;
        /// <summary>
        /// The North/East properties compare against exactly "-X"; any other string takes the
        /// alternative axis mapping.
        /// </summary>
        public string NorthDir { get; set; } = "-X";
        private bool isSTAAD = false;
        public bool IsForRef { get; set; } = false;
        public bool IsTransparent { get; set; } = true;
        public Color DLColor { get; set; } = Colors.LightPink;
        private bool isSelected = false;
        /// <summary>
        /// The setter writes V3D.Fill, so V3D must already exist; members drawn as reference wires
        /// only get L3D. Selecting uses the shared static SColor, and deselecting recomputes DColor
        /// from the current flags and status.
        /// </summary>
        public bool IsSelected { get => isSelected; set { isSelected = value; if (isSelected) V3D.Fill = SColor; else V3D.Fill = DColor; } }
        public MeshGeometryVisual3D V3D { get; set; }
        public LinesVisual3D L3D { get; set; }
        public TextVisual3D T_V3D { get; set; }


        /// <summary>
        /// With "-X", North is -X and East is -Z; otherwise North is -Z and East is +X. For a node
        /// at (10, 0, 5): "-X" gives North -10 and East -5; the other mapping gives North -5 and
        /// East 10. Unlike X1..Z2, these properties do not check for a null node.
        /// </summary>
        public double North1 { get => NorthDir == "-X" ? -SteelNode1.CoordPoint.X : -SteelNode1.CoordPoint.Z; }
        public double North2 { get => NorthDir == "-X" ? -SteelNode2.CoordPoint.X : -SteelNode2.CoordPoint.Z; }
        public double East1
        {
            get => NorthDir == "-X" ? -SteelNode1.CoordPoint.Z : SteelNode1.CoordPoint.X;
        }
        public double East2
        {
            get => NorthDir == "-X" ? -SteelNode2.CoordPoint.Z : SteelNode2.CoordPoint.X;
        }
        public double Elev1 { get => SteelNode1.CoordPoint.Y; }
        public double Elev2 { get => SteelNode2.CoordPoint.Y; }
        /// <summary>
        /// Display point: each raw coordinate is shifted first and then scaled, so X = 2, Shift_X =
        /// 3 and GPS = 0.5 give 2.5. PT2 uses the same formula for node 2.
        /// </summary>
        public Point3D PT1 { get {
                return new Point3D((SteelNode1.CoordPoint.X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, (SteelNode1.CoordPoint.Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (SteelNode1.CoordPoint.Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS); } }
        public Point3D PT2
        {
            get
            {
                return new Point3D((SteelNode2.CoordPoint.X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, (SteelNode2.CoordPoint.Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (SteelNode2.CoordPoint.Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);
            }
        }
        public bool IsSTAAD { get => isSTAAD; set 
            {
                isSTAAD = value; } }
        /// <summary>
        /// STAAD members are light blue when their status is STAADOnly and beige otherwise. Other
        /// members are light gray when Normal and orange otherwise, with the transparency helper
        /// applied at 50 when IsTransparent is set.
        /// </summary>
        public Brush DColor {
            get {
                if (IsSTAAD)
                {
                    if (this.BeamStatus == BeamStatuses.STAADOnly)
                        return Brushes.LightBlue;
                    else
                        return Brushes.Beige;
                }
                else
                {
                    if (this.BeamStatus == BeamStatuses.Normal)
                        return this.IsTransparent ? Brushes.LightGray.ApplyTranspancy(50) : Brushes.LightGray;
                    else
                        return this.IsTransparent ? Brushes.Orange.ApplyTranspancy(50) : Brushes.Orange;
                }
            }
        }
        /// <summary>
        /// A new material is built from DColor on every read, so it reflects the flags and status
        /// at the time of the call.
        /// </summary>
        public System.Windows.Media.Media3D.Material MatBeam { get => MaterialHelper.CreateMaterial(DColor, 100, 255, true); }

        /// <summary>
        /// For transverse and longitudinal beams Elev1 is treated as mid-depth: Elev1 100 with
        /// SecHeight 10 gives BOS 95 and TOS 105. Other types return Elev1 unchanged. Only node 1's
        /// elevation is used, and SecHeight must already be set by UpdateSectionHeight or
        /// CreateVisual3D.
        /// </summary>
        public double BOS_EL { get { if ((this.BeamType == BeamTypes.TransBeam || this.BeamType == BeamTypes.LongiBeam)) return Elev1 - 0.5 * SecHeight; else return Elev1; } }
        public double TOS_EL { get { if ((this.BeamType == BeamTypes.TransBeam || this.BeamType == BeamTypes.LongiBeam)) return Elev1 + 0.5 * SecHeight; else return Elev1; } }
        /// <summary>
        /// Adds Shift_Y so the value is in the same shifted frame as Y91/Y92, without the GPS
        /// scaling.
        /// </summary>
        public double BOS_EL9 { get { return BOS_EL + CII_COOR_TBL.Shift_Y; } }

        

        public bool IsHoriBeam { get => this.BeamType == BeamTypes.TransBeam || this.BeamType == BeamTypes.LongiBeam; }
        /// <summary>
        /// X1..Z2 are raw node coordinates, falling back to 0 when a node is missing.
        /// </summary>
        public double X1 { get => SteelNode1!=null? SteelNode1.CoordPoint.X : 0; }
        public double Y1 { get => SteelNode1 != null ? SteelNode1.CoordPoint.Y : 0; }
        public double Z1 { get => SteelNode1 != null ? SteelNode1.CoordPoint.Z : 0; }
        public double X2 { get => SteelNode2 != null ? SteelNode2.CoordPoint.X : 0; }
        public double Y2 { get => SteelNode2 != null ? SteelNode2.CoordPoint.Y : 0; }
        public double Z2 { get => SteelNode2 != null ? SteelNode2.CoordPoint.Z : 0; }
        /// <summary>
        /// X91..Z92 add the CII_COOR_TBL shifts but, unlike PT1/PT2, do not multiply by GPS.
        /// </summary>
        public double X91 { get => SteelNode1 != null ? SteelNode1.CoordPoint.X + CII_COOR_TBL.Shift_X : 0; }
        public double Y91 { get => SteelNode1 != null ? SteelNode1.CoordPoint.Y + CII_COOR_TBL.Shift_Y: 0; }
        public double Z91 { get => SteelNode1 != null ? SteelNode1.CoordPoint.Z + CII_COOR_TBL.Shift_Z: 0; }
        public double X92 { get => SteelNode2 != null ? SteelNode2.CoordPoint.X + CII_COOR_TBL.Shift_X: 0; }
        public double Y92 { get => SteelNode2 != null ? SteelNode2.CoordPoint.Y + CII_COOR_TBL.Shift_Y: 0; }
        public double Z92 { get => SteelNode2 != null ? SteelNode2.CoordPoint.Z + CII_COOR_TBL.Shift_Z: 0; }
        /// <summary>
        /// Unit vector from node 1 to node 2; both nodes are required. When the nodes coincide,
        /// Normalize divides by a zero length and the components become NaN.
        /// </summary>
        public Vector3D VDir { get { var V = Point3D.Subtract(SteelNode2.CoordPoint, SteelNode1.CoordPoint); V.Normalize(); return V; } }
        public double Length { get => Point3D.Subtract(SteelNode2.CoordPoint, SteelNode1.CoordPoint).Length; }

        

        public int LoadCount { get; set; } = 0;

        public bool IsWT { get; set; } = false;
        public string TOSLevelName { get; set; } = "";

        public BeamStatuses BeamStatus { get; set; } = BeamStatuses.Normal;

         /// <summary>
         /// Built from raw, unshifted coordinates on every read. It passes the global
         /// EL_PRITERO.NorthDir rather than this member's NorthDir, and the same unit-dependent
         /// value (100 for inch, 4 otherwise) for both offset arguments.
         /// </summary>
         public Tools.VBOX VBox { get { var P1 = new Point3D(this.X1, this.Y1, this.Z1); var P2 = new Point3D(this.X2, this.Y2, this.Z2);
                double offL1 = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 100 : 4;
                double offL2 = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 100 : 4;
                return new VBOX(EL_PRITERO.NorthDir, true, P1, P2, offL1, offL2);
            } }
        

        public OpenSTAAD.MemberStandards MemberStandard { get; set; } = OpenSTAAD.MemberStandards.Canadian;

        /// <summary>
        /// The order of assignment matters. ID comes before Name for the fallback label, and the
        /// display flags come before CreateVisual3D because DColor reads them. BeamStatus is still
        /// Normal when the visual is built. Without a section name or either node, no visuals are
        /// created and MemberStandard stays Canadian.
        /// </summary>
        public SteelMember3D(string northDir, int id, string name, string size, SteelNode steelNode1, SteelNode steelNode2, BeamTypes beamType, double betaDeg, bool isforRef, bool isSTAAD, bool isTransparent)
        {
            this.NorthDir = northDir;
            this.ID = id;
             this.Name = name;
             this.SecName = size;
             this.SteelNode1 = steelNode1;
             this.SteelNode2 = steelNode2;
             this.BeamType = beamType;
            this.IsSTAAD = isSTAAD;
            this.IsForRef = isforRef;
            this.IsTransparent = isTransparent;
            // Columns keep the given angle; every other type stores it negated, so 30 becomes -30.
            if (this.BeamType == BeamTypes.Column)
                this.BetaDeg = betaDeg;
            else
                this.BetaDeg = -betaDeg;
            if (this.SecName != "" && this.SteelNode1 != null && this.SteelNode2 != null)
            {
                // This initial value is always overwritten through the out parameter.
                OpenSTAAD.MemberStandards memberStandard = OpenSTAAD.MemberStandards.Canadian;
                CreateVisual3D(out memberStandard);
                this.MemberStandard = memberStandard;
            }
        }
        /// <summary>
        /// Builds a bare member with no nodes or visuals; Name is not assigned, so it stays empty
        /// here.
        /// </summary>
        public SteelMember3D(string northDir, int id, bool isSTAAD)
        {
            this.NorthDir = northDir;
            this.ID = id;
            this.IsSTAAD = isSTAAD;
        }
        
        /// <summary>
        /// Groups the members by SecName so each distinct name is looked up once, then copies the
        /// result to every member with that name. Prefix order matters: C excludes CT, HSS is
        /// tested before H, and CT falls through to the H branch. A name matching no prefix leaves
        /// its members untouched.
        /// </summary>
        public static void UpdateSectionHeight(List<SteelMember3D> steelMember3Ds)
        {
            foreach (var gr in steelMember3Ds.GroupBy(r => r.SecName).Select(gr => new {  SecName = gr.Key }).ToList())
            {
                if (gr.SecName.StartsWith("W"))
                {
                    var S = SteelSectionW.Lookup(gr.SecName, out bool isInDB);
                    foreach (var beams in steelMember3Ds.Where(r=>r.SecName== gr.SecName))
                    {
                        // IsSecDB is recorded even when the lookup returned null; height and
                        // standard change only when a section was found.
                        beams.IsSecDB = isInDB;
                        if (S != null)
                        {
                            // Depth is converted to millimetres (×25.4 when the section is stored
                            // in inches), then to inches (×1/25.4) unless the project length unit
                            // is mm. For d = 12 stored in inches this gives 304.8 in an mm project
                            // and about 12 otherwise.
                            beams.SecHeight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                            beams.MemberStandard = S.MemberStandard;
                        }
                    }
                }
                else if (gr.SecName.StartsWith("C") && !gr.SecName.StartsWith("CT"))
                {
                    var S = SteelSectionC.Lookup(gr.SecName, out bool isInDB);
                    foreach (var beams in steelMember3Ds.Where(r => r.SecName == gr.SecName))
                    {
                        beams.IsSecDB = isInDB;
                        if (S != null)
                        {
                            beams.SecHeight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                            beams.MemberStandard = S.MemberStandard;
                        }
                    }
                }
                else if (gr.SecName.StartsWith("L"))
                {
                    var S = SteelSectionL.Lookup(gr.SecName, out bool isInDB);
                    foreach (var beams in steelMember3Ds.Where(r => r.SecName == gr.SecName))
                    {
                        beams.IsSecDB = isInDB;
                        if (S != null)
                        {
                            // Angles use leg a as their height.
                            beams.SecHeight = S.a * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                            beams.MemberStandard = S.MemberStandard;
                        }
                    }
                }
                else if (gr.SecName.StartsWith("HSS"))
                {
                    var S = SteelSectionHSS.Lookup(gr.SecName, out bool isInDB);
                    foreach (var beams in steelMember3Ds.Where(r => r.SecName == gr.SecName))
                    {
                        beams.IsSecDB = isInDB;
                        if (S != null)
                        {
                            // HSS sections use H as their height.
                            beams.SecHeight = S.H * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                            beams.MemberStandard = S.MemberStandard;
                        }
                    }
                }
                else if (gr.SecName.StartsWith("H") || gr.SecName.StartsWith("T") || gr.SecName.StartsWith("CT") || gr.SecName.StartsWith("BH") )
                {
                    var SS = gr.SecName;
                    // T and CT names are looked up as their parent H section, and the resulting
                    // depth is halved further down.
                    bool isWT = (gr.SecName.StartsWith("T") || gr.SecName.StartsWith("CT"));
                    bool isInDB = false;
                    if (isWT)
                    {
                        if (gr.SecName.StartsWith("T"))
                        {
                            // Replace changes every 'T' in the name, not only the leading one, so
                            // "T200X100" becomes "H200X100".
                            SS = SS.Replace("T", "H");
                        }
                        else
                        {
                            // The number between "CT" and "X" is doubled to name the parent
                            // section: "CT150X..." becomes "H300X...". If that text is empty or
                            // not numeric, the CT name is looked up unchanged.
                            var strD = SS.EXTBETWEEN("CT", "X");
                            if (strD != "")
                                if (strD.IsNumeric())
                                    SS = SS.Replace("CT" + strD, $"H{strD.ToInt32() * 2}");
                        }
                    }    
                    var S = SteelSectionH.Lookup(SS, out isInDB);
                    foreach (var beams in steelMember3Ds.Where(r => r.SecName == gr.SecName))
                    {
                        beams.IsSecDB = isInDB;
                        if (S != null)
                        {
                            // The isWT factor halves the parent depth for tee sections.
                            beams.SecHeight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * (isWT?0.5:1);
                            beams.MemberStandard = S.MemberStandard;
                        }
                    }
                }
                else if (gr.SecName.StartsWith("PRIS") )
                {
                    // PRIS names need no lookup: they always count as in the database and keep
                    // their current MemberStandard.
                    foreach (var beams in steelMember3Ds.Where(r => r.SecName == gr.SecName))
                    {
                        beams.IsSecDB = true;
                        var strD = gr.SecName.EXTBETWEEN("PRIS", "X");
                        // The number between "PRIS" and "X" is used as-is, without unit
                        // conversion; if it is not numeric the height falls back to 200 for inch
                        // projects and 8 otherwise.
                        if (strD.IsNumeric()) beams.SecHeight = strD.ToDouble(); else beams.SecHeight = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 200 : 8;
                    }
                }
            }
        }
        /// <summary>
        /// One brush shared by all members; reassigning it changes the colour of every later
        /// selection.
        /// </summary>
        public static System.Windows.Media.Brush SColor = System.Windows.Media.Brushes.Yellow;
        

        /// <summary>
        /// Uses the same prefix dispatch as UpdateSectionHeight. It computes hight (section depth
        /// in project units), length (a cross-section size already scaled by GPS, used only to
        /// offset the label) and outline2D (the section polygon). It then chooses between wires and
        /// a mesh and adds a label when the type allows one.
        /// </summary>
        public void CreateVisual3D(out OpenSTAAD.MemberStandards memberStandard)
        {
            double length = 0;
            double hight = 0;
            List<Point> outline2D = null;
            MeshGeometry3D meshGeometry3D = null;
            // Stays Canadian whenever no section is found.
            memberStandard = OpenSTAAD.MemberStandards.Canadian;
            if (this.SecName.StartsWith("W"))
            {
                var S = SteelSectionW.Lookup(this.SecName, out bool isInDB);
                this.IsSecDB = isInDB;
                if (S != null)
                {
                    hight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                    // For W sections IsWT halves the height and is also passed to ReturnPoly.
                    if (this.IsWT)
                        hight *= 0.5;
                    // The larger of depth and flange width, converted to project units and then
                    // multiplied by GPS so it matches the scale of PT1/PT2.
                    length = Math.Max(S.d, S.bf) * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                    outline2D = S.ReturnPoly(this.BetaDeg, this.IsWT, this.IsForRef, this.BeamStatus );
                    memberStandard = S.MemberStandard;
                }
            }
            else if (this.SecName.StartsWith("C") && !this.SecName.StartsWith("CT"))
            {
                var S = SteelSectionC.Lookup(this.SecName, out bool isInDB);
                this.IsSecDB = isInDB;
                if (S != null)
                {
                    hight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                    length = Math.Max(S.d, S.bf) * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                    outline2D = S.ReturnPoly(this.BetaDeg, this.IsForRef, this.BeamStatus);
                    memberStandard = S.MemberStandard;
                }
            }
            else if (this.SecName.StartsWith("L"))
            {
                var S = SteelSectionL.Lookup(this.SecName, out bool isInDB);
                this.IsSecDB = isInDB;
                if (S != null)
                {
                    hight = S.a * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                    length = Math.Max(S.a, S.b) * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                    outline2D = S.ReturnPoly(this.BetaDeg, this.IsForRef, this.BeamStatus);
                    memberStandard = S.MemberStandard;
                }
            }
            else if (this.SecName.StartsWith("HSS"))
            {
                var S = SteelSectionHSS.Lookup(this.SecName, out bool isInDB);
                this.IsSecDB = isInDB;
                if (S != null)
                {
                    hight = S.H * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                    // HSS length uses H only.
                    length = S.H * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                    outline2D = S.ReturnPoly(this.BetaDeg, this.IsForRef, this.BeamStatus);
                    memberStandard = S.MemberStandard;
                }
            }
            else if (this.SecName.StartsWith("H") || this.SecName.StartsWith("T") || this.SecName.StartsWith("CT") || this.SecName.StartsWith("BH"))
            {
                var SS = this.SecName;
                bool isWT = (this.SecName.StartsWith("T") || this.SecName.StartsWith("CT"));
                bool isInDB = false;
                if (isWT)
                {
                    if (this.SecName.StartsWith("T"))
                    {
                        SS = SS.Replace("T", "H");
                    }
                    else
                    {
                        var strD = SS.EXTBETWEEN("CT", "X");
                        if (strD != "")
                            if (strD.IsNumeric())
                                SS = SS.Replace("CT" + strD, $"H{strD.ToInt32() * 2}");
                    }
                }
                var S = SteelSectionH.Lookup(SS, out isInDB);
                this.IsSecDB = isInDB;
                if (S != null)
                {
                    hight = S.d * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * (isWT ? 0.5 : 1);
                    // H-family length uses the flange width only.
                    length = S.bf * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                    outline2D = S.ReturnPoly(this.BetaDeg, isWT, this.IsForRef, this.BeamStatus);
                    memberStandard = S.MemberStandard;
                }
            } else if (this.SecName.StartsWith("PRIS"))
            {
                this.IsSecDB = true;
                var strD = this.SecName.EXTBETWEEN("PRIS", "X");
                // "PRIS10X20" gives hight 10 and length 20. Both are passed to ReturnPolyPris raw;
                // unlike the other branches, length is not multiplied by GPS here.
                if (strD.IsNumeric()) hight = strD.ToDouble(); else hight = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 200 : 8);
                strD = this.SecName.EXTAFTER("X");
                if (strD.IsNumeric()) length = strD.ToDouble(); else length = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 200 : 8);
                outline2D = SteelSectionHSS.ReturnPolyPris(this.BetaDeg, this.IsForRef, this.BeamStatus, hight, length);

            }
            // Reached when no prefix matched or the lookup returned null. It draws a fixed HSS
            // section instead, marks IsSecDB false and leaves memberStandard Canadian. Here hight
            // takes S.H without unit conversion, and the code assumes this lookup succeeds.
            if (outline2D == null)
            {
                var S = SteelSectionHSS.Lookup("HSST152X152X6.4", out bool isInDB);
                hight = S.H;
                length = S.H * (S.unit_Ls == Unit_Ls.mm ? 1 : 25.4) * (RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * RalleTro.Tools.EL_PRITERO.GPS;
                outline2D = S.ReturnPoly(this.BetaDeg, this.IsForRef, this.BeamStatus);
                this.IsSecDB = false;
            }

            // Reference members with Normal status become thin wires in DLColor. This branch
            // creates no V3D and does not assign SecHeight.
            if (this.IsForRef && this.BeamStatus == BeamStatuses.Normal)
            {
                var L3D = BuildWires(PT1, PT2, outline2D, this.DLColor, 0.15, new Vector3D(0, 1, 0));
                this.L3D = L3D; 

            } else
            {
                // Extrudes the outline from PT1 to PT2 with world Y as the up reference. Freeze
                // makes the mesh immutable, so it cannot be edited later.
                meshGeometry3D = SteelExtruder.CreatePrismaticBeamMesh(outline2D, PT1, PT2, new Vector3D(0, 1, 0), 12);
                meshGeometry3D.Freeze();
                // Overwrites any SecHeight set earlier by UpdateSectionHeight.
                this.SecHeight = hight;
                V3D = new HelixToolkit.Wpf.MeshGeometryVisual3D { MeshGeometry = meshGeometry3D, Material = MatBeam, BackMaterial = MatBeam };
            }
            
            // Labels go only on non-reference members whose type is known and is not bracing. The
            // text comes from the name field, which the Name setter has already given a fallback.
            if (!this.IsForRef && this.BeamType != BeamTypes.TBD && this.BeamType != BeamTypes.Bracing)
            {
                var TV3D = new TextVisual3D
                {
                    // The 3D world height of the text (height of letters)
                    Height = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 300 : 12) * EL_PRITERO.GPS,
                    // The text
                    Text = name,
                    // the text color - try also setting the background of TextVisual3D to something other than Transparent
                    Foreground = new SolidColorBrush(Colors.Black),
                };
                // Column labels sit at mid-height, offset from PT1 by 0.6×length in direction (sin
                // β, 0, cos β) using the stored angle. For β = 0 the offset is along +Z with up
                // (-1, 0, 0), and the text runs vertically.
                if (this.BeamType == BeamTypes.Column)
                {
                    TV3D.Position = new Point3D(PT1.X, 0.5 * (PT1.Y + PT2.Y), PT1.Z) + 0.6 * length * new Vector3D(Math.Sin(betaDeg * Math.PI / 180), 0, Math.Cos(betaDeg * Math.PI / 180));
                    TV3D.TextDirection = new Vector3D(0, 1.0, 0); // this is the direction the text rotates towards, relative to world up)
                    TV3D.UpDirection = new Vector3D(-Math.Cos(betaDeg * Math.PI / 180), 0, Math.Sin(betaDeg * Math.PI / 180));
                }
                else
                {
                    // Beam labels sit above the midpoint by 0.6×length. The text runs along the
                    // member and is reversed when the direction is almost exactly -X, so such
                    // members read toward +X. Up is world Y crossed with that direction, which is
                    // horizontal and perpendicular to the member.
                    TV3D.Position = new Point3D(0.5 * (PT1.X + PT2.X), PT1.Y + 0.6 * length, 0.5 * (PT1.Z + PT2.Z));
                    var vectorDir = Point3D.Subtract(PT2, PT1); vectorDir.Normalize(); if (vectorDir.X < -0.99) vectorDir.Negate();
                    TV3D.TextDirection = vectorDir; // this is the direction the text rotates towards, relative to world up)
                    TV3D.UpDirection = Vector3D.CrossProduct(new Vector3D(0, 1, 0), TV3D.TextDirection); ;
                    TV3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                }
                
                this.T_V3D = TV3D;
            }

        }
        /// <summary>
        /// Endpoints in display space, shifted and scaled like PT1/PT2.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<Point3D> GetCenterline() =>
      new System.Collections.Generic.List<Point3D> { PT1, PT2 };

        // Convert a filled MeshGeometry3D (triangles) into edge lines,
        // optionally keeping only the outline (boundary) edges.
        public MeshGeometry3D GetWires(MeshGeometry3D mesh, bool boundaryOnly = false)
        {
            // Produces segment pairs in Positions with no triangle indices, so the result
            // describes lines and not a fillable surface.
            var indices = mesh.TriangleIndices;
            var positions = mesh.Positions;

            // key = (minIndex, maxIndex) -> count of triangles using this edge
            var edges = new Dictionary<(int a, int b), int>();
            // Stores each edge with its smaller index first, so both windings count as one edge.
            // For triangles (0,1,2) and (2,1,3), edge (1,2) counts 2 and is interior; the other
            // four edges count 1 and form the boundary.
            void AddEdge(int i0, int i1)
            {
                var key = (i0 < i1) ? (i0, i1) : (i1, i0);
                edges.TryGetValue(key, out var c);
                edges[key] = c + 1;
            }

            // Reads indices in groups of three, so the index count is expected to be a multiple of
            // 3.
            for (int t = 0; t < indices.Count; t += 3)
            {
                int ia = indices[t], ib = indices[t + 1], ic = indices[t + 2];

                AddEdge(ia, ib);
                AddEdge(ib, ic);
                AddEdge(ic, ia);
            }

            var line = new MeshGeometry3D();
            // each pair of points in Positions forms one edge
            foreach (var kv in edges)
            {
                // A boundary edge belongs to exactly one triangle.
                bool isBoundary = (kv.Value == 1);
                if (boundaryOnly && !isBoundary) continue;

                var (i, j) = kv.Key;
                line.Positions.Add(positions[i]);
                line.Positions.Add(positions[j]);
            }
            return line;
        }

        
        /// <summary>
        /// Works in raw coordinates. Horizontal beams are measured at top-of-steel for both ends;
        /// with isHoriOnly every point is flattened to Y = 0, giving a plan distance.
        /// </summary>
        public double DistancefromPoint(Point3D nodepoint, bool isHoriOnly = false)
        {
            var P1 = new Point3D(this.X1, isHoriOnly ? 0 : IsHoriBeam ? TOS_EL : Y1, this.Z1);
            var P2 = new Point3D(this.X2, isHoriOnly ? 0 : IsHoriBeam ? TOS_EL : Y2, this.Z2);
            var NodePT= isHoriOnly? new Point3D(nodepoint.X, 0, nodepoint.Z) : nodepoint;
            return VBOX.DistancePointToSegment(NodePT, P1, P2);
        }

        /// <summary>
        /// Swapping the nodes reverses the member, so the angle is negated and each load on this
        /// beam is re-measured from the other end: Length 10 with distance 3 becomes 7. The visuals
        /// are not rebuilt here.
        /// </summary>
        public void SwapDirection(List<SteelLoad3D> steelLoad3Ds)
        { 
            var node = this.SteelNode1;
            SteelNode1 = SteelNode2;
            SteelNode2 = node;
            BetaDeg = -BetaDeg;
            foreach (var L in steelLoad3Ds.Where(r=>r.BeamID == ID))
            {
                L.DisPipeFromColumn = Length - L.DisPipeFromColumn;
                L.DisSuppFromColumn = Length - L.DisSuppFromColumn;
            }
        }
        /// <summary>
        /// Looks at three points of this member's VBox: A, B and their midpoint. Each must lie
        /// within the unit-dependent limit of some nearly parallel member (|dot| &gt; 0.95, within
        /// about 18°), but the three may be matched by different members. Each Count runs its whole
        /// query.
        /// </summary>
        public bool IsOverwrappedSteelMembersWith(List<SteelMember3D> _steelMember3Ds)
        {
            double lenLimit1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 100 : 4);
            var list1 = _steelMember3Ds.Where(r => (Vector3D.DotProduct(r.VDir, this.VDir)).Abs() > 0.95 && VBOX.DistancePointToSegment(this.VBox.CoordPointA, r.VBox.CoordPointA, r.VBox.CoordPointB) < lenLimit1);
            var list2 = _steelMember3Ds.Where(r => (Vector3D.DotProduct(r.VDir, this.VDir)).Abs() > 0.95 && VBOX.DistancePointToSegment(this.VBox.CoordPointB, r.VBox.CoordPointA, r.VBox.CoordPointB) < lenLimit1);
            var list3 = _steelMember3Ds.Where(r => (Vector3D.DotProduct(r.VDir, this.VDir)).Abs() > 0.95 && VBOX.DistancePointToSegment(this.VBox.CoordPointA + 0.5 * (this.VBox.CoordPointB - this.VBox.CoordPointA), r.VBox.CoordPointA, r.VBox.CoordPointB) < lenLimit1);
            if (list1.Count() > 0 && list2.Count() > 0 && list3.Count() > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// Same test against a single member, so all three points must lie near that one member.
        /// </summary>
        public bool IsOverwrappedWith(SteelMember3D _steelMember3D)
        {
            double lenLimit = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 100 : 4);
            return (Vector3D.DotProduct(_steelMember3D.VDir, this.VDir)).Abs() > 0.95 && VBOX.DistancePointToSegment(this.VBox.CoordPointA, _steelMember3D.VBox.CoordPointA, _steelMember3D.VBox.CoordPointB) < lenLimit
                                                                                   && VBOX.DistancePointToSegment(this.VBox.CoordPointB, _steelMember3D.VBox.CoordPointA, _steelMember3D.VBox.CoordPointB) < lenLimit
                && VBOX.DistancePointToSegment(this.VBox.CoordPointA + 0.5 * (this.VBox.CoordPointB - this.VBox.CoordPointA), _steelMember3D.VBox.CoordPointA, _steelMember3D.VBox.CoordPointB) < lenLimit;
                   }

        /// <summary>
        /// Projects the horizontal offset from node 1 to the support's coordinates onto VDir,
        /// ignoring any vertical difference. With VDir (1,0,0), node 1 at the origin and support
        /// (5,2,3), the result is 5. The result is negative when the support lies behind node 1.
        /// </summary>
        public static double GetDistanceforSupp3DM(SteelMember3D steelMember3D, SUPP_PRITERO_S sUPP_PRITERO)
        {
            double disX = 0;
            var P = new Point3D(sUPP_PRITERO.COOR_TBL.COOR_X, sUPP_PRITERO.COOR_TBL.COOR_Y, sUPP_PRITERO.COOR_TBL.COOR_Z);
            disX = Vector3D.DotProduct(steelMember3D.VDir, new Vector3D(P.X - steelMember3D.SteelNode1.CoordPoint.X, 0, P.Z - steelMember3D.SteelNode1.CoordPoint.Z));
            return disX;
        }

        /// <summary>
        /// Draws one straight segment per outline vertex from the start plane to the end plane; the
        /// section outlines themselves are not drawn. Points are added in pairs, and an empty or
        /// null outline returns an empty visual.
        /// </summary>
        public static LinesVisual3D BuildWires(
  Point3D PT1, Point3D PT2,
  IList<System.Windows.Point> outline2D,
  Color color,
  double thickness = 0.9,
  Vector3D? globalUpOpt = null,
  double dedupEps = 1e-6)
        {
            // 1) 웨이트 비주얼 준비
            var wires = new LinesVisual3D
            {
                Color = color,
                Thickness = thickness,
            };

            if (outline2D == null || outline2D.Count == 0)
                return wires;

            // 2) 프레임 구성 (PT1에 원점: x는 축 방향, (y,z)는 축 직교 평면)
            Point3D t0 = PT1, t1 = PT2;
            // Uses world Y as up when none is given.
            BuildStraightFrame(t0, t1, globalUpOpt ?? new Vector3D(0, 1, 0), out var axis, out var right, out var up);

            // 3) 단면 폴리라인 정리 (중복/닫힘 제거)
            var poly2D = DedupCyclic(outline2D, dedupEps);

            // 4) 시작/끝 단면 점들을 평면상의 직선 선분(LineIndices)으로 연결
            //    각 점 s: 시작평면 S(s) = PT1 + right*s.X + up*s.Y
            //            끝평면 E(s) = PT2 + right*s.X + up*s.Y
            //    → add(S(i)); add(E(i)) 를 계속 추가해 선분 콜렉션 생성
            for (int i = 0; i < poly2D.Count; i++)
            {
                var a = poly2D[i];

                // Start point = PT1 + right×x + up×y; p1 uses PT2 with the same offsets, so every
                // segment is parallel to the axis.
                var p0 = new Point3D(
                    PT1.X + right.X * a.X + up.X * a.Y,
                    PT1.Y + right.Y * a.X + up.Y * a.Y,
                    PT1.Z + right.Z * a.X + up.Z * a.Y);

                var p1 = new Point3D(
                    PT2.X + right.X * a.X + up.X * a.Y,
                    PT2.Y + right.Y * a.X + up.Y * a.Y,
                    PT2.Z + right.Z * a.X + up.Z * a.Y);

                wires.Points.Add(p0);
                wires.Points.Add(p1);
            }

            // Freezes the point collection, and any exception from Freeze is ignored, leaving the
            // points unfrozen.
            try { wires.Points.Freeze(); } catch { }
            return wires;
        }

        // === Helpers ===
        private static System.Collections.Generic.List<Point> DedupCyclic(
            System.Collections.Generic.IList<Point> src, double eps)
        {
            // Removes consecutive near-duplicates and a closing point equal to the first:
            // [(0,0),(0,0),(1,0),(0,0)] becomes [(0,0),(1,0)].
            var res = new System.Collections.Generic.List<Point>(src.Count);
            Point? last = null;

            for (int i = 0; i < src.Count; i++)
            {
                var p = src[i];
                if (last == null || !AlmostEqual(last.Value, p, eps))
                {
                    res.Add(p);
                    last = p;
                }
            }

            if (res.Count > 1 && AlmostEqual(res[0], res[res.Count - 1], eps))
                res.RemoveAt(res.Count - 1);

            return res;
        }

        // 4) 개선된 프레임: 꼬임 방지
        public static void BuildStraightFrame(
            Point3D ptStart, Point3D ptEnd, Vector3D globalUp,
            out Vector3D axis, out Vector3D right, out Vector3D up)
        {
            // A degenerate axis falls back to +X. For axis (1,0,0) with up (0,1,0), right =
            // up×axis = (0,0,-1) and up = axis×right = (0,1,0).
            axis = (ptEnd - ptStart);
            if (axis.Length < 1e-6) axis = new Vector3D(1, 0, 0);
            axis.Normalize();

            right = Vector3D.CrossProduct(globalUp, axis);
            // An axis parallel to globalUp, such as a vertical column, gives a zero cross product,
            // so right becomes +Z and up becomes (1,0,0).
            if (right.Length < 1e-6) right = new Vector3D(0, 0, 1);
            right.Normalize();

            up = Vector3D.CrossProduct(axis, right);
            up.Normalize();
        }
        
        /// <summary>
        /// Compares each coordinate separately, so the tolerance is a square box and not a circle.
        /// </summary>
        private static bool AlmostEqual(Point A, Point B, double eps) =>
            Math.Abs(A.X - B.X) <= eps && Math.Abs(A.Y - B.Y) <= eps;

        
    }
}
