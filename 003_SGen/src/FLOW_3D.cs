/*
 * Builds and holds the 3D flow-direction markers for one pipe segment. AddV3D draws one arrow
 * beside the segment start (V3Ds_S) and one beside its end (V3Ds_E); Draw_Flow_Dir builds each
 * arrow from a connector pipe, a sphere, a shaft pipe and a cone. The side each arrow is offset to
 * depends on the segment vector and on elements in sGen.EL_3Ds that share the start or end node.
 * The axis chosen for the start arrow is kept in flow_dir and steers the choice for the end arrow.
 * The boolean properties then change visibility or fill across whatever parts the latest AddV3D
 * call stored.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public class FLOW_3D
    {
        public static double SCALE = 1;
        /// <summary>
        /// Fill used while not selected; Draw_Flow_Dir also creates every part with this fill.
        /// </summary>
        public static Brush DColor = Brushes.PaleVioletRed;
        /// <summary>
        /// Fill applied to all start and end parts while IsSelected is true.
        /// </summary>
        public static Brush SColor = Brushes.Red;

        private bool isSelected = false;
        private bool isVisible_S = true;
        private bool isVisible_E = true;
        private bool isValid = true;

        /// <summary>
        /// The four start-arrow parts in the order connector, sphere, shaft, cone; AddV3D rebuilds
        /// this list and V3Ds_E on every call.
        /// </summary>
        public List<MeshElement3D> V3Ds_S = new List<MeshElement3D>();
        public List<MeshElement3D> V3Ds_E = new List<MeshElement3D>();

        public int SEGM_ID;
        public SGen sGen;
        /// <summary>
        /// Sets Visible on every start and end part at once without touching isVisible_S or
        /// isVisible_E, so a later write to IsVisible_S or IsVisible_E sets Visible again on those
        /// parts regardless of this flag.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }

            set
            {
                isValid = value;

                foreach (var V3D in V3Ds_S) V3D.Visible = isValid;
                foreach (var V3D in V3Ds_E) V3D.Visible = isValid;
            }
        }
        /// <summary>
        /// Only recolours parts already in the lists; parts made by a later AddV3D call start with
        /// DColor until this is set again.
        /// </summary>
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
                    foreach (var V3D in V3Ds_S) V3D.Fill = FLOW_3D.SColor;
                    foreach (var V3D in V3Ds_E) V3D.Fill = FLOW_3D.SColor;
                }
                else
                {
                    foreach (var V3D in V3Ds_S) V3D.Fill = FLOW_3D.DColor;
                    foreach (var V3D in V3Ds_E) V3D.Fill = FLOW_3D.DColor;

                }
            }
        }
        /// <summary>
        /// Acts on the start parts only; AddV3D ends by setting this and IsVisible_E to false, so
        /// fresh markers stay hidden until shown.
        /// </summary>
        public bool IsVisible_S
        {
            get
            {
                return isVisible_S;
            }

            set
            {
                isVisible_S = value;

                foreach (var V3D in V3Ds_S) V3D.Visible = isVisible_S;
            }
        }
        public bool IsVisible_E
        {
            get
            {
                return isVisible_E;
            }

            set
            {
                isVisible_E = value;

                foreach (var V3D in V3Ds_E) V3D.Visible = isVisible_E;
            }
        }

        public FLOW_3D(SGen _sgen)
        {
            sGen = _sgen;
        }
        /// <summary>
        /// Distances are model values times EL_PRITERO.GPS. Each arrow sits beside its segment
        /// point, offset by that end's outside diameter along one world axis, and points along the
        /// segment's start or end vector.
        /// </summary>
        public void AddV3D(Segment segment)
        {
            Point3D PT0;
            Point3D PT1;
            Vector3D V1;
            PipeVisual3D part0 = new PipeVisual3D();
            SphereVisual3D part1 = new SphereVisual3D();
            PipeVisual3D part2 = new PipeVisual3D();
            TruncatedConeVisual3D part3 = new TruncatedConeVisual3D();

            // d becomes Draw_Flow_Dir's radius (shaft diameter, cone base radius, cone height 3d)
            // and h its len (shaft length), both multiplied by flow_scale first.
            double flow_scale = 1;
            double d = 50 * EL_PRITERO.GPS;
            double h = 150 * EL_PRITERO.GPS;

            string flow_dir = "";

            // Clearing first makes a repeat call replace the stored parts instead of appending a
            // second set.
            V3Ds_S.Clear();
            V3Ds_E.Clear();

            PT0 = new Point3D(segment.SEGM_SPT.X * EL_PRITERO.GPS, segment.SEGM_SPT.Y * EL_PRITERO.GPS, segment.SEGM_SPT.Z * EL_PRITERO.GPS);
            V1 = segment.SEGM_SVT;
            // Dividing by 25.4 (millimetres per inch) gives the imperial sizes: h ≈ 5.91 and d ≈
            // 1.97, both times EL_PRITERO.GPS.
            if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
            {
                h = 150 / 25.4 * EL_PRITERO.GPS;
                d = 50 / 25.4 * EL_PRITERO.GPS;
            }
            // EL_PRITERO.GPS cancels out here. For example, metric OD 300 gives 300 / 150 = 2, and OD
            // 50 gives 0.33, which is clamped up to 0.5.
            flow_scale = Math.Max(0.5, segment.SEGM_SOD * EL_PRITERO.GPS / h);
            // A start vector with |Y| below 0.1 counts as horizontal, so the arrow is lifted by
            // the outside diameter along +Y.
            if (Math.Abs(V1.Y) < 0.1)
            {
                PT1 = Point3D.Add(PT0, new Vector3D(0, segment.SEGM_SOD * EL_PRITERO.GPS, 0));
                flow_dir = "Y";

                // For start type 1, an element leaving the start node upward (EL_REF_VY > 0.9) or
                // entering it downward (EL_REF_VY < -0.9) moves the offset to a horizontal axis
                // across the segment: Z when the segment runs along X, otherwise X.
                if(segment.SEGM_STYPE == 1)
                {
                    var H_EL = sGen.EL_3Ds.Where(r => (r.EL_TBL.EL_REF_VY > 0.9 && r.EL_FROM == segment.SEGM_SNODE) || (r.EL_TBL.EL_REF_VY < -0.9 && r.EL_TO == segment.SEGM_SNODE)).FirstOrDefault();
                    if(H_EL != null)
                    {
                        if(Math.Abs(V1.X) > 0.9)
                        {
                            flow_dir = "Z";
                            PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_SOD * EL_PRITERO.GPS));
                        }
                        else
                        {
                            flow_dir = "X";
                            PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_SOD * EL_PRITERO.GPS, 0, 0));
                        }
                    }
                }
            }
            else
            {
                // For a non-horizontal start, the first other element touching the start node
                // decides: if it spans more in X than in Z, the offset goes along Z, otherwise
                // along X; with no such element it defaults to X.
                var conn = sGen.EL_3Ds.Where(r => r.SEGM_ID != segment.SEGM_ID && (segment.SEGM_SNODE == r.EL_FROM || segment.SEGM_SNODE == r.EL_TO)).FirstOrDefault();
                if (conn != null)
                {
                    if (Math.Abs(conn.PT_FROM.X - conn.PT_TO.X) > Math.Abs(conn.PT_FROM.Z - conn.PT_TO.Z))
                    {
                        flow_dir = "Z";
                        PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_SOD * EL_PRITERO.GPS));
                    }
                    else
                    {

                        flow_dir = "X";
                        PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_SOD * EL_PRITERO.GPS, 0, 0));
                    }
                }
                else
                {
                    flow_dir = "X";
                    PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_SOD * EL_PRITERO.GPS, 0, 0));
                }
            }

            part0 = new PipeVisual3D();
            part1 = new SphereVisual3D();
            part2 = new PipeVisual3D();
            part3 = new TruncatedConeVisual3D();

            // flagType 0 puts the arrow's tail at PT1 and runs the connector from the segment
            // point to PT1.
            Draw_Flow_Dir(0, PT0, PT1, V1, d * flow_scale, h * flow_scale, ref part0, ref part1, ref part2, ref part3);
            V3Ds_S.Add(part0);
            V3Ds_S.Add(part1);
            V3Ds_S.Add(part2);
            V3Ds_S.Add(part3);

            PT0 = new Point3D();
            PT1 = new Point3D();
            PT0 = new Point3D(segment.SEGM_EPT.X * EL_PRITERO.GPS, segment.SEGM_EPT.Y * EL_PRITERO.GPS, segment.SEGM_EPT.Z * EL_PRITERO.GPS);
            V1 = segment.SEGM_EVT;
            // Uses the end diameter, so the start and end arrows can differ in size.
            flow_scale = Math.Max(0.5, segment.SEGM_EOD * EL_PRITERO.GPS / h);
            // The end offset keeps the start's axis when the end vector is across it (X kept if
            // V1.X is near 0, Z kept if V1.Z is near 0); otherwise it falls back to Y.
            if (Math.Abs(segment.SEGM_EVT.Y) < 0.1)
            {
                if (flow_dir == "X" && Math.Abs(V1.X) < 0.1)
                {
                    PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_EOD * EL_PRITERO.GPS, 0, 0));
                }
                else if (flow_dir == "Z" && Math.Abs(V1.Z) < 0.1)
                {
                    PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_EOD * EL_PRITERO.GPS));
                }
                else
                {
                    flow_dir = "Y";
                    PT1 = Point3D.Add(PT0, new Vector3D(0, segment.SEGM_EOD * EL_PRITERO.GPS, 0));
                }

                // Pulls the arrow back by its full length, shaft h plus cone 3d, both scaled. The
                // cone tip then lands on the offset point instead of past the segment end. Metric
                // at scale 1: 150 + 150 = 300 × EL_PRITERO.GPS.
                PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));

                // For end type 1, a Y offset is moved off Y by the same upward/downward element
                // test as at the start. Any other offset switches to Y when a horizontal element
                // touches the end node and the segment runs along X. Each switch rebuilds PT1 from
                // PT0, so the pull-back is applied again.
                if (segment.SEGM_ETYPE == 1)
                {
                    if(flow_dir == "Y")
                    {
                        var H_EL = sGen.EL_3Ds.Where(r => (r.EL_TBL.EL_REF_VY > 0.9 && r.EL_FROM == segment.SEGM_ENODE) || (r.EL_TBL.EL_REF_VY < -0.9 && r.EL_TO == segment.SEGM_ENODE)).FirstOrDefault();
                        if (H_EL != null)
                        {
                            if (Math.Abs(V1.X) > 0.9)
                            {
                                flow_dir = "Z";
                                PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_EOD * EL_PRITERO.GPS));
                                PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                            }
                            else
                            {
                                flow_dir = "X";
                                PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_EOD * EL_PRITERO.GPS, 0, 0));
                                PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                            }
                        }
                    }
                    else
                    {
                        var H_EL = sGen.EL_3Ds.Where(r => Math.Abs(r.EL_TBL.EL_REF_VY) < 0.1 && (r.EL_FROM == segment.SEGM_ENODE || r.EL_TO == segment.SEGM_ENODE)).FirstOrDefault();
                        if(H_EL != null)
                        {
                            if(Math.Abs(V1.X) > 0.9)
                            {
                                flow_dir = "Y";
                                PT1 = Point3D.Add(PT0, new Vector3D(0, segment.SEGM_EOD * EL_PRITERO.GPS, 0));
                                PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                            }
                        }
                    }
                }
            }
            else
            {
                // For a non-horizontal end, Z is kept only when flow_dir is already Z and the
                // neighbour's EL_REF_VX exceeds 0.9 in magnitude; every other case, including a Y
                // carried over from the start, offsets along X. With no neighbour, Z is kept if
                // flow_dir is Z, otherwise X.
                var conn = sGen.EL_3Ds.Where(r => r.SEGM_ID != segment.SEGM_ID && (segment.SEGM_ENODE == r.EL_FROM || segment.SEGM_ENODE == r.EL_TO)).FirstOrDefault();
                if (conn != null)
                {
                    if (flow_dir == "Z" && Math.Abs(conn.EL_TBL.EL_REF_VX) > 0.9)
                    {
                        PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_EOD * EL_PRITERO.GPS));
                        PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                    }
                    else
                    {
                        PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_EOD * EL_PRITERO.GPS, 0, 0));
                        PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                    }
                }
                else
                {
                    if (flow_dir == "Z")
                    {
                        PT1 = Point3D.Add(PT0, new Vector3D(0, 0, segment.SEGM_EOD * EL_PRITERO.GPS));
                        PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                    }
                    else
                    {
                        PT1 = Point3D.Add(PT0, new Vector3D(segment.SEGM_EOD * EL_PRITERO.GPS, 0, 0));
                        PT1 = Point3D.Add(PT1, Vector3D.Multiply(-flow_scale * (h + d * 3), V1));
                    }
                }
            }
            part0 = new PipeVisual3D();
            part1 = new SphereVisual3D();
            part2 = new PipeVisual3D();
            part3 = new TruncatedConeVisual3D();

            // flagType 1 runs the connector from the segment end to PT1 advanced by the whole
            // arrow length. That undoes the pull-back, so the connector meets the cone tip at the
            // unshifted offset point; metric at scale 1 that is 300 × EL_PRITERO.GPS past PT1
            // along V1.
            Draw_Flow_Dir(1, PT0, PT1, V1, d * flow_scale, h * flow_scale, ref part0, ref part1, ref part2, ref part3);

            V3Ds_E.Add(part0);
            V3Ds_E.Add(part1);
            V3Ds_E.Add(part2);
            V3Ds_E.Add(part3);

            IsVisible_S = false;
            IsVisible_E = false;
        }

        /// <summary>
        /// Replaces the four ref parts with one arrow starting at PT1 along V1. radius sets the
        /// sphere (0.7 × radius), the shaft diameter and the cone base, and the cone is 3 × radius
        /// tall. len is the shaft length, and flagType picks where connector part0 ends.
        /// </summary>
        private void Draw_Flow_Dir(int flagType, Point3D PT0, Point3D PT1, Vector3D V1, double radius, double len,
            ref PipeVisual3D part0,
            ref SphereVisual3D part1,
            ref PipeVisual3D part2,
            ref TruncatedConeVisual3D part3
        )
        {
            // Connector thickness: 10 × EL_PRITERO.GPS metric, about 0.39 × EL_PRITERO.GPS in feet.
            double wide = 10 * EL_PRITERO.GPS;
            if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                wide = 10 / 25.4 * EL_PRITERO.GPS;

            part1 = new SphereVisual3D { Center = PT1 , Radius = radius * 0.7, Fill = DColor };

            Point3D PT10 = Point3D.Add(PT1, Vector3D.Multiply(len, V1));

            part2 = new PipeVisual3D() { Diameter = radius , Fill = DColor};
            part2.Point1 = PT1;
            part2.Point2 = PT10;


            // The tip radius is a fixed 0.1 × EL_PRITERO.GPS and does not grow with flow_scale.
            part3 = new TruncatedConeVisual3D()
            {
                Origin = PT10,
                Normal = V1,
                Height = 3 * radius,
                BaseRadius = radius,
                TopRadius = 0.1 * EL_PRITERO.GPS ,Fill = DColor
            };


            // Start arrow: the connector ends at the arrow's tail, PT1. End arrow: it ends at the
            // cone tip, len + 3 × radius beyond PT1 along V1.
            if (flagType == 0)
            {
                part0 = new PipeVisual3D();
                part0.Diameter = wide; 
                part0.Fill = DColor; 
                part0.Point2 = PT1;               
               
                part0.Point1 = PT0;
            }
            else
            {
                Point3D PT20 = Point3D.Add(PT1, Vector3D.Multiply(len + 3 * radius, V1));
                part0 = new PipeVisual3D();
                part0.Diameter = wide; 
                part0.Fill = DColor;
                part0.Point1 = PT0;
                part0.Point2 = PT20;
            }
        }
    }
}
