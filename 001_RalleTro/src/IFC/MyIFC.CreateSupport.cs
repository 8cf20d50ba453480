using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricModelResource;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Creates the solid of one support as an IfcWallStandardCase at the support's node: an
        /// anchor block, guide or line-stop plates, or a resting disc (spring colour for springs),
        /// under the pipe and turned with the pipe's plan direction, with the support's "Stress"
        /// property set. supOffsetV returns the plan angle of an oblique stop (0 otherwise), which
        /// the support's leading line takes as its direction.
        /// </summary>
        public static Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase CreateSupport(IfcStore model, string northDir, SUPP_PRITERO supp_3D, string supportName,
            string stressFile, string lineNo, string folderName, string sPDFName, string sPDFDate, DISPLACEMENTS_TBL displacData,
            double convToMM, ref double supOffsetV, bool isforHot)
        {
            var i = model.Instances;
            Point3D ptIFC = SupportPointIFC(northDir, supp_3D, convToMM, out Vector3D vecIFC);
            if (vecIFC.Length != 0) vecIFC.Normalize(); else vecIFC = new Vector3D(1, 0, 0);

            double oD = convToMM * supp_3D.OD;
            if (Options_IFC.IsIncludeInsulT) oD += convToMM * 2 * supp_3D.INSUL_THK;

            double rotAngle = 0;
            bool isSpring = supp_3D.REST_TYPEs.Any(t => t == -1000 || (t >= 54 && t <= 56));
            IfcExtrudedAreaSolid body;
            Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase wall;
            using (var txn = model.BeginTransaction("Create Support"))
            {
                // The body creators work in a frame with the pipe along local X and up along Z.
                Vector3D pipeLocal = new Vector3D(1, 0, 0);
                if (supp_3D.REST_TYPEs.Contains(1))
                    body = CreateaBodyforSupport_Anchor(model, oD, supp_3D.IsVertical, isforHot);
                else if (supp_3D.REST_TYPEs.Contains(9))
                    body = CreateaBodyforSupport_Stopper(model, oD, supp_3D.IswithUppderLine, supp_3D.IsVertical, pipeLocal, pipeLocal, ref rotAngle, isforHot);
                else if (supp_3D.REST_TYPEs.Contains(8) || supp_3D.REST_TYPEs.Contains(2) || supp_3D.REST_TYPEs.Contains(4))
                    body = CreateaBodyforSupport_Stopper(model, oD, supp_3D.IswithUppderLine, supp_3D.IsVertical, pipeLocal, new Vector3D(0, 1, 0), ref rotAngle, isforHot);
                else
                    body = CreateaBodyforSupport_Resting(model, oD, supp_3D.IswithUppderLine, supp_3D.IsVertical, isSpring, isforHot);

                wall = i.New<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>();
                wall.Name = supportName + (isforHot ? "(HOT)" : "");

                var shape = i.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
                shape.ContextOfItems = i.OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
                shape.RepresentationType = "SweptSolid";
                shape.RepresentationIdentifier = "Body";
                shape.Items.Add(body);
                var rep = i.New<Xbim.Ifc4.RepresentationResource.IfcProductDefinitionShape>();
                rep.Representations.Add(shape);
                wall.Representation = rep;

                // A horizontal pipe's support sits under the pipe: the local origin is a quarter
                // diameter below the pipe's bottom. Vertical pipes are placed at the node, the
                // creators offsetting their bodies themselves.
                double down = supp_3D.IsVertical ? 0 : 0.75 * oD;
                var ax = i.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                ax.Location = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(ptIFC.X, ptIFC.Y, ptIFC.Z - down));
                ax.Axis = i.New<Xbim.Ifc4.GeometryResource.IfcDirection>(d => d.SetXYZ(0, 0, 1));
                ax.RefDirection = i.New<Xbim.Ifc4.GeometryResource.IfcDirection>(d => d.SetXYZ(vecIFC.X, vecIFC.Y, 0));
                var lp = i.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                lp.RelativePlacement = ax;
                wall.ObjectPlacement = lp;

                var material = i.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                i.New<Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial>(r =>
                {
                    r.RelatingMaterial = material;
                    r.RelatedObjects.Add(wall);
                });
                txn.Commit();
            }
            supOffsetV = rotAngle;
            AddPropSet_Stress(model, wall, stressFile, new List<string>(), lineNo, sPDFName, sPDFDate, supp_3D, ptIFC, convToMM, northDir, displacData);
            return wall;
        }

        /// <summary>
        /// The support's node in IFC coordinates (east, north, elevation) in the units convToMM
        /// gives, with the IFC shifts, and the pipe's plan direction there (not normalized).
        /// </summary>
        private static Point3D SupportPointIFC(string northDir, SUPP_PRITERO supp_3D, double convToMM, out Vector3D vecIFC)
        {
            // First() throws when V3Ds is empty. Only the first mesh's PT0 sets the position.
            MeshSupport3D support = supp_3D.V3Ds.First();
            // Worked example: PT0.X / GPS = 12.5, Shift_X = 2.5 and convToMM = 1000 give X =
            // 10000.
            Point3D startPt = new Point3D(convToMM * (support.PT0.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                convToMM * (support.PT0.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                convToMM * (support.PT0.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z)
                );


            Point3D ptIFC;
            // "-Z" maps the model (x, y, z) to (x, -z, y). Every other value maps to (-z, -x, y).
            // Both keep model Y as the IFC elevation, and the direction vector drops its vertical
            // part.
            if (northDir == "-Z")
            {
                ptIFC = new Point3D(startPt.X, -startPt.Z, startPt.Y); vecIFC = new Vector3D(supp_3D.COOR_TBL.COOR_VH.X, -supp_3D.COOR_TBL.COOR_VH.Z, 0);
            }
            else
            {
                ptIFC = new Point3D(-startPt.Z, -startPt.X, startPt.Y); vecIFC = new Vector3D(-supp_3D.COOR_TBL.COOR_VH.Z, -supp_3D.COOR_TBL.COOR_VH.X, 0);
            }

            // The shifts are added after the axis swap, so they act along the IFC east, north and
            // elevation axes in the units of ptIFC.
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                var vec = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                ptIFC = Point3D.Add(ptIFC, vec);
            }
            return ptIFC;
        }
    }
}
