/*
 * Builds one valve-shaped element in an xBIM IFC model between two 3D points, returned typed as a
 * wall standard case. The two points are first remapped into the site's axes according to a
 * north-direction string. Then, inside a single transaction, the method builds three coaxial
 * extruded solids: a round end segment, a square middle and another round end. It styles each
 * solid, places the element at the first point with its extrusion axis aimed at the second, and
 * attaches a material layer set and a three-value text property set before committing.
 */
using RalleTro.Extensions;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Dynamic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.GeometricModelResource;
using MeasureResource = Xbim.Ifc4.MeasureResource;

namespace SPDFViewer.IFC
{
    public class IfcPipe
    {
        /// <summary>
        /// Solid sizes come from oDFlg and segment lengths from the point distance L. With points
        /// 1000 apart and oDFlg 200, each circle has radius 100 and depth 200, the square is 120 by
        /// 120 with depth 600 starting at 200, and the second circle starts at 800.
        /// </summary>
        private static IfcWallStandardCase CreateValveXXX(IfcStore model, string northDir, double oDFlg, Point3D _pnt1, Point3D _pnt2, string eLName, string lineNo, string folderName, string sPDFName)
        {
            // The alias i and model.Instances refer to the same entity collection and are used
            // interchangeably below.
            var i = model.Instances;

            Point3D pnt1;
            Point3D pnt2;

            // For "-Z", (x,y,z) becomes (x,-z,y); any other string, including null, takes the +X
            // mapping (-z,-x,y). For example, (1,2,3) becomes (1,-3,2) or (-3,-1,2).
            if (northDir == "-Z")
            {
                // サイトの北方位が-Zの場合      
                pnt1 = new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y);
                pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y);
            }
            else
            {
                // サイトの北方位が+Xの場合
                pnt1 = new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y);
                pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);
            }

            // xBIM only allows entity creation inside an open transaction. If anything throws
            // before Commit, the using block disposes the transaction uncommitted.
            using (var txn = model.BeginTransaction("Create Flange"))
            {
                double length, vlvL;
                IfcWallStandardCase valve = model.Instances.New<IfcWallStandardCase>();
                valve.Name = eLName;
                // The length must be read before Normalize changes vct to unit length. If both
                // points coincide, the length is 0 and normalizing divides by zero, leaving NaN
                // components.
                Vector3D vct = Point3D.Subtract(pnt2, pnt1);
                length = vct.Length;
                vct.Normalize();

                // The square side is 0.6 of oDFlg, so the middle segment is narrower than the
                // round ends, whose diameter is oDFlg.
                vlvL = oDFlg * 0.6;

                //Begin flange body
                var circleProfile = i.New<IfcCircleProfileDef>(r =>
                {
                    r.ProfileType = IfcProfileTypeEnum.AREA;
                    r.Radius = 0.5 * oDFlg;
                });

                var rectProfile = i.New<IfcRectangleProfileDef>(r =>
                {
                    r.ProfileType = IfcProfileTypeEnum.AREA;
                    r.XDim = vlvL;
                    r.YDim = vlvL;
                });

                // axis origin
                var planeOrigin = i.New<IfcCartesianPoint>(r => r.SetXY(0, 0));
                circleProfile.Position = i.New<IfcAxis2Placement2D>(r => r.Location = planeOrigin);
                rectProfile.Position = i.New<IfcAxis2Placement2D>(r => r.Location = planeOrigin);

                // The three solids cover local Z from 0 to 0.2L, 0.2L to 0.8L and 0.8L to L.
                // Together they fill exactly the span from pnt1 to pnt2.
                var ifcSolid = i.New<IfcExtrudedAreaSolid>();
                ifcSolid.Depth = length * 0.2;
                ifcSolid.SweptArea = circleProfile;
                ifcSolid.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));
                ifcSolid.Position = i.New<IfcAxis2Placement3D>(r => r.Location = i.New<IfcCartesianPoint>(x => x.SetXYZ(0, 0, 0)));

                var ifcSolid2 = i.New<IfcExtrudedAreaSolid>();
                ifcSolid2.Depth = length * 0.6;
                ifcSolid2.SweptArea = rectProfile;
                ifcSolid2.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));
                ifcSolid2.Position = i.New<IfcAxis2Placement3D>(r => r.Location = i.New<IfcCartesianPoint>(x => x.SetXYZ(0, 0, length * 0.2)));

                var ifcSolid3 = i.New<IfcExtrudedAreaSolid>();
                ifcSolid3.Depth = length * 0.2;
                ifcSolid3.SweptArea = circleProfile;
                ifcSolid3.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));
                ifcSolid3.Position = i.New<IfcAxis2Placement3D>(r => r.Location = i.New<IfcCartesianPoint>(x => x.SetXYZ(0, 0, length * 0.8)));

                // The first geometric context in the model is used; if none exists, ContextOfItems
                // stays null.
                var connectionSubContext = (from ctx in model.Instances.OfType<IfcGeometricRepresentationContext>()
                                            select ctx).FirstOrDefault();

                var rep = model.Instances.New<IfcShapeRepresentation>();
                rep.ContextOfItems = connectionSubContext;
                rep.RepresentationType = "SweptSolid";
                rep.RepresentationIdentifier = "Body";
                rep.Items.Add(ifcSolid);
                rep.Items.Add(ifcSolid2);
                rep.Items.Add(ifcSolid3);

                // Each solid gets its own styled item. The colour is RGB(1,0,1) at 0.65
                // transparency, applied to the positive side only.
                foreach (var r in rep.Items)
                {
                    i.New<IfcStyledItem>(styleItem =>
                    {
                        styleItem.Item = r;
                        styleItem.Styles.Add(i.New<IfcSurfaceStyle>(s =>
                        {
                            s.Side = IfcSurfaceSide.POSITIVE;
                            s.Styles.Add(i.New<IfcSurfaceStyleRendering>(rendering =>
                            {
                                rendering.Transparency = 0.65;
                                rendering.SurfaceColour = i.New<IfcColourRgb>(colour =>
                                {
                                    colour.Name = "Pink";
                                    colour.Red = 1.0f;
                                    colour.Green = 0.0f;
                                    colour.Blue = 1.0f;
                                });
                            }));
                        })
                     );
                    });
                }

                var shape = model.Instances.New<IfcProductDefinitionShape>();
                shape.Representations.Add(rep);
                valve.Representation = shape;

                // The placement puts the local origin at the remapped pnt1 and the local Z (Axis)
                // along vct, so the extrusions run toward pnt2.
                var lp = model.Instances.New<IfcLocalPlacement>();
                var axis2placement = model.Instances.New<IfcAxis2Placement3D>();
                var ifcCartesianPoint = model.Instances.New<IfcCartesianPoint>();

                ifcCartesianPoint.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z);

                axis2placement.Location = ifcCartesianPoint;
                axis2placement.RefDirection = model.Instances.New<IfcDirection>();

                // When vct lies within about 8 degrees of a world axis, a fixed diagonal that is
                // not parallel to it is used. Otherwise (0, vct.Z, -vct.Y) is used, which has a
                // zero dot product with vct. For example, vct (0.6, 0.8, 0) gives (0, 0, -0.8),
                // normalized to (0, 0, -1). That vector cannot be zero here, because Y and Z both
                // being 0 would make |X| equal 1 and take the first branch.
                if (vct.X.Abs() >= 0.99)
                {
                    axis2placement.RefDirection.SetXYZ(0, 0.707, 0.707);
                }
                else if (vct.Y.Abs() >= 0.99)
                {
                    axis2placement.RefDirection.SetXYZ(0.707, 0, 0.707);
                }
                else if (vct.Z.Abs() >= 0.99)
                {
                    axis2placement.RefDirection.SetXYZ(0.707, 0.707, 0);
                }
                else
                {
                    Vector3D dir = new Vector3D(0, vct.Z, -vct.Y);
                    dir.Normalize();
                    axis2placement.RefDirection.SetXYZ(0, dir.Y, dir.Z);
                }

                axis2placement.Axis = model.Instances.New<IfcDirection>();
                axis2placement.Axis.SetXYZ(vct.X, vct.Y, vct.Z);

                lp.RelativePlacement = axis2placement;

                valve.ObjectPlacement = lp;

                // A single layer of thickness 10 is set up, measured along AXIS2 in the negative
                // sense and offset 150 from the reference line.
                var materialLayerSetUsage = model.Instances.New<IfcMaterialLayerSetUsage>();
                var materialLayerSet = model.Instances.New<IfcMaterialLayerSet>();
                var materialLayer = model.Instances.New<IfcMaterialLayer>();
                materialLayer.LayerThickness = 10;
                materialLayerSet.MaterialLayers.Add(materialLayer);
                materialLayerSetUsage.ForLayerSet = materialLayerSet;
                materialLayerSetUsage.LayerSetDirection = IfcLayerSetDirectionEnum.AXIS2;
                materialLayerSetUsage.DirectionSense = IfcDirectionSenseEnum.NEGATIVE;
                // offset 150 from reference line
                materialLayerSetUsage.OffsetFromReferenceLine = 150.0;
                var materialMetal = model.Instances.New<IfcMaterial>();
                materialMetal.Name = "Steel, Chrome Plated";
                var materialAssociation = model.Instances.New<IfcRelAssociatesMaterial>();
                materialAssociation.RelatingMaterial = materialMetal;
                materialAssociation.RelatedObjects.Add(valve);
                materialAssociation.RelatingMaterial = materialLayerSetUsage;

                // The layer assignment groups the body representation under one named presentation
                // layer.
                var ifcPresentationLayerAssignment1 = model.Instances.New<IfcPresentationLayerAssignment>();
                ifcPresentationLayerAssignment1.Name = "some ifcPresentationLayerAssignment";
                ifcPresentationLayerAssignment1.AssignedItems.Add(rep);

                // The three text properties are attached to the element through a property set
                // named "Stress". A null argument becomes an empty string, so each IfcText always
                // receives a non-null value.
                model.Instances.New<IfcRelDefinesByProperties>(rel =>
                {
                    rel.RelatedObjects.Add(valve);
                    rel.RelatingPropertyDefinition = model.Instances.New<IfcPropertySet>
                (pset =>
                {
                    pset.Name = "Stress";
                    pset.HasProperties.AddRange(new[]
                    {
                        model.Instances.New<IfcPropertySingleValue>
                        (p =>
                        {
                            p.Name = "★Line No";
                            p.NominalValue = new MeasureResource.IfcText(lineNo ?? "");
                        })
                        ,
                        model.Instances.New<IfcPropertySingleValue>
                        (p =>
                        {
                            p.Name = "★Folder Name";
                            p.NominalValue = new MeasureResource.IfcText(folderName ?? "");
                        })
                        ,
                        model.Instances.New<IfcPropertySingleValue>
                        (p =>
                        {
                            p.Name = "★Stress ISO";
                            p.NominalValue = new MeasureResource.IfcText(sPDFName ?? "");
                        })
                    }
                    );
                }
                );
                });

                // The return follows Commit, so the caller gets an element whose entities are
                // already committed to the model.
                txn.Commit(); //commit changes

                return valve;

            }
        }
    }
}
