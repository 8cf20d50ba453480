/*
 * Builds 3D solid elbow meshes for pipe elements that reference a bend record. For each such
 * element an EL_PRITERO is created. When it is an elbow, a MeshElbow3D is placed at the element's
 * end point, with tangent points set back along the element's own direction and forward along the
 * next element's direction, and its centre found from those points. The first method fills a
 * caller's list from the SGenM held by an SPDF. The second builds one element from tables passed
 * in directly.
 */
using RalleTro.S_GenM;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro
{

    public static partial class PlotTools
    {

        public static void Create_Elements3D_sGenM_SolidElbows(object sPDF, Unit_Ls unitL, List<REF_FILES_TBL> _rEF_FILES_TBL, List<EL_PRITERO> eL_3DMs)
        {
            // If sPDF is not an SPDF, the cast gives null and reading sGenM throws.
            SGenM sGenM = (sPDF as SPDF).sGenM;

            double tanLen = 0;
            double addPTX = 0, addPTY = 0, addPTZ = 0;

            MeshElbow3D elbow3D;

            double elbowScale = 1.1;

            if (sGenM.CII_EL_TBLs == null || sGenM.CII_EL_TBLs.Count() == 0) return;

            // Only elements with a positive bend reference are visited, in EL_REF_SORT order, so
            // the output list follows that order.
            foreach (var eL_TBL in sGenM.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).OrderBy(r => r.EL_REF_SORT))
            {
                EL_PRITERO eL_3D = new EL_PRITERO(sGenM.CII_EL_TBLs.First(r => r.EL_ID == eL_TBL.EL_ID), sGenM.CII_COOR_TBLs, sGenM.CII_RIGID_TBLs, _rEF_FILES_TBL);
                eL_3D.SColor = Brushes.Red;
                if (eL_3D.IsElbow)
                {
                    eL_3D.DColor = Brushes.Blue;

                    elbow3D = new MeshElbow3D();
                    elbow3D.PointB = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);

                    var bend = sGenM.CII_BEND_TBLs.Where(r => r.BEND_ID == eL_3D.EL_TBL.EL_BENDAUX).FirstOrDefault();
                    // A missing bend skips the element entirely, so it is never added to eL_3DMs;
                    // the same holds for the missing next element below.
                    if (bend == null) { continue; }

                    // Tangent length is R·tan(θ/2) scaled by GPS; for example R=100 and θ=90 gives
                    // tan 45°=1, so 100·GPS.
                    tanLen = bend.BEND_R * Math.Tan(0.5 * bend.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                    // PointA is the corner PointB moved back by tanLen times this element's
                    // reference vector, so the set-back equals tanLen only when that vector has
                    // unit length.
                    elbow3D.PointA = Point3D.Add(elbow3D.PointB, -tanLen * new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ));
                    elbow3D.Point1 = elbow3D.PointA;

                    // The outgoing direction comes from the element whose EL_REF_SORT is exactly
                    // one higher; a gap in the sort sequence drops the elbow.
                    var rEL = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == eL_3D.EL_TBL.EL_REF_SORT + 1).FirstOrDefault();
                    if (rEL == null) { continue; }

                    addPTX = tanLen * rEL.EL_REF_VX;
                    addPTY = tanLen * rEL.EL_REF_VY;
                    addPTZ = tanLen * rEL.EL_REF_VZ;

                    elbow3D.Point2 = Point3D.Add(elbow3D.PointB, new Vector3D(addPTX, addPTY, addPTZ));
                    elbow3D.PointC = MyFunctions.Get_Bend_Centre_PT(elbow3D.PointA, elbow3D.Point2, elbow3D.PointB);

                    // The outer diameter is scaled by elbowScale (1.1) and by GPS, the same factor
                    // used for the tangent length.
                    elbow3D.Diameter = eL_TBL.EL_OD * elbowScale * EL_PRITERO.GPS;

                    elbow3D.Fill = eL_3D.DColor;
                    // Create runs only after all points, the diameter and the fill are set.
                    elbow3D.Create();

                    eL_3D.V3D = elbow3D;
                }

                eL_3D.sPDF = sPDF;
                eL_3DMs.Add(eL_3D);
            }

        }


        public static EL_PRITERO Get_Elements3D_SolidElbows(CII_EL_TBL eL_TBL, List<CII_EL_TBL> cII_EL_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs)
        {
            double tanLen = 0;
            double addPTX = 0, addPTY = 0, addPTZ = 0;
            double elbowScale = 1.1;

            // The rigid and reference-file tables are passed as null, and no sPDF is set on the
            // returned element.
            EL_PRITERO eL_3D = new EL_PRITERO(eL_TBL, cII_COOR_TBLs, null, null);
            eL_3D.SColor = Brushes.Red;
            if (eL_3D.IsElbow)
            {
                MeshElbow3D elbow3D;
                elbow3D = new MeshElbow3D();
                elbow3D.PointB = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);

                // First throws when no bend matches, where the method above skips the element; the
                // same holds for the next-element lookup below.
                var bend = cII_BEND_TBLs.Where(r => r.BEND_ID == eL_3D.EL_TBL.EL_BENDAUX).First();
                tanLen = bend.BEND_R * Math.Tan(0.5 * bend.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                elbow3D.PointA = Point3D.Add(elbow3D.PointB, -tanLen * new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ));
                elbow3D.Point1 = elbow3D.PointA;

                var rEL = cII_EL_TBLs.Where(r => r.EL_REF_SORT == eL_3D.EL_TBL.EL_REF_SORT + 1).First();
                addPTX = tanLen * rEL.EL_REF_VX;
                addPTY = tanLen * rEL.EL_REF_VY;
                addPTZ = tanLen * rEL.EL_REF_VZ;
                elbow3D.Point2 = Point3D.Add(elbow3D.PointB, new Vector3D(addPTX, addPTY, addPTZ));

                elbow3D.PointC = MyFunctions.Get_Bend_Centre_PT(elbow3D.PointA, elbow3D.Point2, elbow3D.PointB);
                elbow3D.Diameter = eL_TBL.EL_OD * elbowScale * EL_PRITERO.GPS;

                elbow3D.Fill = Brushes.Red;
                elbow3D.Create();

                eL_3D.V3D = elbow3D;
            }

            return eL_3D;
        }



    }
}
