/*
 * Wraps one element row with lookups into the shared SGen tables and a HelixToolkit mesh, so a 3D
 * view can color, select and label each piping element. The read-only properties query sGen's
 * lists again on every access instead of caching, to get group, renumbered nodes, coordinates,
 * file and type. The IsValid setter picks the display brush and writes it into V3D, so V3D must be
 * assigned before IsValid or IsSelected is set. Update recomputes the stored deltas from node
 * coordinates, and its overload also copies size, temperature, pressure and reference data from
 * another row. EL_3DT has no row of its own: it holds two end points, builds a pipe mesh between
 * them, and shows or hides that mesh through IsValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using System.Data;
using RalleTro.Tools;
using HelixToolkit.Wpf;


namespace S_Gen
{
    /// <summary>
    /// Wraps one CII_EL_TBL row together with its mesh V3D. Positions are in view space, meaning
    /// model units times EL_PRITERO.GPS.
    /// </summary>
    public class EL_3D
    {

        /// <summary>
        /// Backing row, supplied by the two-argument constructor or by Set_EL_TBL. Most members
        /// dereference it. Only NPS, EL_FROM, EL_TO, PT_FROM and PT_TO return a default when it is
        /// null.
        /// </summary>
        private CII_EL_TBL eL_TBL;
        public CII_EL_TBL EL_TBL
        {
            get { return eL_TBL; }
        }

        /// <summary>
        /// Holds the lookup tables the properties query: segments, node mappings, coordinates,
        /// files and rigid bodies.
        /// </summary>
        public SGen sGen;
        public string EQ_NAME;
        public int EL_ID {
            get { return EL_TBL.EL_ID; }
        }

        public int GROUP {
            get {
                // Takes the first segment whose SEGM_ID equals the row's EL_REF_SEGNO. When no
                // segment matches, the group is 0.
                var SEGM = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ID == EL_TBL.EL_REF_SEGNO).FirstOrDefault();
                if (SEGM != null)
                    return SEGM.SEGM_PART;
                 else
                    return 0;
            }
        }
        public int SEGM_ID
        {
            get { return EL_TBL.EL_REF_SEGNO; }
        }
        /// <summary>
        /// Not read from the row. The caller sets it, or Update(ref_EL_TBL) copies the reference
        /// row's EL_REF_FID into it. IsEquipment looks up the file by this value.
        /// </summary>
        public int FILE_ID; 
        public string FILE_NAME { get; set; }

        string lINE_NO_FULL;
        public string LINE_NO_FULL
        {
            // Carets are kept in storage and swapped only on read, so a stored "A^B" reads as
            // "A-B". The value must be set before it is read.
            get { return lINE_NO_FULL.Replace('^','-'); }
            set { lINE_NO_FULL = value; }
        }
        public int  SORT
        {
            get { return EL_TBL.EL_REF_SORT; }
        }
        public string PSIZE
        {
            get { return EL_TBL.EL_REF_PSIZE; }
        }
        public string NPS
        {
            get {
                if (EL_TBL == null)
                {
                    return "";
                }
                // Converts EL_REF_PSIZE with PSize_NPS only when it is not "-1" and InStr finds no
                // "(". Otherwise the outside diameter is shown as text.
                if (EL_TBL.EL_REF_PSIZE != "-1" && EL_TBL.EL_REF_PSIZE.InStr("(") == 0)
                    return EL_TBL.EL_REF_PSIZE.PSize_NPS();
                else
                    return EL_TBL.EL_OD.ToString();
            }
        }
        public int EL_FROM
        {
            get {
                if (EL_TBL == null)
                {
                    return 0;
                }
                return EL_TBL.EL_FROM;
            }
        }
        public int EL_TO
        {
            get {
                if (EL_TBL == null)
                {
                    return 0;
                }
                return EL_TBL.EL_TO;
            }
        }
        public string EL_FROM_NEW
        {
            get
            {
                // Renumbers the start node through REF_NODEMAPP_TBLs using the first matching
                // NODE_OLD. When there is no mapping, the result is the text "0", not a node
                // number.
                var nn = sGen.REF_NODEMAPP_TBLs.Where(r => r.NODE_OLD == EL_FROM).FirstOrDefault();
                if (nn != null)
                    return nn.NODE_NEW.ToString();
                else
                    return "0";
                 
            }
        }
        public string EL_TO_NEW
        {
            get
            {
                var nn = sGen.REF_NODEMAPP_TBLs.Where(r => r.NODE_OLD == EL_TO).FirstOrDefault();
                if (nn != null)
                    return nn.NODE_NEW.ToString();
                else
                    return "0";

            }
        }


        public Point3D PT_FROM
        {
            get {
                if (EL_TBL == null) {
                    return new Point3D(0,0,0);
                }

                if (sGen != null)
                {
                    // First throws InvalidOperationException when no coordinate row exists for the
                    // node, so every node must have coordinates. Each axis is scaled by GPS into
                    // view space.
                    var cC = sGen.CII_COOR_TBLs.First(r => r.COOR_NODE == EL_TBL.EL_FROM);
                    return new Point3D(cC.COOR_X9 * EL_PRITERO.GPS, cC.COOR_Y9 * EL_PRITERO.GPS, cC.COOR_Z9 * EL_PRITERO.GPS);
                }
                else {
                    return new Point3D(0, 0, 0);
                }
                
            }
        }
        public Point3D PT_TO
        {
            get
            {
                if (EL_TBL == null) {
                    return new Point3D(0, 0, 0);
                }

                // Same coordinate lookup and scaling as PT_FROM, applied to the end node.
                var cC = sGen.CII_COOR_TBLs.First(r => r.COOR_NODE == EL_TBL.EL_TO);
                return new Point3D(cC.COOR_X9 * EL_PRITERO.GPS, cC.COOR_Y9 * EL_PRITERO.GPS, cC.COOR_Z9 * EL_PRITERO.GPS);
            }
        }
        public bool IsReducer
        {
            get {
                // A positive reducer auxiliary id marks a reducer. IsRB and IsExpJont apply the
                // same test to the rigid-body and expansion-joint ids.
                if (EL_TBL.EL_REDAUX > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsRB
        {
            get
            {
                if (EL_TBL.EL_RBAUX > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsExpJont
        {
            get
            {
                if (EL_TBL.EL_EJAUX > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// True for an element of a dummy-leg or base-support segment (header types 9, 10, 19, 20
        /// and 21, the dummy segments ReturnLINENOforDummy reads).
        /// </summary>
        public bool IsDummy
        {
            get
            {
                var SEGM = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ID == EL_TBL.EL_REF_SEGNO).FirstOrDefault();
                return SEGM != null && new[] { 9, 10, 19, 20, 21 }.Contains(SEGM.SEGM_HEADERTYPE);
            }
        }

        public bool IsEquipment
        {
            get {
                // True only when a file row with this FILE_ID exists and is flagged as equipment.
                var File = sGen.REF_FILES_TBLs.Where(r => r.FILE_ID == FILE_ID).FirstOrDefault();
                if (File != null && File.IsEquipment)
                {
                    return true;
                }
                else
                    return false;
            }
        }


        /// <summary>
        /// Resting brush of the element. The IsValid setter and CreatTempPipe assign it, and
        /// deselecting a valid element restores it.
        /// </summary>
        public Brush DColor { get; set; }
        public Brush SColor
        {
            get { return sColor; }
        }
        bool isSelected=false;
        Brush sColor = Brushes.Yellow;



        
        /// <summary>
        /// Rendered mesh. IsValid and IsSelected write its Fill, and HasPipe, HasElbow and the
        /// PT_PIPE points read its geometry.
        /// </summary>
        public MeshElement3D V3D { get; set; }

        public virtual bool IsValid
        {
            get
            {
                return EL_TBL.EL_REF_AVAIL;
            }
            set
            {
                EL_TBL.EL_REF_AVAIL = value;
               
                // Precedence for available elements: expansion joint first, then rigid body, then
                // equipment, then plain pipe. A rigid body in an equipment file therefore turns
                // green, not purple.
                if (!EL_TBL.EL_REF_AVAIL)
                {
                    DColor = Brushes.Gray.ApplyTranspancy(75);
                }
                else
                {
                    if (IsExpJont)
                    {
                        DColor = Brushes.Orange;
                    }
                    else if (IsRB)
                    {
                        DColor = Brushes.Green;
                    }
                    else if (IsEquipment)
                    {
                        DColor = Brushes.Purple;
                    }
                    else
                    {
                        DColor = Brushes.Blue;
                    }
                }
                // Pushes the chosen brush to the mesh, so V3D must already be set when IsValid is
                // assigned.
                V3D.Fill = DColor;
            }


        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;

                if (isSelected)
                {
                    // Selection and deselection both go through IsValid, which EL_3DT overrides
                    // because it has no row.
                    if (IsValid)
                        V3D.Fill = Brushes.Yellow;
                    else
                        V3D.Fill = V3D.Fill =Brushes.Yellow.ApplyTranspancy(75);
                }
                else
                {
                        // A valid element gets its DColor back. An invalid one gets the same
                        // translucent gray the IsValid setter uses, so the two paths agree.
                        if (IsValid)
                            V3D.Fill = DColor;
                        else
                            V3D.Fill = Brushes.Gray.ApplyTranspancy(75);

                }
            }
        }

        public bool HasElbow
        {
            get
            {
               // Decided by the mesh type. IsElbow below reads the row's bend id instead, so the
               // two can differ.
               if (V3D is MeshElbow3D)
                    return true;
               else
                    return false;
            }


        }

        public bool HasPipe
        {
            get
            {
                if (V3D is MeshPipe3D)
                {
                    return true;
                }
                else if (V3D is MeshElbow3D)
                {
                    // An elbow mesh also counts as having pipe when its straight lead from Point1
                    // to PointA is longer than one model unit (GPS in view space). A lead of half
                    // a unit gives false.
                    if (((V3D as MeshElbow3D).Point1).DistanceTo((V3D as MeshElbow3D).PointA) > 1 * RalleTro.Tools.EL_PRITERO.GPS)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
             }
        }
        /// <summary>
        /// Row-based test: a positive bend auxiliary id means the element is an elbow.
        /// </summary>
        public bool IsElbow
        {
            get
            {
                if (EL_TBL.EL_BENDAUX > 0)
                    return true;
                else
                    return false;

            }
        }


        public Point3D PT_PIPE_FROM
        {
            get { 
                // Stays at the origin when the mesh is neither a pipe nor an elbow.
                Point3D rP = new Point3D();
                if (V3D is MeshPipe3D)
                {
                    var m = V3D as MeshPipe3D;

                    // Compares the row's stored unit direction with the mesh direction from Point1
                    // to Point2. A dot product above 0.9 (under about 25.8 degrees) means the mesh
                    // runs the same way, so Point1 is the start. Otherwise the mesh runs backwards
                    // and Point2 is the start.
                    Vector3D startpoint = new Vector3D(EL_TBL.EL_REF_VX, EL_TBL.EL_REF_VY, EL_TBL.EL_REF_VZ);
                    Vector3D end = new Vector3D(m.Point2.X - m.Point1.X, m.Point2.Y - m.Point1.Y, m.Point2.Z - m.Point1.Z);
                    end.Normalize();
                    double dp = Vector3D.DotProduct(startpoint, end);
                    if (dp > 0.9)
                    {
                        rP = new Point3D(m.Point1.X, m.Point1.Y, m.Point1.Z);
                    }
                    else
                    {
                        rP = new Point3D(m.Point2.X, m.Point2.Y, m.Point2.Z);
                    }

                }
                else if (V3D is MeshElbow3D)
                {
                    // For an elbow, the direction is measured from Point1 to PointB. When aligned,
                    // the pipe starts at Point1; otherwise it starts at PointA.
                    var m = V3D as MeshElbow3D;
                    Vector3D startpoint = new Vector3D(EL_TBL.EL_REF_VX, EL_TBL.EL_REF_VY, EL_TBL.EL_REF_VZ);
                    Vector3D end = new Vector3D(m.PointB.X - m.Point1.X, m.PointB.Y - m.Point1.Y, m.PointB.Z - m.Point1.Z);
                    end.Normalize();
                    double dp = Vector3D.DotProduct(startpoint, end);
                    if (dp > 0.9)
                    {
                        rP = new Point3D(m.Point1.X, m.Point1.Y, m.Point1.Z);
                    }
                    else
                    {
                        rP = new Point3D(m.PointA.X, m.PointA.Y, m.PointA.Z);
                    }
                }

                return rP;
            }
        }
        /// <summary>
        /// Mirrors PT_PIPE_FROM with the same alignment test but picks the opposite end, so the two
        /// properties always return opposite ends of the same segment.
        /// </summary>
        public Point3D PT_PIPE_TO
        {
            get
            {
                Point3D rP = new Point3D();
                if (V3D is MeshPipe3D)
                {
                    var m = V3D as MeshPipe3D;

                    Vector3D startpoint = new Vector3D(EL_TBL.EL_REF_VX, EL_TBL.EL_REF_VY, EL_TBL.EL_REF_VZ);
                    Vector3D end = new Vector3D(m.Point2.X - m.Point1.X, m.Point2.Y - m.Point1.Y, m.Point2.Z - m.Point1.Z);
                    end.Normalize();
                    double dp = Vector3D.DotProduct(startpoint, end);
                    if (dp > 0.9)
                    {
                        rP = new Point3D(m.Point2.X, m.Point2.Y, m.Point2.Z);
                    }
                    else
                    {
                        rP = new Point3D(m.Point1.X, m.Point1.Y, m.Point1.Z);
                    }
                }
                else if (V3D is MeshElbow3D)
                {
                    var m = V3D as MeshElbow3D;
                    Vector3D startpoint = new Vector3D(EL_TBL.EL_REF_VX, EL_TBL.EL_REF_VY, EL_TBL.EL_REF_VZ);
                    Vector3D end = new Vector3D(m.PointB.X - m.Point1.X, m.PointB.Y - m.Point1.Y, m.PointB.Z - m.Point1.Z);
                    end.Normalize();
                    double dp = Vector3D.DotProduct(startpoint, end);
                    if (dp > 0.9)
                    {
                        rP = new Point3D(m.PointA.X, m.PointA.Y, m.PointA.Z);
                    }
                    else
                    {
                        rP = new Point3D(m.Point1.X, m.Point1.Y, m.Point1.Z);
                    }
                }

                return rP;
            }
        }

        public string DELTA_X
        {
            get
            {
                // In feet mode the delta is formatted by ToShowFtInch(1). Other units show a whole
                // number, so 1234.6 becomes "1235".
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) return EL_TBL.EL_DX.ToShowFtInch(1);
                else return EL_TBL.EL_DX.ToString("0");
            }
        }
        public string DELTA_Y
        {
            get
            {
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) return EL_TBL.EL_DY.ToShowFtInch(1);
                else return EL_TBL.EL_DY.ToString("0");
            }
        }
        public string DELTA_Z
        {
            get
            {
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) return EL_TBL.EL_DZ.ToShowFtInch(1);
                else return EL_TBL.EL_DZ.ToString("0");
            }
        }
        public string ELTYPE
        {
            get
            {
                // Precedence: reducer, then elbow, then rigid body, else plain pipe.
                if (EL_TBL.EL_REDAUX > 0)
                    return "Reducer";
                else if (EL_TBL.EL_BENDAUX > 0)
                    return "Elbow";
                else if (EL_TBL.EL_RBAUX > 0)
                {
                    // Finds this element again in sGen.CII_EL_TBLs by EL_ID and joins its
                    // rigid-body id to RIGI_ID. When no rigid row matches, the generic label is
                    // returned.
                    var RB =sGen.CII_EL_TBLs.Where(r => r.EL_ID == EL_ID).Join(sGen.CII_RIGID_TBLs, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r2).FirstOrDefault();
                    if (RB != null)
                    {
                        return CII_RIGID_TBL.GetDisplayRBType(RB.RIGI_REF_TAG, RB.RIGI_ENG_TAGNO);
                    }
                    return "Rigid Body [Other]";

                }
                else
                    return "Pipe";
            }
        }


        public EL_3D(SGen _sgen, CII_EL_TBL _eL_TBL)
        {
            sGen = _sgen;
            eL_TBL = _eL_TBL;
        }


        /// <summary>
        /// Leaves sGen and the row null. Set_EL_TBL can supply the row later, and EL_3DT sets sGen
        /// itself.
        /// </summary>
        public EL_3D()
        {
          
        }

        public void Reverse()
        {
            // Delegates to the row. The mesh and the cached brush are left as they are.
            EL_TBL.Reverse();
        }

        public void Update()
        {
            // Node points are stored multiplied by EL_PRITERO.GPS, so dividing by GPS restores model
            // units. Example: nodes at X 0 and X 1000 give EL_DX 1000.
            EL_TBL.EL_DX = (PT_TO.X - PT_FROM.X) / EL_PRITERO.GPS;
            EL_TBL.EL_DY = (PT_TO.Y - PT_FROM.Y) / EL_PRITERO.GPS;
            EL_TBL.EL_DZ = (PT_TO.Z - PT_FROM.Z) / EL_PRITERO.GPS;

        }
         
        /// <summary>
        /// Does nothing when sGen is null, because the node points need the coordinate tables.
        /// </summary>
        public void Update(RalleTro.Tools.CII_EL_TBL ref_EL_TBL)
        {
            double dis = 0;
            if (sGen != null)
            {
                // View-space length of the element, used to turn the deltas into a unit direction.
                // Coincident nodes make it 0, and then the direction components are NaN.
                dis = PT_FROM.DistanceTo(PT_TO);

            }
            else
            {
                return;
            }
            
            EL_TBL.EL_DX = (PT_TO.X - PT_FROM.X) / EL_PRITERO.GPS;
            EL_TBL.EL_DY = (PT_TO.Y - PT_FROM.Y) / EL_PRITERO.GPS;
            EL_TBL.EL_DZ = (PT_TO.Z - PT_FROM.Z) / EL_PRITERO.GPS;
            
            // Dividing by the length gives direction cosines rounded to three places. Nodes at
            // (0,0,0) and (300,0,400) give dis 500, VX 0.6, VY 0 and VZ 0.8. PT_PIPE_FROM and
            // PT_PIPE_TO compare against these values.
            EL_TBL.EL_REF_VX = ((PT_TO.X - PT_FROM.X) / dis).Round(3);
            EL_TBL.EL_REF_VY = ((PT_TO.Y - PT_FROM.Y) / dis).Round(3);
            EL_TBL.EL_REF_VZ = ((PT_TO.Z - PT_FROM.Z) / dis).Round(3);
            EL_TBL.EL_REF_SEGNO = ref_EL_TBL.EL_REF_SEGNO;
            // The row's file id becomes -2, while FILE_ID below takes the reference's file id.
            // After this call the wrapper and its row hold different file ids.
            EL_TBL.EL_REF_FID = -2;
            EL_TBL.EL_OD = ref_EL_TBL.EL_OD;
            EL_TBL.EL_THK = ref_EL_TBL.EL_THK;
            EL_TBL.EL_INSULTHK = ref_EL_TBL.EL_INSULTHK;
            EL_TBL.EL_INSULD = ref_EL_TBL.EL_INSULD;
            EL_TBL.EL_CA = ref_EL_TBL.EL_CA;
            EL_TBL.EL_T1 = ref_EL_TBL.EL_T1;
            EL_TBL.EL_T2 = ref_EL_TBL.EL_T2;
            EL_TBL.EL_T3 = ref_EL_TBL.EL_T3;
            EL_TBL.EL_T4 = ref_EL_TBL.EL_T4;
            EL_TBL.EL_T5 = ref_EL_TBL.EL_T5;
            EL_TBL.EL_T6 = ref_EL_TBL.EL_T6;
            EL_TBL.EL_T7 = ref_EL_TBL.EL_T7;
            EL_TBL.EL_T8 = ref_EL_TBL.EL_T8;
            EL_TBL.EL_T9 = ref_EL_TBL.EL_T9;
            EL_TBL.EL_P1 = ref_EL_TBL.EL_P1;
            EL_TBL.EL_P2 = ref_EL_TBL.EL_P2;
            EL_TBL.EL_P3 = ref_EL_TBL.EL_P3;
            EL_TBL.EL_P4 = ref_EL_TBL.EL_P4;
            EL_TBL.EL_P5 = ref_EL_TBL.EL_P5;
            EL_TBL.EL_P6 = ref_EL_TBL.EL_P6;
            EL_TBL.EL_P7 = ref_EL_TBL.EL_P7;
            EL_TBL.EL_P8 = ref_EL_TBL.EL_P8;
            EL_TBL.EL_P9 = ref_EL_TBL.EL_P9;
            EL_TBL.EL_FD = ref_EL_TBL.EL_FD;
            EL_TBL.EL_PMT = ref_EL_TBL.EL_PMT;
            EL_TBL.EL_MMT = ref_EL_TBL.EL_MMT;
            EL_TBL.EL_SW = ref_EL_TBL.EL_SW;
            EL_TBL.EL_wL = ref_EL_TBL.EL_wL;
            EL_TBL.EL_MATCODE = ref_EL_TBL.EL_MATCODE;
            // Forces the class to PIPE and the row to available. DColor and the mesh Fill are not
            // recolored until IsValid is set again.
            EL_TBL.EL_REF_CLASS = "PIPE";
            EL_TBL.EL_REF_PIPESPEC = ref_EL_TBL.EL_REF_PIPESPEC;
            EL_TBL.EL_REF_PSIZE = ref_EL_TBL.EL_REF_PSIZE;
            EL_TBL.EL_REF_PSCH = ref_EL_TBL.EL_REF_PSCH;
            EL_TBL.EL_REF_LINENO = ref_EL_TBL.EL_REF_LINENO;
            EL_TBL.EL_REF_AREA = ref_EL_TBL.EL_REF_AREA;
            EL_TBL.EL_REF_AVAIL = true;
            EL_TBL.EL_UNIT_L = ref_EL_TBL.EL_UNIT_L;
            FILE_ID = ref_EL_TBL.EL_REF_FID;


        }



        /// <summary>
        /// Swaps in a new row without recoloring V3D or changing FILE_ID.
        /// </summary>
        public void Set_EL_TBL(CII_EL_TBL _eL_TBL)
        {
            eL_TBL = _eL_TBL;
        }
        /// <summary>
        /// Static lists shared by all instances of both classes. Nothing in this class adds to or
        /// reads them.
        /// </summary>
        public static List<MeshElement3D> ToBeAdded3D = new List<MeshElement3D>();
        public static List<MeshElement3D> ToBeDeleted3D = new List<MeshElement3D>();

    }

    /// <summary>
    /// Element without a row: EL_TBL stays null, so the null-guarded base properties return their
    /// defaults. Its end points, node numbers, sizes and line numbers of the two connected sides
    /// live in the fields below.
    /// </summary>
    class EL_3DT : EL_3D
    {
        /// <summary>
        /// Recomputed on every read and stored in sNODE_CONN. For a PIPE connection it is true when
        /// EL_TO1 is the start node of segment SEGM_ID1, and First throws if that segment is
        /// missing. For a TEE it is true when EL_FROM1 is the tee's node. Any other type returns
        /// the last stored value, initially false.
        /// </summary>
        public bool SNODE_CONN {
            get
            {
                if (Connection_Type == Connection_Types.PIPE)
                {
                    var s = sGen.Segments.Where(r => r.SEGM_ID == SEGM_ID1).First();
                    if (EL_TO1 == s.SEGM_SNODE)
                    {
                        sNODE_CONN = true;
                    }
                    else
                    {
                        sNODE_CONN = false;

                    }
                }
                else if (Connection_Type == Connection_Types.TEE)
                {
                    if (EL_FROM1 == TEE_3DT.NODE)
                    {
                        sNODE_CONN = true;
                    }
                    else
                    {
                        sNODE_CONN = false;

                    }
                }
                return sNODE_CONN;
            }
                }


        public Connection_Types Connection_Type;


        bool sNODE_CONN = false;
        public int EL_FROM1 = 0, EL_TO1 = 0;
        /// <summary>
        /// A PSIZE1 of "-1" makes NPS1 empty, which also empties the size part of POINT1.
        /// </summary>
        public string PSIZE1 = "-1"; public Point3D PT_FROM1, PT_TO1;
        public string NPS1
        {
            get
            {
                if (PSIZE1 != "-1" && PSIZE1.InStr("(") == 0)
                    return PSIZE1.PSize_NPS();
                else
                    return "";
            }
        }



        bool isValid = false;
        /// <summary>
        /// Keeps its own flag and toggles mesh visibility instead of color. This lets the base
        /// IsSelected call it without a row. It starts false, and V3D must exist before it is set.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                V3D.Visible= isValid;

            }


        }
        public int SEGM_ID1 { get; set; }
        public int SEGM_ID2 { get; set; }
        public int EL_ID2 = 0; public string LINE_NO_FULL2 = ""; public string PSIZE2 = "";
        public TEE_3D TEE_3DT { get; set; }
        /// <summary>
        /// Compares the caret-replaced first line number with the second one exactly as stored.
        /// </summary>
        public bool IsSameLineNo {
            get { return LINE_NO_FULL == LINE_NO_FULL2; }
        }
        public EL_3DT(SGen _sgen)
        {
            sGen = _sgen;
        }
        public string POINT1
        {
            get { return NPS1+"-"+LINE_NO_FULL; }
        }
        public string POINT2
        {
            // Label for the second side: its size converted by PSize_NPS, a dash, then its line
            // number.
            get { return PSIZE2.PSize_NPS() + "-" + LINE_NO_FULL2; }
        }
        public double DIS
        {
            // Distance between the two end points back in model units, rounded to two decimals in
            // feet and to whole units otherwise. A view distance of 1500 times GPS gives 1500.
            get { int prec = EL_PRITERO.UNIT_L == Unit_Ls.ft ? 2 : 0; 
                return Math.Round(HelixToolkit.Wpf.Point3DExtensions.DistanceTo(PT_FROM1, PT_TO1) / EL_PRITERO.GPS, prec); }
        }
        /// <summary>
        /// Replaces V3D with a purple pipe built from copies of the two end points. The diameter is
        /// NPS1's outside diameter in the current unit, scaled to view space. The mesh's visibility
        /// is left to IsValid.
        /// </summary>
        public void CreatTempPipe()
        {
            DColor = Brushes.Purple;
            MeshPipe3D m = new MeshPipe3D();
            m.Point1 = new Point3D(PT_FROM1.X, PT_FROM1.Y, PT_FROM1.Z);
            m.Point2 = new Point3D(PT_TO1.X, PT_TO1.Y, PT_TO1.Z);
            m.Fill = DColor;
            m.Diameter = NPS1.OD(EL_PRITERO.UNIT_L).ToDouble()*EL_PRITERO.GPS;
            m.Create();
            V3D = m;
            
        }

    }
}
