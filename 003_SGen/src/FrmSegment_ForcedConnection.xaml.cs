/*
 * Lets the user pick a forced connection for one segment's free start or end, then writes it into
 * the shared SGen model. Window_Activated collects two kinds of candidate: end-to-end links to
 * free ends of other segments, and branch links to the nearest point on another segment's pipe.
 * Each candidate is drawn as a preview in the plot window's viewport and listed by distance on one
 * of two tabs. The list, tab and filter handlers keep at most one candidate flagged through
 * IsValid. cmdConnect_Click updates the coordinate, element and segment tables, may split the pipe
 * it branches from, records the outcome in the read-only properties and closes; Window_Closing
 * removes every preview. SEGM_ID and frmSGenPLOT have to be set before the window is activated.
 */
using RalleTro;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Extensions;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSegment_ForcedConnection.xaml
    /// </summary>
    public partial class FrmSegment_ForcedConnection : Window
    {
        /// <summary>
        /// Plot window whose MainViewPort receives every preview mesh. Window_Activated and
        /// Window_Closing dereference it, so it must be assigned before the window is shown.
        /// </summary>
        public FrmSGenPlot frmSGenPLOT;
        /// <summary>
        /// Segment whose free ends are to be connected. Window_Activated and cmdConnect_Click look
        /// it up with First(), so it must name an existing segment before activation.
        /// </summary>
        public int SEGM_ID = 0;
        /// <summary>
        /// Segment on the far side of the chosen connection, set in cmdConnect_Click on every path
        /// that also sets IsYes.
        /// </summary>
        public int SEGM_ID2
        {
            get { return this.sEGM_ID2; }
        }
        /// <summary>
        /// Id of the element created for the connecting pipe, or 0 when no new element was made,
        /// for example for a zero-length link.
        /// </summary>
        public int EL_ID
        {
            get { return this.eL_ID; }
        }
        /// <summary>
        /// Id of the element that was split at the tee. After the split, its end node is TEE_NODE.
        /// </summary>
        public int EL_ID1
        {
            get { return this.eL_ID1; }
        }
        /// <summary>
        /// Id of the second half created by the split, which runs from TEE_NODE to the old end
        /// node.
        /// </summary>
        public int EL_ID2
        {
            get { return this.eL_ID2; }
        }
        /// <summary>
        /// Element of this segment next to the connected end (its first or last element). Its table
        /// is passed to the new element's Update as a reference.
        /// </summary>
        public int REF_EL_ID
        {
            get { return this.rEF_EL_ID; }
        }
        /// <summary>
        /// True only when cmdConnect_Click finished a connection. Cancelling or closing the window
        /// any other way leaves it false.
        /// </summary>
        public bool IsYes
        {
            get { return this.isYes; }
        }
        /// <summary>
        /// Node where the branch meets the other pipe for a PointAtTee connection; 0 for
        /// PointOnLine.
        /// </summary>
        public int TEE_NODE
        {
            get
            {
                return this.tEE_NODE;
            }
        }
        /// <summary>
        /// Tee type read from cmbTEE_TYPE when a PointAtTee connection is made; otherwise it stays
        /// REGULAR_TEE.
        /// </summary>
        public TEE_TYPES TEE_TYPE
        {
            get
            {
                return this.tEE_TYPE;
            }
        }
        private int tEE_NODE = 0;
        /// <summary>
        /// Set in cmdConnect_Click when the branch point had no node yet (EL_FROM1 or EL_TO1 was
        /// 0). The other pipe then has to be cut at a new tee node.
        /// </summary>
        public bool IsSplitRequired { get; set; } = false;
        private TEE_TYPES tEE_TYPE = TEE_TYPES.REGULAR_TEE;
        /// <summary>
        /// Candidates built by Window_Activated. Their preview meshes stay in the viewport until
        /// Window_Closing removes them and empties the list. Both lists' ItemsSource queries read
        /// from this list.
        /// </summary>
        private List<EL_3DT> eL_3DTs = new List<EL_3DT>();
        /// <summary>
        /// Model whose segment, element, coordinate and bend tables this window reads and changes.
        /// </summary>
        private SGen sGen;
        private int eL_ID = 0;
        private int eL_ID1 = 0;
        private int eL_ID2 = 0;
        private bool isYes = false;
        private int sEGM_ID2 = 0;
        /// <summary>
        /// Tracks the active tab. cmdConnect_Click, the zoom handlers and chkLineNo_Click use it to
        /// know which list holds the current choice.
        /// </summary>
        public Connection_Types selected_Connection_Type = Connection_Types.PointOnLine;
        private int rEF_EL_ID = 0;

        /// <summary>
        /// Fills the tee type combo with every TEE_TYPES value and preselects REGULAR_TEE, so
        /// cmdConnect_Click always finds a selected item to cast.
        /// </summary>
        public FrmSegment_ForcedConnection(SGen _sgen)
        {
            InitializeComponent();
            this.sGen = _sgen;
            cmbTEE_TYPE.ItemsSource = System.Enum.GetValues(typeof(TEE_TYPES)).Cast<TEE_TYPES>();
            cmbTEE_TYPE.SelectedItem = TEE_TYPES.REGULAR_TEE;
        }

        /// <summary>
        /// Rebuilds all candidates each time the window is activated. It sets the distance column
        /// unit and clears old previews, gathers end-to-end and branch candidates for whichever
        /// ends of the segment have type 0, then binds the lists.
        /// </summary>
        private void Window_Activated(object sender, System.EventArgs e)
        {
            if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
            {
                grdViewColDisPoint.Header = "Distance (mm)";
                grdViewColDisLine.Header = "Distance (mm)";
            }
            else
            {
                grdViewColDisPoint.Header = "Distance (inch)";
                grdViewColDisLine.Header = "Distance (inch)";
            }
            //------------------------------------------------------
            Segment segment = sGen.Segments.Where(r => r.SEGM_ID == this.SEGM_ID).First();
            // Line numbers of the segment's first element (start node to second node) and, on the
            // next line, its last element. Both need at least two nodes in SEGM_NODES and a
            // matching element, or First() throws.
            string lineno_full = sGen.EL_3Ds.Where(r => r.SEGM_ID == segment.SEGM_ID && r.EL_FROM == segment.SEGM_SNODE && r.EL_TO == segment.SEGM_NODES[1]).First().LINE_NO_FULL; ;
            string lineno_full1 = sGen.EL_3Ds.Where(r => r.SEGM_ID == segment.SEGM_ID && r.EL_FROM == segment.SEGM_NODES[segment.SEGM_NODES.Count - 2] && r.EL_TO == segment.SEGM_ENODE).First().LINE_NO_FULL;
            //------------------------------------------------------
            Point3D pT_S = new Point3D(segment.SEGM_SPT.X * EL_PRITERO.GPS, segment.SEGM_SPT.Y * EL_PRITERO.GPS, segment.SEGM_SPT.Z * EL_PRITERO.GPS);
            // Segment end points are scaled by GPS into viewport coordinates; every distance test
            // below compares these scaled values.
            Point3D pT_E = new Point3D(segment.SEGM_EPT.X * EL_PRITERO.GPS, segment.SEGM_EPT.Y * EL_PRITERO.GPS, segment.SEGM_EPT.Z * EL_PRITERO.GPS);
            // Snap tolerance for start-side branch points, before scaling: 3.2 for mm and 0 for
            // inch. With inch units, a start-side branch point is therefore never snapped onto an
            // existing node.
            double d_near = (EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 3.2 : 0;

            // Removes the preview meshes from earlier entries and clears the list before
            // rebuilding it.
            Window_Closing(this, null);
            // Takes the free ends (end type 0) of other segments of type 0 or 1. Each is joined
            // with elements of the same segment that start or end at that node, to get line
            // number, pipe size and element id. A node shared by two such elements yields two
            // rows; points are scaled by GPS.
            var temp = (from r1 in sGen.Segments.Where(r => r.SEGM_ID != this.SEGM_ID && r.SEGM_STYPE == 0 && (r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1))
                        .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE, PNT = r.SEGM_SPT, GROUP = r.GROUP })
                        .Union(sGen.Segments.Where(r => r.SEGM_ID != this.SEGM_ID && r.SEGM_ETYPE == 0 && (r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1))
                        .Select(r => new { r.SEGM_ID, NODE = r.SEGM_ENODE, PNT = r.SEGM_EPT, GROUP = r.GROUP }))
                        join r2 in sGen.EL_3Ds.Where(r => r.SEGM_ID != this.SEGM_ID).Select(r => new { NODE = r.EL_FROM, r.LINE_NO_FULL, r.SEGM_ID, r.PSIZE, r.EL_ID })
                        .Union(sGen.EL_3Ds.Where(r => r.SEGM_ID != this.SEGM_ID).Select(r => new { NODE = r.EL_TO, r.LINE_NO_FULL, r.SEGM_ID, r.PSIZE, r.EL_ID }))
                        on new { r1.SEGM_ID, r1.NODE } equals new { r2.SEGM_ID, r2.NODE }
                        select new { r1.GROUP, r1.SEGM_ID, r1.NODE, PNT = new Point3D(r1.PNT.X * EL_PRITERO.GPS, r1.PNT.Y * EL_PRITERO.GPS, r1.PNT.Z * EL_PRITERO.GPS)
                                , r2.LINE_NO_FULL, r2.PSIZE, r2.EL_ID
                        });
            //------------------------------------------------------------
            foreach (var pnt in temp)
            {
                // End-to-end candidates for the segment's start, each running from the other free
                // end to the start node.
                if (segment.SEGM_STYPE == 0)
                {
                    Vector3D vector3d = segment.SEGM_SVT;
                    // Direction from the candidate point to the start point. If the two coincide,
                    // Normalize yields NaN components, the dot test fails and the distance test
                    // then admits the candidate.
                    Vector3D vectorT = new Vector3D(pT_S.X - pnt.PNT.X, pT_S.Y - pnt.PNT.Y, pT_S.Z - pnt.PNT.Z);
                    vectorT.Normalize();
                    // Accepted when that direction does not oppose SEGM_SVT, or when the point is
                    // closer than the larger of 3 × SEGM_SOD and 3000 mm (120 inch). Example: SOD
                    // 168.3 mm gives max(504.9, 3000) = 3000, times GPS.
                    if (Vector3D.DotProduct(vector3d, vectorT) >= 0 || pnt.PNT.DistanceTo(pT_S) < Math.Max(3 * segment.SEGM_SOD, (EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 3000 : 120) * EL_PRITERO.GPS)
                    {
                        eL_3DTs.Add(new EL_3DT(sGen)
                        {
                            EL_FROM1 = pnt.NODE,
                            EL_TO1 = segment.SEGM_SNODE,
                            Connection_Type = Connection_Types.PointOnLine,
                            PSIZE1 = segment.SEGM_SOD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                            PSIZE2 = pnt.PSIZE,
                            PT_FROM1 = pnt.PNT,
                            PT_TO1 = pT_S,
                            LINE_NO_FULL = lineno_full,
                            LINE_NO_FULL2 = pnt.LINE_NO_FULL,
                            EL_ID2 = pnt.EL_ID,
                            SEGM_ID1 = SEGM_ID,
                            SEGM_ID2 = pnt.SEGM_ID
                        });
                        // Builds the preview pipe, shows it and marks it unselected. IsValid is
                        // the selection flag the list handlers toggle.
                        eL_3DTs.Last().CreatTempPipe();
                        frmSGenPLOT.MainViewPort.Children.Add(eL_3DTs.Last().V3D);
                        eL_3DTs.Last().IsValid = false;
                    }
                }
                // End-to-end candidates for the segment's end. The direction is reversed (end
                // point towards candidate) because the link runs from the end node out to the
                // other node.
                if (segment.SEGM_ETYPE == 0)
                {
                    Vector3D vector3d = segment.SEGM_EVT;
                    Vector3D vectorT = new Vector3D(pnt.PNT.X - pT_E.X, pnt.PNT.Y - pT_E.Y, pnt.PNT.Z - pT_E.Z);
                    vectorT.Normalize();
                    if (Vector3D.DotProduct(vector3d, vectorT) >= 0 || pT_E.DistanceTo(pnt.PNT) < Math.Max(3 * segment.SEGM_EOD, (EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 3000 : 120) * EL_PRITERO.GPS)
                    {
                        eL_3DTs.Add(new EL_3DT(sGen)
                        {
                            EL_FROM1 = segment.SEGM_ENODE,
                            EL_TO1 = pnt.NODE,
                            Connection_Type = Connection_Types.PointOnLine,
                            PSIZE1 = segment.SEGM_EOD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                            PSIZE2 = pnt.PSIZE,
                            PT_FROM1 = pT_E,
                            PT_TO1 = pnt.PNT,
                            LINE_NO_FULL = lineno_full1,
                            LINE_NO_FULL2 = pnt.LINE_NO_FULL,
                            EL_ID2 = pnt.EL_ID,
                            SEGM_ID1 = SEGM_ID,
                            SEGM_ID2 = pnt.SEGM_ID
                        });
                        eL_3DTs.Last().CreatTempPipe();
                        frmSGenPLOT.MainViewPort.Children.Add(eL_3DTs.Last().V3D);
                        eL_3DTs.Last().IsValid = false;
                    }
                }
            }
            //-------------------------------------
            //-------------------------------------
            var segm_ids = sGen.Segments.Where(r => r.IsValid && r.SEGM_ID != this.SEGM_ID && (r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1)).Select(r => r.SEGM_ID).ToList(); ;
            // Branch candidates for the start. For each pipe-carrying, non-IsRB element of the
            // other valid segments of type 0 or 1, it takes the foot of the perpendicular from the
            // start point onto that pipe.
            if (segment.SEGM_STYPE == 0)
            {
                var el_3ds = sGen.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID) && !r.IsRB && r.HasPipe);
                foreach (var el3d in el_3ds)
                {
                    // t is 1 at PT_PIPE_FROM and 0 at PT_PIPE_TO. Values outside [0, 1] mean the
                    // foot lies off the pipe and the element is skipped; this includes the -1
                    // returned for a zero-length pipe.
                    double min_dis = FindRightCrossPoint_t(pT_S, el3d.PT_PIPE_FROM, el3d.PT_PIPE_TO);
                    if (min_dis >= 0 && min_dis <= 1)
                    {
                        // Interpolates the foot point. Example: t = 0.7 between (0,0,0) and
                        // (10,0,0) gives (3,0,0).
                        Point3D pT_Near = new Point3D(min_dis * el3d.PT_PIPE_FROM.X + (1 - min_dis) * el3d.PT_PIPE_TO.X
                        , min_dis * el3d.PT_PIPE_FROM.Y + (1 - min_dis) * el3d.PT_PIPE_TO.Y
                        , min_dis * el3d.PT_PIPE_FROM.Z + (1 - min_dis) * el3d.PT_PIPE_TO.Z);
                        var vector3d = segment.SEGM_SVT;
                        Vector3D vector = new Vector3D(pT_S.X - pT_Near.X, pT_S.Y - pT_Near.Y, pT_S.Z - pT_Near.Z); //not normalized yet to get the distance
                        // Kept when the branch direction does not oppose SEGM_SVT, or when the
                        // foot is within half the segment's OD of the start point.
                        if (Vector3D.DotProduct(vector3d, vector) >= 0 || (pT_Near.DistanceTo(pT_S) < 0.5 * segment.SEGM_SOD * EL_PRITERO.GPS))
                        {
                            // EL_FROM1 = 0 marks a branch point with no node yet; cmdConnect_Click
                            // then creates a node there and splits the other pipe.
                            eL_3DTs.Add(new EL_3DT(sGen)
                            {
                                EL_FROM1 = 0,
                                EL_TO1 = segment.SEGM_SNODE,
                                Connection_Type = Connection_Types.PointAtTee,
                                PSIZE1 = segment.SEGM_SOD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                                PSIZE2 = el3d.PSIZE,
                                PT_FROM1 = pT_Near,
                                PT_TO1 = pT_S,
                                LINE_NO_FULL = lineno_full,
                                LINE_NO_FULL2 = el3d.LINE_NO_FULL,
                                EL_ID2 = el3d.EL_ID,
                                SEGM_ID1 = SEGM_ID,
                                SEGM_ID2 = el3d.SEGM_ID
                            });
                            // If the foot lies within d_near of the element's start or end point,
                            // the branch attaches to that existing node instead, and no split is
                            // requested later.
                            if (pT_Near.DistanceTo(el3d.PT_FROM) < d_near * EL_PRITERO.GPS) //near station 0
                            {
                                eL_3DTs.Last().EL_FROM1 = el3d.EL_FROM;
                                eL_3DTs.Last().PT_FROM1 = el3d.PT_FROM;
                            }
                            else if (pT_Near.DistanceTo(el3d.PT_TO) < d_near * EL_PRITERO.GPS)
                            {
                                eL_3DTs.Last().EL_FROM1 = el3d.EL_TO;
                                eL_3DTs.Last().PT_FROM1 = el3d.PT_TO;
                            }
                            eL_3DTs.Last().CreatTempPipe();
                            frmSGenPLOT.MainViewPort.Children.Add(eL_3DTs.Last().V3D);
                            eL_3DTs.Last().IsValid = false;
                            //-----
                            TEE_3D temp_tee3dt = new TEE_3D(eL_3DTs.Last().EL_FROM1)
                            {
                                TEE_PT = pT_Near,
                                HVT = new Vector3D(el3d.PT_TO.X - el3d.PT_FROM.X, el3d.PT_TO.Y - el3d.PT_FROM.Y, el3d.PT_TO.Z - el3d.PT_FROM.Z),
                                BVT = new Vector3D(pT_S.X - pT_Near.X, pT_S.Y - pT_Near.Y, pT_S.Z - pT_Near.Z),
                                HOD = el3d.NPS.OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS,
                                BOD = segment.SEGM_SOD * EL_PRITERO.GPS
                            };
                            temp_tee3dt.HVT.Normalize();
                            temp_tee3dt.BVT.Normalize();
                            temp_tee3dt.V3Ds_Create();
                            foreach (MeshElement3D v3D in temp_tee3dt.V3Ds)
                            {
                                frmSGenPLOT.MainViewPort.Children.Add(v3D);
                            }
                            temp_tee3dt.IsSelected = false;

                            // Linking the tee preview to its candidate lets the selection handlers
                            // highlight it and Window_Closing remove its meshes.
                            eL_3DTs.Last().TEE_3DT = temp_tee3dt;
                        }
                    }
                }
            }
            // Branch candidates for the segment's end, mirrored: the link runs from the end node
            // to the foot point, and any new node goes in EL_TO1.
            if (segment.SEGM_ETYPE == 0)
            {
                var el_3ds = sGen.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID) && !r.IsRB && r.HasPipe);
                foreach (var el3d in el_3ds)
                {
                    double min_dis = FindRightCrossPoint_t(pT_E, el3d.PT_PIPE_FROM, el3d.PT_PIPE_TO);
                    if (min_dis >= 0 && min_dis <= 1)
                    {
                        Point3D pT_Near = new Point3D(min_dis * el3d.PT_PIPE_FROM.X + (1 - min_dis) * el3d.PT_PIPE_TO.X
                        , min_dis * el3d.PT_PIPE_FROM.Y + (1 - min_dis) * el3d.PT_PIPE_TO.Y
                        , min_dis * el3d.PT_PIPE_FROM.Z + (1 - min_dis) * el3d.PT_PIPE_TO.Z);
                        var vector3d = segment.SEGM_EVT;
                        Vector3D vector = new Vector3D(pT_Near.X - pT_E.X, pT_Near.Y - pT_E.Y, pT_Near.Z - pT_E.Z);
                        // Unlike the start side, there is no distance fallback here; only the
                        // direction test against SEGM_EVT decides.
                        if (Vector3D.DotProduct(vector3d, vector) >= 0)
                        {
                            eL_3DTs.Add(new EL_3DT(sGen)
                            {
                                EL_FROM1 = segment.SEGM_ENODE,
                                EL_TO1 = 0,
                                Connection_Type = Connection_Types.PointAtTee,
                                PSIZE1 = segment.SEGM_EOD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                                PSIZE2 = el3d.PSIZE,
                                PT_FROM1 = pT_E,
                                PT_TO1 = pT_Near,
                                LINE_NO_FULL = lineno_full1,
                                LINE_NO_FULL2 = el3d.LINE_NO_FULL,
                                EL_ID2 = el3d.EL_ID,
                                SEGM_ID1 = SEGM_ID,
                                SEGM_ID2 = el3d.SEGM_ID
                            });

                            // Snap tolerance of 3 mm, converted for inch units (3 / 25.4 ≈ 0.118
                            // inch) and then scaled by GPS.
                            double d_near1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 3.0 / 25.4 : 3;
                            d_near1 *= EL_PRITERO.GPS;
                            if (pT_Near.DistanceTo(el3d.PT_FROM) < d_near1) //near station 0
                            {
                                eL_3DTs.Last().EL_TO1 = el3d.EL_FROM;
                                eL_3DTs.Last().PT_TO1 = el3d.PT_FROM;
                            }
                            else if (pT_Near.DistanceTo(el3d.PT_TO) < d_near1)
                            {
                                eL_3DTs.Last().EL_TO1 = el3d.EL_TO;
                                eL_3DTs.Last().PT_TO1 = el3d.PT_TO;
                            }
                            eL_3DTs.Last().CreatTempPipe();
                            frmSGenPLOT.MainViewPort.Children.Add(eL_3DTs.Last().V3D);
                            eL_3DTs.Last().IsValid = false;

                            // The tee is keyed by the branch node, which is 0 here unless the foot
                            // was snapped onto an existing node.
                            TEE_3D temp_tee3dt = new TEE_3D(eL_3DTs.Last().EL_TO1)
                            {
                                TEE_PT = pT_Near,
                                HVT = new Vector3D(el3d.PT_TO.X - el3d.PT_FROM.X, el3d.PT_TO.Y - el3d.PT_FROM.Y, el3d.PT_TO.Z - el3d.PT_FROM.Z),
                                BVT = new Vector3D(pT_E.X - pT_Near.X, pT_E.Y - pT_Near.Y, pT_E.Z - pT_Near.Z),
                                HOD = el3d.NPS.OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS,
                                BOD = segment.SEGM_EOD * EL_PRITERO.GPS
                            };
                            temp_tee3dt.HVT.Normalize();
                            temp_tee3dt.BVT.Normalize();
                            temp_tee3dt.V3Ds_Create();
                            foreach (MeshElement3D v3D in temp_tee3dt.V3Ds)
                            {
                                frmSGenPLOT.MainViewPort.Children.Add(v3D);
                            }
                            temp_tee3dt.IsSelected = false;

                            eL_3DTs.Last().TEE_3DT = temp_tee3dt;
                        }
                    }
                }
            }
            //-------------------------------------
            //-------------------------------------
            lstPoints.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointOnLine).OrderBy(r => r.DIS);
            // Both lists are sorted by DIS and stay live queries over eL_3DTs, so clearing or
            // refilling that list changes what they show.
            lstPoints2.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointAtTee).OrderBy(r => r.DIS);
            tbPoint.IsSelected = true;
            // Preselecting the first end-to-end candidate runs lstPoints_SelectionChanged, which
            // flags it and enables Connect.
            if (lstPoints.Items.Count > 0)
            {
                lstPoints.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears the flag on the previous choice, including its tee highlight, then flags the new
        /// choice. Connect is enabled only while an item is selected.
        /// </summary>
        private void lstPoints_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            foreach (EL_3DT eL_3D in eL_3DTs.Where(r => r.IsValid))
            {
                eL_3D.IsValid = false;
                if (eL_3D.TEE_3DT != null && eL_3D.TEE_3DT.IsSelected)
                {
                    eL_3D.TEE_3DT.IsSelected = false;
                }
            }
            if (lstPoints.SelectedIndex > -1)
            {
                (lstPoints.SelectedItem as EL_3DT).IsValid = true;
                cmdConnect.IsEnabled = true;
            }
            else
            {
                cmdConnect.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same as lstPoints_SelectionChanged but for branch candidates, which also highlight their
        /// tee preview. Every item here has a TEE_3DT, because Window_Activated always sets one for
        /// PointAtTee.
        /// </summary>
        private void lstPoints2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            foreach (EL_3DT eL_3D in eL_3DTs.Where(r => r.IsValid))
            {
                eL_3D.IsValid = false;
                if (eL_3D.TEE_3DT != null && eL_3D.TEE_3DT.IsSelected)
                {
                    eL_3D.TEE_3DT.IsSelected = false;
                }
            }
            if (lstPoints2.SelectedIndex > -1)
            {
                (lstPoints2.SelectedItem as EL_3DT).IsValid = true;
                (lstPoints2.SelectedItem as EL_3DT).TEE_3DT.IsSelected = true;
                cmdConnect.IsEnabled = true;
            }
            else
            {
                cmdConnect.IsEnabled = false;
            }
        }

        /// <summary>
        /// Commits the chosen candidate. It allocates or reuses the node at the far end, adds a
        /// connecting element unless the link has no length, and rewrites the segment's node memo.
        /// For a new tee node it splits the other pipe, then fills the result properties and
        /// closes.
        /// </summary>
        private void cmdConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Segment segment = sGen.Segments.Where(r => r.SEGM_ID == this.SEGM_ID).First();
            EL_3DT eL_3D;
            string temp1 = "-";
            if (selected_Connection_Type == Connection_Types.PointOnLine)
            {
                eL_3D = lstPoints.SelectedItem as EL_3DT;
            }
            else
            {
                eL_3D = lstPoints2.SelectedItem as EL_3DT;
            }
            // Length in model units. Anything under 3 mm or 0.125 inch counts as zero, meaning the
            // ends coincide and no new pipe is made.
            double line_length = (eL_3D.PT_FROM1 - eL_3D.PT_TO1).Length / EL_PRITERO.GPS;
            if (EL_PRITERO.UNIT_L == Unit_Ls.mm && line_length < 3) line_length = 0;
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch && line_length < 0.125) line_length = 0;

            // Next free node number: the next multiple of 10 above the highest existing node. Max
            // 1234 gives 1240, and max 1240 gives 1250. Max throws if there are no coordinate
            // rows.
            int cadd_station = (sGen.CII_COOR_TBLs.Max(r => r.COOR_NODE) / 10 + 1) * 10;

            // Coordinates are stored unscaled and minus this shift, reversing how the viewport
            // points were built.
            double dx = 0, dy = 0, dz = 0; CII_COOR_TBL.ReturnShiftXYZ(ref dx, ref dy, ref dz);
            // SNODE_CONN selects the start-side path; EL_FROM1 is then the node the segment's
            // start connects to.
            if (eL_3D.SNODE_CONN)
            {
                // 0 means the branch point has no node, so the other pipe must be split there.
                if (eL_3D.EL_FROM1 == 0)
                {
                    IsSplitRequired = true;
                    // A zero-length link puts the tee exactly at the segment's start node. That
                    // node is reused, and no coordinate row or element is added.
                    if (line_length == 0)
                    {
                        cadd_station = segment.SEGM_SNODE;
                        eL_3D.EL_FROM1 = cadd_station;
                    }
                    else
                    {
                        // Otherwise the new node number gets a coordinate row at the branch point.
                        eL_3D.EL_FROM1 = cadd_station;
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = cadd_station,
                            COOR_X = eL_3D.PT_FROM1.X / EL_PRITERO.GPS - dx,
                            COOR_Y = eL_3D.PT_FROM1.Y / EL_PRITERO.GPS - dy,
                            COOR_Z = eL_3D.PT_FROM1.Z / EL_PRITERO.GPS - dz,
                            COOR_REF_PSIZEN = eL_3D.PSIZE1.PSize_NPS_INCH(),
                            COOR_FID = -1,
                            COOR_UNIT_L = "MM",
                        });
                        // The memo lists the segment's nodes as -n-n-...-, and the new node is
                        // prefixed. Example: memo -10-20-30- and node 1240 give -1240-10-20-30-.
                        temp1 = $"-{eL_3D.EL_FROM1}{segment.SEGM_TBL.SEGM_MEMO}";
                        // The reference element is the one from the segment's first node to its
                        // second.
                        rEF_EL_ID = sGen.EL_3Ds.Where(r => r.EL_FROM == segment.SEGM_NODES[0] && r.EL_TO == segment.SEGM_NODES[1]).First().EL_ID;
                    }
                }
                else
                {
                    cadd_station = eL_3D.EL_FROM1;
                    // Coincident ends: instead of adding a pipe, the first element is rerouted to
                    // start at the existing node and the memo is rebuilt. Example: nodes 10, 20,
                    // 30 with node 500 give -500-20-30-. The window then closes early, so TEE_NODE
                    // stays 0 and no split happens.
                    if (line_length == 0)
                    {
                        CII_EL_TBL ell_tbl = sGen.CII_EL_TBLs.Where(r => r.EL_FROM == segment.SEGM_NODES[0] && r.EL_TO == segment.SEGM_NODES[1]).First();
                        ell_tbl.EL_FROM = eL_3D.EL_FROM1;
                        temp1 = "-" + eL_3D.EL_FROM1.ToString() + "-";
                        for (int i = 1; i < segment.SEGM_NODES.Count; i++)
                        {
                            temp1 = temp1 + segment.SEGM_NODES[i].ToString() + "-";
                        }
                        //----------------------
                        segment.SEGM_TBL.SEGM_MEMO = temp1;
                        segment.Update();
                        //----------------------
                        sEGM_ID2 = eL_3D.SEGM_ID2;
                        eL_ID = 0;
                        isYes = true;
                        this.Close();
                        return;

                    }
                    // A real gap to an existing node: the node is prefixed to the memo, and a
                    // connecting element is added further down.
                    temp1 = $"-{eL_3D.EL_FROM1}{segment.SEGM_TBL.SEGM_MEMO}";
                    rEF_EL_ID = sGen.EL_3Ds.Where(r => r.EL_FROM == segment.SEGM_NODES[0] && r.EL_TO == segment.SEGM_NODES[1]).First().EL_ID;
                }
            }
            else
            {
                // End side, mirrored: the new or existing node goes in EL_TO1 and is appended to
                // the memo.
                if (eL_3D.EL_TO1 == 0)
                {
                    IsSplitRequired = true;
                    if (line_length == 0)
                    {
                        cadd_station = segment.SEGM_ENODE;
                        eL_3D.EL_TO1 = cadd_station;
                    }
                    else
                    {
                        eL_3D.EL_TO1 = cadd_station;
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = cadd_station,
                            COOR_X = eL_3D.PT_TO1.X / EL_PRITERO.GPS - dx,
                            COOR_Y = eL_3D.PT_TO1.Y / EL_PRITERO.GPS - dy,
                            COOR_Z = eL_3D.PT_TO1.Z / EL_PRITERO.GPS - dz,
                            COOR_REF_PSIZEN = eL_3D.PSIZE1.PSize_NPS_INCH(),
                            COOR_FID = -1,
                            COOR_UNIT_L = "MM",
                        });
                        // Appends the node. Example: -10-20-30- with node 1240 gives
                        // -10-20-30-1240-.
                        temp1 = $"{segment.SEGM_TBL.SEGM_MEMO}{eL_3D.EL_TO1}-";
                        // The reference element is the segment's last one.
                        rEF_EL_ID = sGen.EL_3Ds.Where(r => r.EL_FROM == segment.SEGM_NODES[segment.SEGM_NODES.Count - 2] && r.EL_TO == segment.SEGM_NODES[segment.SEGM_NODES.Count - 1]).First().EL_ID;
                    }
                }
                else
                {
                    cadd_station = eL_3D.EL_TO1;
                    // Coincident ends: the last element is rerouted to end at the existing node.
                    // Example: nodes 10, 20, 30 with node 500 give -10-20-500-. The window then
                    // closes early.
                    if (line_length == 0)
                    {
                        CII_EL_TBL ell_tbl = sGen.CII_EL_TBLs.Where(r => r.EL_FROM == segment.SEGM_NODES[segment.SEGM_NODES.Count - 2] && r.EL_TO == segment.SEGM_NODES[segment.SEGM_NODES.Count - 1]).First();
                        ell_tbl.EL_TO = eL_3D.EL_TO1;
                        temp1 = "-";
                        for (int i = 0; i < segment.SEGM_NODES.Count - 1; i++)
                        {
                            temp1 = temp1 + segment.SEGM_NODES[i].ToString() + "-";
                        }
                        temp1 = temp1 + eL_3D.EL_TO1.ToString() + "-";
                        //----------------------
                        segment.SEGM_TBL.SEGM_MEMO = temp1;
                        segment.Update();
                        //----------------------
                        sEGM_ID2 = eL_3D.SEGM_ID2;
                        eL_ID = 0;
                        isYes = true;
                        this.Close();
                        return;
                    }
                    temp1 = $"{segment.SEGM_TBL.SEGM_MEMO}{eL_3D.EL_TO1}-";
                    rEF_EL_ID = sGen.EL_3Ds.Where(r => r.EL_FROM == segment.SEGM_NODES[segment.SEGM_NODES.Count - 2] && r.EL_TO == segment.SEGM_NODES[segment.SEGM_NODES.Count - 1]).First().EL_ID;
                }
            }

            // Adds the connecting element with the next free id and binds it to the candidate. It
            // is updated from the reference element's table, then the candidate joins the model's
            // elements before the new memo is applied.
            if (line_length > 0)
            {
                int elid = sGen.CII_EL_TBLs.Max(r => r.EL_ID) + 1;
                sGen.CII_EL_TBLs.Add(new CII_EL_TBL { EL_ID = elid, EL_FROM = eL_3D.EL_FROM1, EL_TO = eL_3D.EL_TO1 });


                eL_3D.Set_EL_TBL(sGen.CII_EL_TBLs.Last());
                // Every path reaching here with a positive length has set REF_EL_ID above.
                eL_3D.Update(sGen.CII_EL_TBLs.Where(r => r.EL_ID == this.REF_EL_ID).First());
                eL_3D.DColor = Brushes.Blue;



                sGen.EL_3Ds.Add(eL_3D);
                segment.Update(temp1);
            }
            // End-to-end links need no tee, so TEE_NODE is 0.
            if (selected_Connection_Type == Connection_Types.PointOnLine)
            {
                tEE_NODE = 0;
                sEGM_ID2 = eL_3D.SEGM_ID2;
            }
            else
            {
                // For a branch, the tee sits at the node chosen above: a new node, the reused
                // segment end, or a snapped existing node.
                tEE_NODE = cadd_station;
                sEGM_ID2 = eL_3D.SEGM_ID2;
                tEE_TYPE = (TEE_TYPES)cmbTEE_TYPE.SelectedItem;
                // Splits the pipe the branch lands on into two elements that meet at the tee node.
                if (this.IsSplitRequired)
                {
                    // The original element keeps its id and start node, but its end moves to the
                    // tee node.
                    eL_ID1 = eL_3D.EL_ID2;
                    var eL_3D1 = sGen.EL_3Ds.Where(r => r.EL_ID == eL_ID1).First();
                    int elto = eL_3D1.EL_TO;
                    eL_3D1.EL_TBL.EL_TO = tEE_NODE;
                    eL_3D1.Update();

                    // The second half gets the next free id, runs from the tee node to the old end
                    // node, and takes its line number and table data from the original.
                    eL_ID2 = sGen.CII_EL_TBLs.Max(r => r.EL_ID) + 1;
                    CII_EL_TBL temp_Ell = new CII_EL_TBL { EL_ID = eL_ID2, EL_FROM = tEE_NODE, EL_TO = elto };
                    sGen.CII_EL_TBLs.Add(temp_Ell);

                    EL_3D eL_3D2 = new EL_3D(sGen, temp_Ell)
                    {
                        LINE_NO_FULL = eL_3D1.LINE_NO_FULL
                    };
                    sGen.EL_3Ds.Add(eL_3D2);
                    eL_3D2.Update(eL_3D1.EL_TBL);

                    Segment temp_segm = sGen.Segments.Where(r => r.SEGM_ID == sEGM_ID2).First();
                    // Inserts the tee node into the other segment's memo between the split
                    // element's two ends. Example: -10-20-30- with element 20→30 and tee 1240
                    // becomes -10-20-1240-30-.
                    temp_segm.Update(temp_segm.SEGM_TBL.SEGM_MEMO.Replace($"-{eL_3D1.EL_FROM}-{eL_3D2.EL_TO}-", $"-{eL_3D1.EL_FROM}-{tEE_NODE}-{eL_3D2.EL_TO}-"));
                    // Mesh changes are only queued in EL_3D.ToBeDeleted3D and ToBeAdded3D here.
                    // The old mesh is replaced by a pipe from the original pipe start to the tee
                    // point.
                    EL_3D.ToBeDeleted3D.Add(eL_3D1.V3D);

                    bool bend_aux_exists = false;
                    // A bend auxiliary belongs to the far end, so it moves from the first half to
                    // the second.
                    if (eL_3D1.EL_TBL.EL_BENDAUX > 0)
                    {
                        eL_3D2.EL_TBL.EL_BENDAUX = eL_3D1.EL_TBL.EL_BENDAUX;
                        eL_3D1.EL_TBL.EL_BENDAUX = 0;
                        bend_aux_exists = true;
                    }
                    // End of the original pipe, saved for the straight second half.
                    Point3D pnt2 = new Point3D(eL_3D1.PT_PIPE_TO.X, eL_3D1.PT_PIPE_TO.Y, eL_3D1.PT_PIPE_TO.Z);
                    MeshPipe3D mesh1 = new MeshPipe3D()
                    {
                        Point1 = new Point3D(eL_3D1.PT_PIPE_FROM.X, eL_3D1.PT_PIPE_FROM.Y, eL_3D1.PT_PIPE_FROM.Z),
                        Point2 = new Point3D(eL_3D.TEE_3DT.TEE_PT.X, eL_3D.TEE_3DT.TEE_PT.Y, eL_3D.TEE_3DT.TEE_PT.Z),
                        Diameter = eL_3D1.EL_TBL.EL_OD * EL_PRITERO.GPS,
                        Fill = eL_3D1.DColor
                    };
                    mesh1.Create();
                    //---------------------
                    eL_3D1.V3D = mesh1;
                    EL_3D.ToBeAdded3D.Add(mesh1);
                    //---------------------

                    eL_3D2.DColor = Brushes.Blue;
                    if (bend_aux_exists)
                    {
                        // Rebuilds the bend at the second half's end node as an elbow mesh:
                        // straight from the tee point to the bend start, then the arc.
                        CII_BEND_TBL bend_tbl = sGen.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eL_3D2.EL_TO).First();
                        // Tangent length R·tan(θ/2). Example: R 228.6 and 90° give 228.6.
                        double bRL = bend_tbl.BEND_R * Math.Tan(bend_tbl.BEND_DEG / 2 * Math.PI / 180);
                        CII_COOR_TBL temp = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == eL_3D2.EL_TO).First();

                        // Element of the same segment that leaves the bend node; it gives the
                        // direction after the bend.
                        CII_EL_TBL ctmp = sGen.CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == eL_3D2.SEGM_ID && r.EL_FROM == eL_3D2.EL_TO).First();
                        //---------------- two segment elbow out and in points -------------------
                        Point3D pnt1_BND = new Point3D(eL_3D.TEE_3DT.TEE_PT.X, eL_3D.TEE_3DT.TEE_PT.Y, eL_3D.TEE_3DT.TEE_PT.Z);
                        // Bend node. The arc starts one tangent length back along the incoming
                        // direction and ends one tangent length forward along the outgoing one.
                        Point3D pntA_BND1 = new Point3D(temp.COOR_X9 * EL_PRITERO.GPS, temp.COOR_Y9 * EL_PRITERO.GPS, temp.COOR_Z9 * EL_PRITERO.GPS);
                        Point3D pntA_BND2 = Point3D.Add(pntA_BND1, -(bRL * EL_PRITERO.GPS) * new Vector3D(eL_3D2.EL_TBL.EL_REF_VX, eL_3D2.EL_TBL.EL_REF_VY, eL_3D2.EL_TBL.EL_REF_VZ));
                        Point3D pntB_BND1 = Point3D.Add(pntA_BND1, (bRL * EL_PRITERO.GPS) * new Vector3D(ctmp.EL_REF_VX, ctmp.EL_REF_VY, ctmp.EL_REF_VZ));
                        Point3D pntC_BND1 = MyFunctions.Get_Bend_Centre_PT(pntA_BND2, pntB_BND1, pntA_BND1);
                        MeshElbow3D mesh4 = new MeshElbow3D()
                        {
                            Point1 = pnt1_BND,
                            Point2 = pntB_BND1,
                            PointA = pntA_BND2,
                            PointB = pntA_BND1,
                            PointC = pntC_BND1,
                            Diameter = eL_3D2.EL_TBL.EL_OD * EL_PRITERO.GPS,
                            Fill = eL_3D2.DColor
                        };
                        mesh4.Create();
                        //---------------------
                        eL_3D2.V3D = mesh4;
                        EL_3D.ToBeAdded3D.Add(mesh4);
                    }
                    else
                    {
                        // Without a bend, the second half is a straight pipe from the tee point to
                        // the original pipe end.
                        MeshPipe3D mesh4 = new MeshPipe3D()
                        {
                            Point1 = new Point3D(eL_3D.TEE_3DT.TEE_PT.X, eL_3D.TEE_3DT.TEE_PT.Y, eL_3D.TEE_3DT.TEE_PT.Z),
                            Point2 = pnt2,
                            Diameter = eL_3D2.EL_TBL.EL_OD * EL_PRITERO.GPS,
                            Fill = eL_3D2.DColor
                        };
                        mesh4.Create();
                        //---------------------
                        eL_3D2.V3D = mesh4;
                        EL_3D.ToBeAdded3D.Add(mesh4);
                    }


                }
            }
            //-----------------
            if (eL_3D.EL_TBL != null) eL_ID = eL_3D.EL_ID; else eL_ID = 0;
            // The line above leaves EL_ID at 0 when no element was added. IsYes marks a completed
            // connection for the caller.
            isYes = true;
            this.Close();
        }

        /// <summary>
        /// Returns the parameter t of the foot of the perpendicular from pT0 onto the line through
        /// pT1 and pT2; the foot is t·pT1 + (1 − t)·pT2.
        /// </summary>
        private double FindRightCrossPoint_t(Point3D pT0, Point3D pT1, Point3D pT2)
        {
            double t_Near = -1;
            // a = −|pT1 − pT2|², which is zero only when the two points coincide; in that case -1
            // is returned.
            double a = 2 * pT1.X * pT2.X - Math.Pow(pT1.X, 2) - Math.Pow(pT2.X, 2);
            a += 2 * pT1.Y * pT2.Y - Math.Pow(pT1.Y, 2) - Math.Pow(pT2.Y, 2);
            a += 2 * pT1.Z * pT2.Z - Math.Pow(pT1.Z, 2) - Math.Pow(pT2.Z, 2);
            if (a == 0) return t_Near;
            // b = (pT1 − pT2)·(pT2 − pT0), so b / a = (pT1 − pT2)·(pT0 − pT2) / |pT1 − pT2|².
            // Example: pT1 (0,0,0), pT2 (10,0,0) and pT0 (3,4,0) give 70 / 100 = 0.7.
            double b = -Math.Pow(pT2.X, 2) + pT2.X * pT1.X + pT0.X * (pT2.X - pT1.X);
            b += -Math.Pow(pT2.Y, 2) + pT2.Y * pT1.Y + pT0.Y * (pT2.Y - pT1.Y);
            b += -Math.Pow(pT2.Z, 2) + pT2.Z * pT1.Z + pT0.Z * (pT2.Z - pT1.Z);
            t_Near = b / a;

            return t_Near;
        }

        /// <summary>
        /// Reports whether pT_TEE lies within a bend's tangent length of an element end that
        /// carries a bend. The start end is checked first, then the end.
        /// </summary>
        private bool IsOnElbow(EL_3D eL_3D, Point3D pT_TEE)
        {
            double b_deg = 0;
            bool res = false;
            List<int> nodelist = sGen.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
            if (nodelist.Contains(eL_3D.EL_FROM))
            {
                CII_BEND_TBL cII_BEND_TBL = sGen.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eL_3D.EL_FROM).First();
                b_deg = cII_BEND_TBL.BEND_DEG;
                // Angles above 95° are reduced by 90 before the tangent length is taken. Example:
                // 120° becomes 30°, giving R·tan 15°.
                if (b_deg > 95) b_deg -= 90;
                if (eL_3D.PT_FROM.DistanceTo(pT_TEE) < cII_BEND_TBL.BEND_R * Math.Tan(b_deg / 2 * Math.PI / 180))
                {
                    res = true;
                }
            }
            if (!res && nodelist.Contains(eL_3D.EL_TO))
            {
                CII_BEND_TBL cII_BEND_TBL = sGen.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eL_3D.EL_TO).First();
                b_deg = cII_BEND_TBL.BEND_DEG;
                if (b_deg > 95) b_deg -= 90;
                if (eL_3D.PT_TO.DistanceTo(pT_TEE) < cII_BEND_TBL.BEND_R * Math.Tan(b_deg / 2 * Math.PI / 180))
                {
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Switches the connection type to the tab's list and re-flags that list's selection,
        /// choosing its first item if none is selected. Connect is disabled when the list is empty.
        /// </summary>
        private void TabChanged(object sender, RoutedEventArgs e)
        {
            //unselect all
            foreach (EL_3DT eL_3D in eL_3DTs.Where(r => r.IsValid))
            {
                eL_3D.IsValid = false;
                if (eL_3D.TEE_3DT != null && eL_3D.TEE_3DT.IsSelected)
                {
                    eL_3D.TEE_3DT.IsSelected = false;
                }
            }
            if (((sender as TabItem).Name == "tbPoint"))
            {
                selected_Connection_Type = Connection_Types.PointOnLine;
                if (lstPoints.HasItems && lstPoints.SelectedIndex == -1)
                {
                    // Setting SelectedItem raises lstPoints_SelectionChanged, which flags the item
                    // and enables Connect.
                    lstPoints.SelectedItem = lstPoints.Items[0];
                }
                else if (lstPoints.HasItems && lstPoints.SelectedIndex != -1)
                {
                    (lstPoints.SelectedItem as EL_3DT).IsValid = true;
                    cmdConnect.IsEnabled = true;
                }
                else
                {
                    cmdConnect.IsEnabled = false;
                }
            }
            else
            {
                selected_Connection_Type = Connection_Types.PointAtTee;
                if (lstPoints2.HasItems && lstPoints2.SelectedIndex == -1)
                {
                    lstPoints2.SelectedItem = lstPoints2.Items[0];
                }
                else if (lstPoints2.HasItems && lstPoints2.SelectedIndex != -1)
                {
                    (lstPoints2.SelectedItem as EL_3DT).IsValid = true;
                    (lstPoints2.SelectedItem as EL_3DT).TEE_3DT.IsSelected = true;
                    cmdConnect.IsEnabled = true;
                }
                else
                {
                    cmdConnect.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Zooms onto this segment's elements plus the element the chosen candidate connects to,
        /// then enables the zoom bar at value 1.
        /// </summary>
        private void cmdZoom_Click(object sender, RoutedEventArgs e)
        {
            List<int> idx = sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID).Select(r => r.EL_ID).ToList();
            if (selected_Connection_Type == Connection_Types.PointOnLine && lstPoints.SelectedIndex > -1)
            {
                idx.Add((lstPoints.SelectedItem as EL_3DT).EL_ID2);
            }
            else if (selected_Connection_Type == Connection_Types.PointAtTee && lstPoints2.SelectedIndex > -1)
            {
                idx.Add((lstPoints2.SelectedItem as EL_3DT).EL_ID2);
            }
            frmSGenPLOT.ZoomELs(idx);
            // Value is set before IsEnabled. If the bar was still disabled, the resulting
            // ValueChanged is ignored by scrbarZoom_ValueChanged.
            scrbarZoom.Value = 1.0;
            scrbarZoom.IsEnabled = true;
            scrbarZoom.Background = Brushes.SkyBlue;
        }

        private void scrbarZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            if (scrbarZoom.IsEnabled)
            {
                List<int> idx = sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID).Select(r => r.EL_ID).ToList();
                if (selected_Connection_Type == Connection_Types.PointOnLine && lstPoints.SelectedIndex > -1)
                {
                    idx.Add((lstPoints.SelectedItem as EL_3DT).EL_ID2);
                }
                else if (selected_Connection_Type == Connection_Types.PointAtTee && lstPoints2.SelectedIndex > -1)
                {
                    idx.Add((lstPoints2.SelectedItem as EL_3DT).EL_ID2);
                }
                // Zoom factor is (10 + value) / 10: value 0 gives 1.0, 1 gives 1.1, and 5 gives
                // 1.5.
                frmSGenPLOT.ZoomELs(idx, (10 + scrbarZoom.Value) / 10);
            }
        }

        private void cmdCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Removes each candidate's preview pipe and tee meshes from the viewport, then empties the
        /// list. Window_Activated also calls it to clear old previews before rebuilding.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (EL_3DT eL_3D in eL_3DTs)
            {
                frmSGenPLOT.MainViewPort.Children.Remove(eL_3D.V3D);
                if (eL_3D.TEE_3DT != null)
                {
                    foreach (MeshElement3D v3D in eL_3D.TEE_3DT.V3Ds)
                    {
                        frmSGenPLOT.MainViewPort.Children.Remove(v3D);
                    }
                }

            }
            eL_3DTs.Clear();
        }

        /// <summary>
        /// Filters both lists to same-line-number candidates, or restores them, then tries to keep
        /// the previous choice selected.
        /// </summary>
        private void chkLineNo_Click(object sender, RoutedEventArgs e)
        {
            // Starts as a new EL_3DT that belongs to neither list. If nothing was selected,
            // assigning it later selects nothing, leaving SelectedIndex at -1 and Connect
            // disabled.
            EL_3DT el3d = new EL_3DT(sGen);
            if (selected_Connection_Type == Connection_Types.PointOnLine && lstPoints.SelectedIndex > -1)
            {
                el3d = lstPoints.SelectedItem as EL_3DT;
            }
            else if (selected_Connection_Type == Connection_Types.PointAtTee && lstPoints2.SelectedIndex > -1)
            {
                el3d = lstPoints2.SelectedItem as EL_3DT;
            }

            if (chkLineNo.IsChecked.GetValueOrDefault())
            {
                lstPoints.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointOnLine && r.IsSameLineNo).OrderBy(r => r.DIS);
                lstPoints2.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointAtTee && r.IsSameLineNo).OrderBy(r => r.DIS);
            }
            else
            {
                lstPoints.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointOnLine).OrderBy(r => r.DIS);
                lstPoints2.ItemsSource = eL_3DTs.Where(r => r.Connection_Type == Connection_Types.PointAtTee).OrderBy(r => r.DIS);
            }

            if (selected_Connection_Type == Connection_Types.PointOnLine)
            {
                if (lstPoints.HasItems)
                {
                    // If the previous choice was filtered out, this assignment selects nothing and
                    // Connect is disabled.
                    lstPoints.SelectedItem = el3d;
                    cmdConnect.IsEnabled = lstPoints.SelectedIndex > -1;
                }
                else
                {
                    cmdConnect.IsEnabled = false;
                }
            }
            else if (selected_Connection_Type == Connection_Types.PointAtTee)
            {
                if (lstPoints2.HasItems)
                {
                    lstPoints2.SelectedItem = el3d;
                    cmdConnect.IsEnabled = lstPoints2.SelectedIndex > -1;
                }
                else
                {
                    cmdConnect.IsEnabled = false;
                }
            }

        }
    }

}
