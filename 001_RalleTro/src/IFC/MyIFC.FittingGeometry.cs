/*
 * Callbacks for xbim's New<T>(Action<T>) factory fill in the IFC4 entities for a pipe bend
 * (IfcPipeFitting) and a straight pipe (IfcPipeSegment). Each callback reads public fields of its
 * holder, so those fields must be assigned before the matching New call runs. Many callbacks
 * create child entities through nested New calls, so one top-level call builds a whole chain. For
 * example, SetSweptDiskSolid leads to SetEllipse, then SetEllipsePosition, then the direction
 * setters. Styling, the shape representation, material association and a property set named
 * "Stress" are wired the same way around a shared body, shape and property list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using Xbim.Common;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        //========================================
        // дані fitting-а для пропертей стрес-елемента
        private sealed partial class FittingInfo
        {
            /// <summary>
            /// The value is a file URI built from Options_IFC.AltFolderPath and the PDF name, and
            /// the stress flag is passed along so the path can depend on it.
            /// </summary>
            internal void SetAltFileLink(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)Options_IFC.AltFolderTitle;
                p.NominalValue = new IfcText(MyIFC.ToFileUri(MyIFC.GetAltFilePath(Options_IFC.AltFolderPath, sPDFName, isStressed)));
            }

            /// <summary>
            /// The label depends on isStressed; a null date is written as empty text rather than a
            /// null value.
            /// </summary>
            internal void SetDate(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)(isStressed ? "Stressed Date" : "Requested Date");
                p.NominalValue = new IfcText(sPDFDate ?? "");
            }

            /// <summary>
            /// Only stressed fittings show "From: " plus the elbow name; any other fitting gets
            /// "-".
            /// </summary>
            internal void SetNode(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Node";
                p.NominalValue = new IfcText(isStressed ? "From: " + elbowName : "-");
            }

            internal void SetDimensions(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Dimensions";
                // The dimensions text is derived from points A and C of the fitting.
                p.NominalValue = new IfcText(MyIFC.GetDimensions(pntA, pntC));
            }

            internal void SetDisplacements(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Displacements";
                // The displacement text is built from the north direction and the displacement
                // rows.
                p.NominalValue = new IfcText(MyIFC.GetDisplacement(northDir, _dISPLACEMENTS_TBLs));
            }
        }

        //========================================
        // геометрія, стиль, матеріал і проперті IfcPipeFitting
        private sealed class FittingGeometry
        {
            /// <summary>
            /// This is the in-plane start direction of the bend arc. It serves as the X axis of the
            /// ellipse placement, the direction of the bend-centre offset and the RefDirection of
            /// the revolved solid's position.
            /// </summary>
            public Vector3D refDirection;
            /// <summary>
            /// This is the normal of the bend plane, used as the Z axis of the ellipse placement,
            /// so the arc turns around it.
            /// </summary>
            public Vector3D rotationAxis;
            public IfcSolidModel body;
            /// <summary>
            /// Written as a normalised ratio into the rendering's Transparency, so it is expected
            /// to lie between 0 and 1.
            /// </summary>
            public double color_TF;
            public IfcShapeRepresentation shape;
            public IfcMaterial material;
            public IfcPipeFitting elbow;
            public string sPDFLinkUri;
            /// <summary>
            /// Copied into the "Stress" property set by SetPropertySet, so it must be filled before
            /// SetPropertiesRelation runs.
            /// </summary>
            public List<IfcProperty> props;
            public FittingInfo info;

            /// <summary>
            /// This makes a solid circular tube of radius oD/2, with InnerRadius 0, swept along the
            /// directrix from parameter 0 to bendD converted to radians. The directrix is a conic,
            /// so its parameter is an angle; bendD 90 gives an EndParam of π/2 ≈ 1.5708.
            /// </summary>
            internal void SetSweptDiskSolid(IfcSweptDiskSolid s)
            {
                s.Radius = (IfcPositiveLengthMeasure)(info.oD / 2d);
                s.InnerRadius = (IfcPositiveLengthMeasure)0d;
                s.StartParam = (IfcParameterValue)0d;
                s.EndParam = (IfcParameterValue)(info.bendD * Math.PI / 180d);
                s.Directrix = info.i.New<IfcEllipse>(SetEllipse);
            }

            /// <summary>
            /// Equal semi-axes of bendR make the ellipse a circle with the bend radius, centred on
            /// its placement origin.
            /// </summary>
            internal void SetEllipse(IfcEllipse e)
            {
                e.Position = info.i.New<IfcAxis2Placement3D>(SetEllipsePosition);
                e.SemiAxis1 = (IfcPositiveLengthMeasure)info.bendR;
                e.SemiAxis2 = (IfcPositiveLengthMeasure)info.bendR;
            }

            /// <summary>
            /// The placement sits at the local origin with X along refDirection and Z along
            /// rotationAxis, so parameter 0 of the arc lies at distance bendR along refDirection.
            /// </summary>
            internal void SetEllipsePosition(IfcAxis2Placement3D a)
            {
                a.Location = info.model.Instances.New<IfcCartesianPoint>(cpt => cpt.SetXYZ(0, 0, 0));
                a.RefDirection = info.model.Instances.New<IfcDirection>(SetRefDirection);
                a.Axis = info.model.Instances.New<IfcDirection>(SetRotationAxis);
            }

            internal void SetRefDirection(IfcDirection d) => d.SetXYZ(refDirection.X, refDirection.Y, refDirection.Z);

            internal void SetRotationAxis(IfcDirection d) => d.SetXYZ(rotationAxis.X, rotationAxis.Y, rotationAxis.Z);

            /// <summary>
            /// The centre is offset bendR along refDirection; for example, bendR 150 with
            /// refDirection (1,0,0) gives (150,0,0). BendGeometry uses this point as the location
            /// of the revolved solid.
            /// </summary>
            internal void SetBendCentre(IfcCartesianPoint c) => c.SetXYZ(info.bendR * refDirection.X, info.bendR * refDirection.Y, info.bendR * refDirection.Z);

            internal void SetPositionRefDirection(IfcDirection d) => d.SetXYZ(refDirection.X, refDirection.Y, refDirection.Z);

            //========= задаємо стиль презентації
            internal void SetStyledItem(IfcStyledItem styleItem)
            {
                // body must already be set, because the style attaches to that exact solid.
                styleItem.Item = body;
                styleItem.Styles.Add(info.i.New<IfcSurfaceStyle>(SetSurfaceStyle));
            }

            internal void SetSurfaceStyle(IfcSurfaceStyle s)
            {
                s.Side = IfcSurfaceSide.POSITIVE;
                s.Styles.Add(info.i.New<IfcSurfaceStyleRendering>(SetRendering));
            }

            /// <summary>
            /// color_TF becomes the transparency, and a new RGB colour is created inline.
            /// </summary>
            internal void SetRendering(IfcSurfaceStyleRendering rendering)
            {
                rendering.Transparency = (IfcNormalisedRatioMeasure)color_TF;
                rendering.SurfaceColour = info.i.New<IfcColourRgb>((IfcColourRgb colour) =>
                {
                    // Stressed with a visual check uses Color5, stressed alone uses Color1, and
                    // not stressed uses Color4 whatever isVisualCheck holds. Every channel repeats
                    // the same nested condition, so the name and the RGB values always come from
                    // one option set.
                    colour.Name = (IfcLabel)(info.isStressed ? info.isVisualCheck ? Options_IFC.Color5_Name : Options_IFC.Color1_Name : Options_IFC.Color4_Name);
                    colour.Red = (IfcNormalisedRatioMeasure)(info.isStressed ? info.isVisualCheck ? Options_IFC.Color5_RF : Options_IFC.Color1_RF : Options_IFC.Color4_RF);
                    colour.Green = (IfcNormalisedRatioMeasure)(info.isStressed ? info.isVisualCheck ? Options_IFC.Color5_GF : Options_IFC.Color1_GF : Options_IFC.Color4_GF);
                    colour.Blue = (IfcNormalisedRatioMeasure)(info.isStressed ? info.isVisualCheck ? Options_IFC.Color5_BF : Options_IFC.Color1_BF : Options_IFC.Color4_BF);
                });
            }

            internal void SetShape(IfcShapeRepresentation s)
            {
                // The context is the first IfcGeometricRepresentationContext in the collection, or
                // null if there is none.
                s.ContextOfItems = info.i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                s.RepresentationType = (IfcLabel)"SweptSolid";
                s.RepresentationIdentifier = (IfcLabel)"Body";
                s.Items.Add(body);
            }

            /// <summary>
            /// shape must already be created, or a null entry would be added.
            /// </summary>
            internal void AddRepresentation(IfcProductDefinitionShape rep) => rep.Representations.Add(shape);

            //========= створюємо новий IfcRelAssociatesMaterial
            internal void SetMaterialRelation(IfcRelAssociatesMaterial rel)
            {
                rel.RelatingMaterial = material;
                rel.RelatedObjects.Add(elbow);
            }

            internal void SetIsoLink(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Stress ISO Link";
                // sPDFLinkUri is written as given.
                p.NominalValue = new IfcText(sPDFLinkUri);
            }

            // формуємо набор пропертей
            internal void SetPropertiesRelation(IfcRelDefinesByProperties rel)
            {
                rel.RelatedObjects.Add(elbow);
                rel.RelatingPropertyDefinition = info.i.New<IfcPropertySet>(SetPropertySet);
            }

            internal void SetPropertySet(IfcPropertySet pset)
            {
                pset.Name = (IfcLabel)"Stress";
                // Properties are added in list order.
                pset.HasProperties.AddRange(props);
            }
        }

        //========================================
        // Revolved solid відводу
        private sealed class BendGeometry
        {
            /// <summary>
            /// The cross-section revolved around the bend axis.
            /// </summary>
            public IfcProfileDef profile;
            /// <summary>
            /// The tangent used to orient the revolved solid: its negation becomes the placement's
            /// Z axis.
            /// </summary>
            public Vector3D vTan;
            public FittingGeometry fitting;

            /// <summary>
            /// The profile is revolved by bendD, converted to radians, about the axis that
            /// info.SetRevolveAxis supplies, within the placement built by SetPosition.
            /// </summary>
            internal void SetRevolvedSolid(IfcRevolvedAreaSolid s)
            {
                s.SweptArea = profile;
                s.Position = fitting.info.i.New<IfcAxis2Placement3D>(SetPosition);
                s.Axis = fitting.info.i.New<IfcAxis1Placement>(fitting.info.SetRevolveAxis);
                s.Angle = (IfcPlaneAngleMeasure)(fitting.info.bendD * Math.PI / 180d);
            }

            /// <summary>
            /// The position sits at the bend centre, with Z opposite the tangent and X along
            /// refDirection.
            /// </summary>
            internal void SetPosition(IfcAxis2Placement3D a)
            {
                a.Location = fitting.info.i.New<IfcCartesianPoint>(fitting.SetBendCentre);
                a.Axis = fitting.info.i.New<IfcDirection>(SetAxisDirection);
                a.RefDirection = fitting.info.i.New<IfcDirection>(fitting.SetPositionRefDirection);
            }

            /// <summary>
            /// For example, a vTan of (0,1,0) gives (0,-1,0).
            /// </summary>
            internal void SetAxisDirection(IfcDirection d) => d.SetXYZ(-vTan.X, -vTan.Y, -vTan.Z);
        }

        //========================================
        // дані IfcPipeSegment для пропертей стрес-елемента
        private sealed class PipeInfo
        {
            /// <summary>
            /// The entity collection through which every nested entity of the segment is created.
            /// </summary>
            public IEntityCollection i;
            public bool isStressed;
            public bool isVisualCheck;
            public Point3D pnt1;
            public string stressFile;
            public string lineNo;
            public string sPDFName;
            public string sPDFDate;
            public string pipeName;
            public Point3D pnt2;
            public string northDir;
            public List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs;

            internal void SetStartPoint(IfcCartesianPoint c) => c.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z);

            internal void SetStressSystem(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Stress System";
                // A null value becomes empty text; the next two setters follow the same rule.
                p.NominalValue = new IfcText(stressFile ?? "");
            }

            internal void SetLineNo(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Line No";
                p.NominalValue = new IfcText(lineNo ?? "");
            }

            internal void SetStressIso(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Stress ISO";
                p.NominalValue = new IfcText(sPDFName ?? "");
            }

            internal void SetAltFileLink(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)Options_IFC.AltFolderTitle;
                // The alternate-file URI is derived the same way as for fittings, from the folder
                // option, the PDF name and the stress flag.
                p.NominalValue = new IfcText(MyIFC.ToFileUri(MyIFC.GetAltFilePath(Options_IFC.AltFolderPath, sPDFName, isStressed)));
            }

            internal void SetDate(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)(isStressed ? "Stressed Date" : "Requested Date");
                p.NominalValue = new IfcText(sPDFDate ?? "");
            }

            internal void SetNode(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Node";
                // For stressed pipes, every "-" becomes ", To: " and then "ELEM: " is removed.
                // Traced on "ELEM: 10-20": the first step gives "ELEM: 10, To: 20", the second
                // gives "10, To: 20", and the result is "From: 10, To: 20".
                p.NominalValue = new IfcText(isStressed ? "From: " + pipeName.Replace("-", ", To: ").Replace("ELEM: ", "") : "-");
            }

            internal void SetDimensions(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Dimensions";
                // The dimensions text is derived from the start and end points.
                p.NominalValue = new IfcText(MyIFC.GetDimensions(pnt1, pnt2));
            }

            internal void SetDisplacements(IfcPropertySingleValue p)
            {
                p.Name = (IfcIdentifier)"Displacements";
                // The displacement text is built from the north direction and the displacement
                // rows.
                p.NominalValue = new IfcText(MyIFC.GetDisplacement(northDir, _dISPLACEMENTS_TBLs));
            }
        }

        //========================================
        // геометрія прямої ділянки трубопроводу (IfcExtrudedAreaSolid)
        private sealed partial class PipeGeometry
        {
            public IfcProfileDef profile;
            public double length;
            public IfcExtrudedAreaSolid body;
            public double color_TF;
            public IfcShapeRepresentation shape;
            public Vector3D dirVector;
            public IfcMaterial material;
            public IfcPipeSegment pipe;
            public string sPDFLinkUri;
            public List<IfcProperty> props;
            public PipeInfo info;

            /// <summary>
            /// The profile is extruded length units along local +Z, so length should be positive;
            /// 2500 gives a solid 2500 long. The position sets only a Location at the origin,
            /// leaving Axis and RefDirection unset so IFC's default orientation applies.
            /// </summary>
            internal void SetExtrudedSolid(IfcExtrudedAreaSolid b)
            {
                b.SweptArea = profile;
                b.Depth = (IfcPositiveLengthMeasure)length;
                b.ExtrudedDirection = info.i.New<IfcDirection>(d => d.SetXYZ(0d, 0d, 1d));
                b.Position = info.i.New<IfcAxis2Placement3D>(p =>
                {
                    p.Location = info.i.New<IfcCartesianPoint>(c => c.SetXYZ(0d, 0d, 0d));
                });
            }

            //========= задаємо стиль презентації
            internal void SetStyledItem(IfcStyledItem styleItem)
            {
                // body must be created before this runs.
                styleItem.Item = body;
                styleItem.Styles.Add(info.i.New<IfcSurfaceStyle>(SetSurfaceStyle));
            }

            internal void SetSurfaceStyle(IfcSurfaceStyle s)
            {
                // The style applies to the positive side, and its rendering is created through
                // SetRendering.
                s.Side = IfcSurfaceSide.POSITIVE;
                s.Styles.Add(info.i.New<IfcSurfaceStyleRendering>(SetRendering));
            }
        }
    }
}
