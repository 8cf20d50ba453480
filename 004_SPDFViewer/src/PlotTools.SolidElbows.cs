/*
 * Builds solid 3D elbow meshes for piping elements that reference a bend record.
 * Create_Elements3D_sGenM_SolidElbows walks the bend-carrying rows of the model's element table in
 * EL_REF_SORT order, wraps each in an EL_PRITERO and appends it to the caller's list.
 * Get_Elements3D_SolidElbows applies the same geometry to one element with caller-supplied tables
 * and returns it. In both, an elbow is placed by stepping back along its own direction and forward
 * along the next element's direction, EL_REF_SORT + 1, from the bend point.
 */
using RalleTro.S_GenM;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        public static void Create_Elements3D_sGenM_SolidElbows(Object sPDF, Unit_Ls unitL, List<REF_FILES_TBL> _rEF_FILES_TBL, List<EL_PRITERO> eL_3DMs)
        {
            // If sPDF is not an SPDF, the as-cast yields null and the member access throws.
            SGenM sGenM = (sPDF as SPDF).sGenM as SGenM;                        //3D SWCOG

            double eL_2C_VX = 0.0;
            double eL_2C_VY = 0.0;
            double eL_2C_VZ = 0.0;
            double scHow = 1.0;
            if (unitL == Unit_Ls.Imperial) scHow = 0.03937007874015748;

            MeshGeometry3D mesh;
            LinesVisual3D lin;


            int eL_OD_mult_ = Convert.ToInt16(1.00);                    //Must Be Integer
            double elbow_bevel = 1.10;

            //1. COMPRESSION BENDS --------------

            if (sGenM.CII_EL_TBLs == null || sGenM.CII_EL_TBLs.Count() == 0) return;

            // Only rows with a positive EL_BENDAUX are elbows; sorting keeps the output list in
            // element order.
            foreach (CII_EL_TBL row1 in sGenM.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).OrderBy(r => r.EL_REF_SORT))
            {
                // Wraps the first row sharing row1's EL_ID, not necessarily row1 itself when IDs
                // repeat.
                EL_PRITERO eL_PRITERO = new EL_PRITERO(sGenM.CII_EL_TBLs.First(r => r.EL_ID == row1.EL_ID),
                    sGenM.CII_COOR_TBLs, sGenM.CII_RIGID_TBLs, _rEF_FILES_TBL);
                eL_PRITERO.SColor = Brushes.Red;

                int pipe_from = eL_PRITERO.EL_TBL.EL_FROM;
                // Non-elbow rows are still added to eL_3DMs, just without a V3D mesh.
                if (eL_PRITERO.IsElbow)
                {
                    eL_PRITERO.DColor = Brushes.Blue;
                    MeshElbow3D elbow = new MeshElbow3D();

                    elbow.PointB = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                    // First throws if no bend record matches EL_BENDAUX.
                    CII_BEND_TBL cII_BEND_TBL = sGenM.CII_BEND_TBLs.Where(r => r.BEND_ID == eL_PRITERO.EL_TBL.EL_BENDAUX).First();
                    // Tangent length R·tan(θ/2), scaled by EL_PRITERO.GPS; for BEND_R 100 and
                    // BEND_DEG 90, tan 45° = 1 so b00 = 100·GPS.
                    double b00 = cII_BEND_TBL.BEND_R * Math.Tan(0.5 * cII_BEND_TBL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;

                    // PointA is the start tangent point, b00 back from the bend point along this
                    // element's reference direction.
                    elbow.PointA = Point3D.Add(elbow.PointB, -1 * b00 * new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ));
                    elbow.Point1 = elbow.PointA;

                    // The outgoing direction comes from the next element in sort order; First
                    // throws for the last element.
                    CII_EL_TBL r1 = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == eL_PRITERO.EL_TBL.EL_REF_SORT + 1).First();
                    eL_2C_VX = b00 * r1.EL_REF_VX; eL_2C_VY = b00 * r1.EL_REF_VY; eL_2C_VZ = b00 * r1.EL_REF_VZ;

                    // Point2 is the end tangent point, b00 forward from the bend point along the
                    // outgoing direction.
                    elbow.Point2 = Point3D.Add(elbow.PointB, new Vector3D(eL_2C_VX, eL_2C_VY, eL_2C_VZ));

                    elbow.PointC = MyFunctions.Get_Bend_Centre_PT(elbow.PointA, elbow.Point2, elbow.PointB);

                    // Elbow diameter is enlarged by 10% over the pipe OD, e.g. OD 200 gives
                    // 220·GPS.
                    elbow.Diameter = row1.EL_OD * elbow_bevel * EL_PRITERO.GPS;

                    elbow.Fill = eL_PRITERO.DColor;
                    elbow.Create();
                    eL_PRITERO.V3D = elbow;
                }

                eL_PRITERO.sPDF = sPDF;
                eL_3DMs.Add(eL_PRITERO);
            }
        }

        /// <summary>
        /// Same elbow geometry as the loop above for a single element; the mesh is always red, and
        /// cII_EL_TBLs must hold the EL_REF_SORT + 1 successor.
        /// </summary>
        public static EL_PRITERO Get_Elements3D_SolidElbows(CII_EL_TBL eL_TBL, List<CII_EL_TBL> cII_EL_TBLs,
                List<CII_COOR_TBL> cII_COOR_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs)
        {
            // Variables for compression elbow location
            double eL_2C_VX = 0.0;
            double eL_2C_VY = 0.0;
            double eL_2C_VZ = 0.0;
            double elbow_bevel = 1.10;

            EL_PRITERO eL_PRITERO = new EL_PRITERO(eL_TBL, cII_COOR_TBLs, null, null);
            eL_PRITERO.SColor = Brushes.Red;

            int pipe_from = eL_PRITERO.EL_TBL.EL_FROM;
            if (eL_PRITERO.IsElbow)
            {
                MeshElbow3D elbow = new MeshElbow3D();

                elbow.PointB = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                CII_BEND_TBL cII_BEND_TBL = cII_BEND_TBLs.Where(r => r.BEND_ID == eL_PRITERO.EL_TBL.EL_BENDAUX).First();
                // b00 is the tangent length R·tan(θ/2) times GPS, as in the loop above.
                double b00 = cII_BEND_TBL.BEND_R * Math.Tan(0.5 * cII_BEND_TBL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;

                elbow.PointA = Point3D.Add(elbow.PointB, -1 * b00 * new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ));
                elbow.Point1 = elbow.PointA;

                CII_EL_TBL r1 = cII_EL_TBLs.Where(r => r.EL_REF_SORT == eL_PRITERO.EL_TBL.EL_REF_SORT + 1).First();
                eL_2C_VX = b00 * r1.EL_REF_VX; eL_2C_VY = b00 * r1.EL_REF_VY; eL_2C_VZ = b00 * r1.EL_REF_VZ;

                elbow.Point2 = Point3D.Add(elbow.PointB, new Vector3D(eL_2C_VX, eL_2C_VY, eL_2C_VZ));

                elbow.PointC = MyFunctions.Get_Bend_Centre_PT(elbow.PointA, elbow.Point2, elbow.PointB);

                elbow.Diameter = eL_TBL.EL_OD * elbow_bevel * EL_PRITERO.GPS;

                elbow.Fill = Brushes.Red;
                elbow.Create();
                eL_PRITERO.V3D = elbow;
            }

            return eL_PRITERO;
        }

    }
}
