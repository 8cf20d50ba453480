/*
 * Holds one tee fitting's centre, header and branch outside diameters and direction vectors, and
 * turns them into three pipe meshes in V3Ds through V3Ds_Create, which needs TEE_PT, HOD, BOD, HVT
 * and BVT set first. IsSelected shows or hides every mesh built so far.
 */
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class TEE_3D
    {
        public double HOD, BOD;
        public Point3D TEE_PT;
        public Vector3D HVT, BVT;
        /// <summary>
        /// End points of the two header halves and the branch, filled in by V3Ds_Create.
        /// </summary>
        Point3D pT1, pT2, pT3;
        public int NODE { get; set; }
        public string NODE_NEW { get; set; }
        /// <summary>
        /// Label in the form "&lt;header&gt; x &lt;branch&gt;". Each OD is divided by EL_PRITERO.GPS
        /// before the nominal-size lookup, and the lookup mode follows the current length unit.
        /// </summary>
        public string SIZES
        {
            get
            {
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch) { return ((HOD / EL_PRITERO.GPS).NPSFROMOD("INCH")) + "\" x " + ((BOD / EL_PRITERO.GPS).NPSFROMOD("INCH")) + "\""; }
                else { return ((HOD / EL_PRITERO.GPS).NPSFROMOD("MM")) + "\" x " + ((BOD / EL_PRITERO.GPS).NPSFROMOD("MM")) + "\""; }
            }
        }
        public List<MeshElement3D> V3Ds = new List<MeshElement3D>();
        Brush dColor = Brushes.Red;
        bool isSelected = false;
        public bool IsSelected
        {

            get
            {
                return isSelected;
            }
            set
            {
                // Only meshes already in V3Ds are switched; meshes added later keep their own
                // Visible value until the property is set again.
                isSelected = value;
                foreach (var pic in V3Ds)
                {
                    pic.Visible = isSelected;
                }

            }
        }
        public TEE_3D(int nODE)
        {
            NODE = nODE;
            
        }
        public void V3Ds_Create()
        {
            // Each header half runs BOD along HVT, pT1 one way and pT2 the other, and the branch
            // runs HOD along BVT. With HOD 10 and BOD 4, the header spans 8 and the branch is 10
            // long, as long as HVT and BVT have unit length.
            pT1 = TEE_PT + 1 * BOD * HVT;
            pT2 = TEE_PT + -1 * BOD * HVT;
            pT3 = TEE_PT + 1 * HOD * BVT;
            PipeVisual3D pipe_Right_H,pipe_LEFT_H,pipe_BR;
            pipe_Right_H = new PipeVisual3D()
            {
                Point1 = TEE_PT,
                Point2 = pT1,
                Diameter = 1.02 * HOD,
                Fill = dColor
        };
            V3Ds.Add(pipe_Right_H);
            pipe_LEFT_H = new PipeVisual3D()
            {
                Point1 = TEE_PT,
                Point2 = pT2,
                Diameter = 1.02 * HOD,
                Fill = dColor
            };
            V3Ds.Add(pipe_LEFT_H);
            pipe_BR = new PipeVisual3D()
            {
                Point1 = TEE_PT,
                Point2 = pT3,
                Diameter = 1.02 * BOD,
                Fill = dColor
            };
            // Each call appends three more meshes, and V3Ds is never cleared here.
            V3Ds.Add(pipe_BR);
        }
    }
}
