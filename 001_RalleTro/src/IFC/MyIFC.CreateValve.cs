/*
 * Builds an IFC valve in the store from two end points. The points are first remapped from the
 * source axes into east, north and elevation, and any configured shifts are added. Then, inside
 * one transaction, the method creates a three-segment extruded body and styles each segment. It
 * places the body so that its local Z runs from the first point toward the second, and attaches a
 * material, a layer and a property set. The Dimensions and Load properties are filled by
 * GetDimensions and GetDisplacement in the tools part of this class. All entities are created
 * before the single Commit at the end, so an exception before it leaves the transaction
 * uncommitted.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;
using System.Linq;
using System.Collections.Generic;

using RalleTro.Tools;
using RalleTro.Extensions;

using Xbim.Ifc;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.HvacDomain;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Create Special Valve using poiont1 and point2 of support
        /// </summary>
        public static IfcValve CreateValve(this IfcStore model, string northDir, double oDFlg
            , Point3D _pnt1, Point3D _pnt2, string vlvName, string stressFile, bool isStressed
            , IFCSections IFCSection, string lineNo, string folderName
            , string sPDFName, string sPDFDate
            , List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool isforHot, bool isVisualCheck)
        {
            // Shorthand for the model's instance collection; every entity created through it
            // belongs to this model and to the transaction opened below.
            var i = model.Instances;
            Point3D pnt1, pnt2;

            // With "-Z" north, source (X, Y, Z) becomes (X, -Z, Y), e.g. (100, 50, 200) gives
            // (100, -200, 50). Any other string, not just one specific value, takes the second
            // mapping (-Z, -X, Y), giving (-200, -100, 50).
            if (northDir == "-Z")
            { pnt1 = new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y); pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y); }
            else
            { pnt1 = new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y); pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y); }

            //Apply Shifts
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                // The same vector is added to both points, so the valve's length and direction are
                // unchanged; only its position moves.
                Vector3D shift = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt1 = Point3D.Add(pnt1, shift);
                pnt2 = Point3D.Add(pnt2, shift);
            }

            // Every entity below is created inside this transaction, and nothing is committed
            // until the end of the block.
            using (var txn = model.BeginTransaction("Create Valve"))
            {
                var valve = i.New<IfcValve>();
                // The "(HOT)" suffix goes only on the element name; the Name property further down
                // stores vlvName without it.
                valve.Name = vlvName + (isforHot ? "(HOT)" : "");
                valve.PredefinedType = IfcValveTypeEnum.USERDEFINED;

                //_____________________________________________________ Set Geometry of Valve
                Vector3D dirVector = Point3D.Subtract(pnt2, pnt1);
                // The length is read before Normalize, because it sets the depths of all three
                // segments below.
                double length = dirVector.Length;
                dirVector.Normalize();
                //
                double B = oDFlg*0.6;

                // A polygon profile is used only for a polygon section outside visual checks;
                // otherwise CreateSectionProfile receives Rectangle.
                IFCSections _section = (IsPolygonSection(IFCSection) && !isVisualCheck) ? IFCSection : IFCSections.Rectangle;

                // This one profile is the swept area of both end segments, while the middle
                // segment uses the square rectGeom, whose side B is 0.6 × oDFlg (e.g. 300 gives
                // 180).
                var axisRep = CreateSectionProfile(model, _section, oDFlg);
                var rectGeom = i.New<IfcRectangleProfileDef>(r =>
                {
                    r.XDim = B;
                    r.YDim = B;
                });

                // The three solids stack along local Z: profile from 0 to 0.2L, square from 0.2L
                // to 0.8L, profile from 0.8L to L. For L = 1000 that is 0–200, 200–800 and
                // 800–1000.
                var sectionExtrusion = i.New<IfcExtrudedAreaSolid>();
                sectionExtrusion.Depth = (IfcPositiveLengthMeasure)(length * 0.2);
                sectionExtrusion.SweptArea = axisRep;
                sectionExtrusion.ExtrudedDirection = i.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                sectionExtrusion.Position = i.New<IfcAxis2Placement3D>(p => p.Location = i.New<IfcCartesianPoint>(c => c.SetXYZ(0, 0, 0)));
                var rectExtrusion = i.New<IfcExtrudedAreaSolid>();
                rectExtrusion.Depth = (IfcPositiveLengthMeasure)(length * 0.6);
                rectExtrusion.SweptArea = rectGeom;
                rectExtrusion.ExtrudedDirection = i.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                rectExtrusion.Position = i.New<IfcAxis2Placement3D>(p => p.Location = i.New<IfcCartesianPoint>(c => c.SetXYZ(0, 0, length * 0.2)));
                var sectionExtrusion2 = i.New<IfcExtrudedAreaSolid>();
                sectionExtrusion2.Depth = (IfcPositiveLengthMeasure)(length * 0.2);
                sectionExtrusion2.SweptArea = axisRep;
                sectionExtrusion2.ExtrudedDirection = i.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                sectionExtrusion2.Position = i.New<IfcAxis2Placement3D>(p => p.Location = i.New<IfcCartesianPoint>(c => c.SetXYZ(0, 0, length * 0.8)));
                //4. Create the body representation of the valve
                //
                var bodyContext = i.New<IfcShapeRepresentation>(r =>
                {
                    // Uses the first geometric representation context found in the model, so one
                    // must already exist for the body to be tied to a context.
                    r.ContextOfItems = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                    r.RepresentationType = "SweptSolid";
                    r.RepresentationIdentifier = "Body";
                    r.Items.Add(sectionExtrusion);
                    r.Items.Add(rectExtrusion);
                    r.Items.Add(sectionExtrusion2);
                });


                // Transparency choice: stressed and visual check gives Color5, stressed alone
                // gives Color1, and not stressed gives Color4.
                double color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;

                // Hot valves move halfway toward full transparency; for example 0.4 becomes 0.7.
                if (isforHot)
                    color_TF = (1.0 + color_TF) * 0.5;

                // Each of the three solids gets its own styled item, surface style and colour
                // entity.
                foreach (var item in bodyContext.Items)
                {
                    _ = i.New<IfcStyledItem>(s =>
                    {
                        s.Item = item;
                        var iswiteneer = (item is IfcFlowFitting);
                        var style = i.New<IfcSurfaceStyle>(st =>
                        {
                            st.Side = IfcSurfaceSide.BOTH;
                            st.Styles.AddRange(new IfcSurfaceStyleElementSelect[]
                            {
                                i.New<IfcSurfaceStyleShading>(r =>
                                {
                                    r.SurfaceColour = i.New<IfcColourRgb>(rgb =>
                                    {
                                        rgb.Name = "Irish Green";
                                        // The colour always comes from the Color1 channels; only
                                        // the transparency depends on the stressed, visual-check
                                        // and hot flags.
                                        rgb.Red = Options_IFC.Color1_RF * (iswiteneer ? 0.9 : 1);
                                        rgb.Green = Options_IFC.Color1_GF * (iswiteneer ? 0.9 : 1);
                                        rgb.Blue = Options_IFC.Color1_BF * (iswiteneer ? 0.9 : 1);
                                    });
                                    r.Transparency = (item is IfcFlowFitting) ? 0 : color_TF;
                                })
                            });
                        });
                        s.Styles.Add(style);
                    });
                }

                // Definition of the product shape
                var shape = i.New<IfcProductDefinitionShape>();
                shape.Representations.Add(bodyContext);
                valve.Representation = shape;
                //5. Setup Where the Object is placed
                //
                var lp = i.New<IfcLocalPlacement>();
                var ax = i.New<IfcAxis2Placement3D>();
                // The origin is the shifted first point, so the extrusions start there and run
                // along Axis toward pnt2.
                ax.Location = i.New<IfcCartesianPoint>(c => c.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z));

                Vector3D refDir;
                // RefDirection must not be parallel to Axis. When the direction lies almost along
                // a coordinate axis (a component of at least 0.99), a fixed diagonal perpendicular
                // to that axis is used.
                if (dirVector.X.Abs() >= 0.99)
                    refDir = new Vector3D(0, 0.707, 0.707);
                else if (dirVector.Y.Abs() >= 0.99)
                    refDir = new Vector3D(0.707, 0, 0.707);
                else if (dirVector.Z.Abs() >= 0.99)
                    refDir = new Vector3D(0.707, 0.707, 0);
                else
                {
                    // (0, z, -y) has a zero dot product with (x, y, z). It cannot be a zero vector
                    // here, because a pure X direction was caught by the first branch. For
                    // direction (0.6, 0.8, 0) it gives (0, 0, -0.8), which normalizes to (0, 0,
                    // -1).
                    refDir = new Vector3D(0, dirVector.Z, -dirVector.Y);
                    refDir.Normalize();
                }
                //Set Ref-Direction
                ax.RefDirection = i.New<IfcDirection>(d => d.SetXYZ(refDir.X, refDir.Y, refDir.Z));
                //Set Z Axis for the placement
                ax.Axis = i.New<IfcDirection>(d => d.SetXYZ(dirVector.X, dirVector.Y, dirVector.Z));
                //
                lp.RelativePlacement = ax;
                valve.ObjectPlacement = lp;
                //
                //7. Apply Material to the element
                //
                var material = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                // A new material and a new association relation are created for every valve, not
                // shared between calls.
                i.New<IfcRelAssociatesMaterial>(ram =>
                {
                    ram.RelatedObjects.Add(valve);
                    ram.RelatingMaterial = material;
                });
                //

                //9. Apply Assignment of an element to a Named Layer
                //
                var layerAssignment = i.New<IfcPresentationLayerAssignment>();
                // Each call creates its own layer assignment, holding only this valve's body
                // representation.
                layerAssignment.Name = "Valve Layer";
                layerAssignment.AssignedItems.Add(bodyContext);

                //10. Path of the drawing file of the element
                //

                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, sPDFName));
                //
                //11. Apply Properties to the element
                var props = new List<IfcProperty>();
                // StressFile and StressRange both hold the stress file name without its extension.
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "StressFile";
                    property.Description = "isometric file name";
                    property.NominalValue = new IfcLabel(Path.GetFileNameWithoutExtension(stressFile));
                }));
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "Name";
                    property.Description = "name of support";
                    property.NominalValue = new IfcLabel(vlvName);
                }));
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "StressRange";
                    property.Description = "Piping Stress Analysis File Name";
                    property.NominalValue = new IfcLabel(Path.GetFileNameWithoutExtension(stressFile));
                }));
                // The ISO link is added only when the option is on; the alternate folder entry is
                // nested, so it needs both options.
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(property =>
                    {
                        property.Name = "ISO_FILE";
                        property.Description = "PDF link";
                        property.NominalValue = new IfcLabel(sPDFLinkUri);
                    }));

                    // Alternate folder ISO path, if configured
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(property =>
                        {
                            property.Name = "ISO_ALT_FOLDER";
                            property.Description = "Alternate PDF folder path";
                            property.NominalValue = new IfcLabel(ToFileUri(Options_IFC.AltFolderPath));
                        }));
                    }
                }
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "LINE_NUM";
                    property.Description = "Line Number";
                    property.NominalValue = new IfcLabel(lineNo);
                }));
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "Dimensions";
                    property.Description = "Valve Dimensions";
                    // The shifted points are passed in, but the shift cancels in the differences
                    // GetDimensions takes.
                    property.NominalValue = new IfcLabel(GetDimensions(pnt1, pnt2));
                }));
                props.Add(i.New<IfcPropertySingleValue>(property =>
                {
                    property.Name = "Load";
                    property.Description = "Valve Load";
                    // The Load string stays empty unless exactly two displacement rows are
                    // supplied; see the list overload of GetDisplacement.
                    property.NominalValue = new IfcLabel(GetDisplacement(northDir,  _dISPLACEMENTS_TBLs));
                }));
                // The property set reaches the valve only through this relation; without it the
                // properties would not be attached to the element.
                i.New<IfcRelDefinesByProperties>(rel =>
                {
                    rel.Name = "Valve Properties";
                    rel.RelatedObjects.Add(valve);
                    rel.RelatingPropertyDefinition = i.New<IfcPropertySet>(ps =>
                    {
                        ps.Name = "Valve Info";
                        ps.HasProperties.AddRange(props);
                    });
                });

                // Commit comes before the return, so the returned valve is already committed to
                // the model.
                txn.Commit();

                return valve;
            }


        }
    }
}
