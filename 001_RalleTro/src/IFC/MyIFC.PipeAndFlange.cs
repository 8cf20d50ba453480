/*
 * Builds pipe segments and flanges in an xBIM IFC model from points given in source axes, with a
 * styled swept-solid shape and a property set for each. Both methods first remap the input points
 * into model axes using the north-direction string, then add the global East/North/elevation shift
 * from Options_IFC. Each method then creates all of its entities inside its own transaction and
 * commits before returning. They also share the same colour and transparency choice and the same
 * property list. They differ in placement: the pipe solid holds its absolute position itself,
 * while the flange solids are built along local +Z and placed by an axis placement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Returns the committed pipe segment. Its body is one straight extrusion from the remapped
        /// first point toward the second, with length equal to their distance. The pipe name gets
        /// "(HOT)" appended when isforHot is set.
        /// </summary>
        public static IfcPipeSegment CreatePipe(IfcStore model, string northDir, double oD,
            Point3D _pnt1, Point3D _pnt2, string pipeName, string stressFile, bool isStressed, IFCSections IFCSection,
            bool isElbow, string lineNo, string folderName, string sPDFName, string sPDFDate,
            List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool isforHot, bool isVisualCheck)
        {
            bool _isStressed = isStressed;
            bool _isVisualCheck = isVisualCheck;
            string _stressFile = stressFile;
            string _lineNo = lineNo;
            string _sPDFName = sPDFName;
            string _sPDFDate = sPDFDate;
            string _pipeName = pipeName;
            string _northDir = northDir;
            List<DISPLACEMENTS_TBL> __dISPLACEMENTS_TBLs = _dISPLACEMENTS_TBLs;
            IEntityCollection i = model.Instances;

            Point3D pnt1;
            Point3D pnt2;
            // For "-Z" a source point (X, Y, Z) becomes (X, -Z, Y), so (1, 2, 3) gives (1, -3, 2).
            // Any other string, including null, takes the else branch: (-Z, -X, Y), so (1, 2, 3)
            // gives (-3, -1, 2). In both branches source Y becomes model elevation.
            if (_northDir == "-Z")
            {
                pnt1 = new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y);
                pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y);

            }
            else
            {
                pnt1 = new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y);
                pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);
            }
            // The same shift vector is added to both points, so the pipe moves without changing
            // length or direction. For example, EastShift 100 with the other shifts at zero moves
            // X by 100. When all three shifts are zero, the addition is skipped.
            if ((Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0) || Options_IFC.ELShift != 0)
            {
                Vector3D vv = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt1 = Point3D.Add(pnt1, vv);
                pnt2 = Point3D.Add(pnt2, vv);
            }
            // Every entity below is created in this transaction and becomes part of the model only
            // through the Commit at the end. If an exception is thrown first, the using block
            // disposes the transaction without committing.
            using (ITransaction txn = model.BeginTransaction("Create Pipe"))
            {
                IfcPipeSegment pipe = i.New<IfcPipeSegment>();
                pipe.Name = _pipeName + (isforHot ? "(HOT)" : "");
                // The length is read before Normalize, because Normalize turns the vector into a
                // unit direction in place.
                Vector3D _dirVector = Point3D.Subtract(pnt2, pnt1);
                double _length = _dirVector.Length;
                _dirVector.Normalize();
                // Elbow pieces are lengthened by half the outer diameter. For example, a 1.0 span
                // with oD 0.2 becomes an extrusion of 1.1.
                if (isElbow) _length += 0.5 * oD;
                // A visual check always draws a rectangle section, whatever section the caller
                // asked for.
                IFCSections sec = _isVisualCheck ? IFCSections.Rectangle : IFCSection;
                var profile = CreateSectionProfile(model, sec, oD);
                // The profile is extruded along local Z by the length. Position puts the local
                // origin at pnt1 and aligns local Z with the pipe direction, so the solid already
                // sits at its absolute location.
                var body = i.New<IfcExtrudedAreaSolid>(r =>
                {
                    r.Depth = _length;
                    r.SweptArea = profile;
                    r.ExtrudedDirection = i.New<IfcDirection>();
                    r.ExtrudedDirection.SetXYZ(0, 0, 1);
                    r.Position = i.New<IfcAxis2Placement3D>();
                    r.Position.Location = i.New<IfcCartesianPoint>();

                    r.Position.Location.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z);
                    r.Position.RefDirection = i.New<IfcDirection>();
                    // RefDirection fixes the profile's local X axis and has to be perpendicular to
                    // Axis. The vector (0, Z, -Y) has a zero dot product with (X, Y, Z): a
                    // direction (0, 0, 1) gives (0, 1, 0), and (0, 1, 0) gives (0, 0, -1). When
                    // the direction is almost along X, that vector is nearly zero, so a fixed (0,
                    // 1, 0) is used instead.
                    if (Math.Abs(_dirVector.X) >= 0.99)
                        r.Position.RefDirection.SetXYZ(0, 1, 0);
                    else
                    {
                        var v = new Vector3D(0, _dirVector.Z, -_dirVector.Y);
                        v.Normalize();
                        r.Position.RefDirection.SetXYZ(0, v.Y, v.Z);
                    }
                    r.Position.Axis = i.New<IfcDirection>();
                    r.Position.Axis.SetXYZ(_dirVector.X, _dirVector.Y, _dirVector.Z);

                });


                // Stressed with a visual check uses Color5, stressed alone uses Color1, and
                // unstressed uses Color4. For hot pieces the transparency is moved halfway toward
                // 1, so 0.2 becomes 0.6.
                double color_TF = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5 * (1 + color_TF);

                // The styled item ties the surface style to the body solid. Its RGB values follow
                // the same stressed/visual-check choice as the transparency.
                var styledItem = i.New<IfcStyledItem>(r =>
                {
                    var profileStyle = i.New<IfcSurfaceStyle>(s =>
                    {
                        s.Side = IfcSurfaceSide.BOTH;

                        var col = i.New<IfcColourRgb>(c =>
                        {
                            c.Red = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_RF : Options_IFC.Color1_RF) : Options_IFC.Color4_RF;   // 0 - 1.0
                            c.Green = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_GF : Options_IFC.Color1_GF) : Options_IFC.Color4_GF;
                            c.Blue = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_BF : Options_IFC.Color1_BF) : Options_IFC.Color4_BF;
                        });
                        var surfStyleRendering = i.New<IfcSurfaceStyleRendering>(sr =>
                        {
                            sr.SurfaceColour = col;
                            sr.Transparency = color_TF; // 0 - 1.0
                            sr.ReflectanceMethod = IfcReflectanceMethodEnum.PLASTIC;
                            sr.SpecularColour = new IfcNormalisedRatioMeasure(0.9);
                        });
                        s.Styles.Add(surfStyleRendering);

                    });
                    r.Styles.Add(profileStyle);
                    r.Item = body;
                });

                //To add to our product's shape, we need to use an IfcShapeRepresentation
                var shape = i.New<IfcShapeRepresentation>(s =>
                {
                    // The shape uses the first geometric representation context in the model. If
                    // there is none, FirstOrDefault leaves this null.
                    s.ContextOfItems = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                    s.RepresentationType = "SweptSolid";
                    s.RepresentationIdentifier = "Body";
                    s.Items.Add(body);
                });

                //A product has a "Representation" which links to an IfcProductRepresentation, which contains one or more shapes
                pipe.Representation = i.New<IfcProductDefinitionShape>(r =>
                    r.Representations.Add(shape));

                //A IfcProduct is placed using an instance of IfcObjectPlacement
                var placement = i.New<IfcLocalPlacement>();
                // The local placement is left without a RelativePlacement, because the body's own
                // Position already carries the absolute coordinates.
                pipe.ObjectPlacement = placement;

                var material = i.New<IfcMaterial>(m =>
                {
                    m.Name = "Steel, Chrome Plated";
                });
                var matRel = i.New<IfcRelAssociatesMaterial>(m => m.RelatingMaterial = material);

                // This URI feeds the link property and, through the split below, the
                // alternative-folder property.
                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, _sPDFName));
                // These properties are collected in order and attached to the pipe as one property
                // set at the end. The entries are: name, line number, case name, optional PDF
                // links, colour code, year, PDF file name and PDF date.
                var props = new List<IfcProperty>();
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PipeNameName;
                    p.NominalValue = new IfcLabel(_pipeName);
                    p.Description = Options_IFC.PipeNameDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.LineNumberName;
                    p.NominalValue = new IfcLabel(_lineNo);
                    p.Description = Options_IFC.LineNumberDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseNameName;
                    p.NominalValue = new IfcLabel(_stressFile);
                    p.Description = Options_IFC.CaseNameDesc;
                }));
                // The alternative-folder property is nested inside this check, so it is written
                // only when both IsISOLink and IsAltFolder are set.
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = Options_IFC.PDFLinkName;
                        p.NominalValue = new IfcLabel(sPDFLinkUri);
                        p.Description = Options_IFC.PDFLinkDesc;
                    }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p =>
                        {
                            p.Name = Options_IFC.AltFolderTitle;
                            // The URI is split on "\IFC\" and only the last piece is appended to
                            // AltFolderPath. For example, "X\IFC\Iso\A.pdf" yields AltFolderPath +
                            // "Iso\A.pdf". If the separator is absent, the whole URI is appended.
                            string[] seps = { @"\IFC\" };
                            string[] temp = sPDFLinkUri.Split(seps, StringSplitOptions.None);
                            p.NominalValue = new IfcLabel(Options_IFC.AltFolderPath + temp[temp.Length - 1]);
                            p.Description = Options_IFC.PDFLinkAltDesc;
                        }));
                    }
                }

                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseColor;
                    // The label stores the code that GetGradientCode derives from the final
                    // transparency, including the hot adjustment.
                    p.NominalValue = new IfcLabel(RalleTro.Tools.MyFunctions.GetGradientCode(color_TF));
                    p.Description = Options_IFC.CaseColorDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseDateName;
                    // The value is only the current year as an integer. The full local timestamp
                    // of this call goes into the description after an "@".
                    p.NominalValue = new IfcInteger(DateTime.Now.Year);
                    p.Description = Options_IFC.CaseDateDesc + "@" + DateTime.Now.ToString();
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PDFFileName;
                    p.NominalValue = new IfcLabel(_sPDFName);
                    p.Description = Options_IFC.PDFFileDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PDFDateName;
                    p.NominalValue = new IfcLabel(_sPDFDate);
                    p.Description = Options_IFC.PDFDateDesc;
                }));

                // This relation links the collected properties to the pipe as a single property
                // set named by CaseCasePropertyName.
                var props_3a_4_17 = i.New<IfcRelDefinesByProperties>(r =>
                {
                    r.RelatedObjects.Add(pipe);
                    r.RelatingPropertyDefinition = i.New<IfcPropertySet>(p =>
                    {
                        p.Name = Options_IFC.CaseCasePropertyName;
                        p.HasProperties.AddRange(props);
                    });
                });

                txn.Commit();
                return pipe;
            }
        }

        /// <summary>
        /// Returns the committed flange fitting. Its body has two solids along the start-to-end
        /// axis: a taper from pnt_from to the centre, whose section goes from oD1 at the start to
        /// oD2 at the centre, and a straight part with section oD3 from the centre onward.
        /// </summary>
        public static IfcPipeFitting CreateFlange(IfcStore model, string northDir, double oD1, double oD2, double oD3,
            Point3D inputStart, Point3D inputCenter, Point3D inputEnd,
            string conn, bool isReverse, string flangeName,
            string stressFile, bool isStressed, IFCSections IFCSection, string lineNo, string folderName,
            string sPDFName, string sPDFDate, List<DISPLACEMENTS_TBL> displacementTbls, bool isforHot, bool isVisualCheck)
        {
            bool _isStressed = isStressed;
            bool _isVisualCheck = isVisualCheck;
            string _stressFile = stressFile;
            string _lineNo = lineNo;
            string _sPDFName = sPDFName;
            string _sPDFDate = sPDFDate;
            string _flangeName = flangeName;
            string _northDir = northDir;
            List<DISPLACEMENTS_TBL> _displacementTbls = displacementTbls;
            IEntityCollection i = model.Instances;

            Point3D pnt_from, pnt_to, pnt_center;
            // The same axis remap as in CreatePipe is applied to all three points, so the start,
            // centre and end stay consistent with each other.
            if (_northDir == "-Z")
            {
                pnt_from = new Point3D(inputStart.X, -inputStart.Z, inputStart.Y);
                pnt_to = new Point3D(inputEnd.X, -inputEnd.Z, inputEnd.Y);
                pnt_center = new Point3D(inputCenter.X, -inputCenter.Z, inputCenter.Y);
            }
            else
            {
                pnt_from = new Point3D(-inputStart.Z, -inputStart.X, inputStart.Y);
                pnt_to = new Point3D(-inputEnd.Z, -inputEnd.X, inputEnd.Y);
                pnt_center = new Point3D(-inputCenter.Z, -inputCenter.X, inputCenter.Y);
            }
            // One shift vector moves all three points, which keeps the distances between them
            // unchanged.
            if ((Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0) || Options_IFC.ELShift != 0)
            {
                Vector3D vv = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt_from = Point3D.Add(pnt_from, vv);
                pnt_to = Point3D.Add(pnt_to, vv);
                pnt_center = Point3D.Add(pnt_center, vv);
            }
            using (ITransaction txn = model.BeginTransaction("Create Flange"))
            {
                IfcPipeFitting flange = i.New<IfcPipeFitting>();
                flange.Name = _flangeName + (isforHot ? "(HOT)" : "");

                // The unit direction runs from start to end. The two lengths are the straight-line
                // distances start-to-centre and centre-to-end.
                var dirVector = Point3D.Subtract(pnt_to, pnt_from);
                dirVector.Normalize();
                double length1 = Point3D.Subtract(pnt_center, pnt_from).Length;
                double length2 = Point3D.Subtract(pnt_to, pnt_center).Length;

                // A section is kept only when IsPolygonSection accepts it and no visual check is
                // running. Otherwise the enum's zero value is used for all three profiles.
                IFCSections sec = IsPolygonSection(IFCSection) && !_isVisualCheck ? IFCSection : 0;
                var profile1 = CreateSectionProfile(model, sec, oD1);
                var profile2 = CreateSectionProfile(model, sec, oD2);
                var profile3 = CreateSectionProfile(model, sec, oD3);

                // This solid is positioned at local z = length1 (the centre) and extruded toward
                // -Z by length1, so it spans from the centre back to the local origin. SweptArea
                // (oD2) lies at the centre and EndSweptArea (oD1) at the start. For example, with
                // length1 0.1 it runs from z 0.1 down to z 0.
                var slope1 = i.New<IfcExtrudedAreaSolidTapered>(r =>
                {
                    r.Depth = length1;
                    r.SweptArea = profile2;
                    r.EndSweptArea = profile1;
                    r.ExtrudedDirection = i.New<IfcDirection>(r1 =>
                    {
                        r1.SetXYZ(0, 0, -1);
                    });
                    r.Position = i.New<IfcAxis2Placement3D>(r1 =>
                    {
                        r1.Location = i.New<IfcCartesianPoint>();
                        r1.Location.SetXYZ(0, 0, length1);
                    });
                });
                // This solid starts at the centre and extrudes toward +Z by length2. It therefore
                // ends at z = length1 + length2, which equals the end point's distance when the
                // centre lies on the start-to-end line.
                var slope2 = i.New<IfcExtrudedAreaSolid>(r =>
                {
                    r.Depth = length2;
                    r.SweptArea = profile3;
                    r.ExtrudedDirection = i.New<IfcDirection>(r1 =>
                    {
                        r1.SetXYZ(0, 0, 1);
                    });
                    r.Position = i.New<IfcAxis2Placement3D>(r1 =>
                    {
                        r1.Location = i.New<IfcCartesianPoint>();
                        r1.Location.SetXYZ(0, 0, length1);
                    });
                });


                //To add to our product's shape, we need to use an IfcShapeRepresentation
                var shape = i.New<IfcShapeRepresentation>(s =>
                {
                    s.ContextOfItems = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                    s.RepresentationType = "SweptSolid";
                    s.RepresentationIdentifier = "Body";
                    s.Items.Add(slope1);
                    s.Items.Add(slope2);
                });

                // The transparency follows the same rule as the pipe: Color5 for a stressed visual
                // check, Color1 for stressed, Color4 otherwise, raised halfway toward 1 for hot
                // pieces.
                double color_TF = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5 * (1 + color_TF);
                // Each solid in the shape gets its own styled item, with a new colour and surface
                // style, so both parts are rendered with the same appearance.
                foreach (var item in shape.Items)
                {
                    var styledItem = i.New<IfcStyledItem>(r =>
                    {
                        var profileStyle = i.New<IfcSurfaceStyle>(s =>
                        {
                            s.Side = IfcSurfaceSide.BOTH;
                            var col = i.New<IfcColourRgb>(c =>
                            {
                                c.Red = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_RF : Options_IFC.Color1_RF) : Options_IFC.Color4_RF;   // 0 - 1.0
                                c.Green = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_GF : Options_IFC.Color1_GF) : Options_IFC.Color4_GF;
                                c.Blue = _isStressed ? (_isVisualCheck ? Options_IFC.Color5_BF : Options_IFC.Color1_BF) : Options_IFC.Color4_BF;
                            });
                            var surfStyleRendering = i.New<IfcSurfaceStyleRendering>(sr =>
                            {
                                sr.SurfaceColour = col;
                                sr.Transparency = color_TF; // 0 - 1.0
                            });
                            s.Styles.Add(surfStyleRendering);
                        });

                        r.Styles.Add(profileStyle);
                        r.Item = item;
                    });
                }

                //A product has a "Representation" which links to an IfcProductRepresentation, which contains one or more shapes
                flange.Representation = i.New<IfcProductDefinitionShape>(r =>
                    r.Representations.Add(shape));

                //A IfcProduct is placed using an instance of IfcObjectPlacement
                var placement = i.New<IfcLocalPlacement>();
                // The placement origin is pnt_from, and Axis maps local +Z onto the start-to-end
                // direction, which carries both solids into model position. RefDirection uses the
                // same perpendicular rule as the pipe: (0, 1, 0) when the direction is almost
                // along X, otherwise the normalised (0, Z, -Y).
                placement.RelativePlacement = i.New<IfcAxis2Placement3D>(p =>
                {
                    p.Location = i.New<IfcCartesianPoint>();
                    p.Location.SetXYZ(pnt_from.X, pnt_from.Y, pnt_from.Z);
                    p.RefDirection = i.New<IfcDirection>();
                    if (Math.Abs(dirVector.X) >= 0.99)
                        p.RefDirection.SetXYZ(0, 1, 0);
                    else
                    {
                        var v = new Vector3D(0, dirVector.Z, -dirVector.Y);
                        v.Normalize();
                        p.RefDirection.SetXYZ(0, v.Y, v.Z);
                    }

                    p.Axis = i.New<IfcDirection>();
                    p.Axis.SetXYZ(dirVector.X, dirVector.Y, dirVector.Z);

                });
                flange.ObjectPlacement = placement;

                // A layer set usage is built with one layer of thickness 10, direction AXIS2 with
                // negative sense, and a reference-line offset of 150.
                var material = i.New<IfcMaterialLayerSetUsage>(r =>
                {
                    r.ForLayerSet = i.New<IfcMaterialLayerSet>();

                    r.ForLayerSet.MaterialLayers.Add(i.New<IfcMaterialLayer>(r1 => r1.LayerThickness = 10));

                    r.LayerSetDirection = IfcLayerSetDirectionEnum.AXIS2;
                    r.DirectionSense = IfcDirectionSenseEnum.NEGATIVE;
                    r.OffsetFromReferenceLine = 150;
                });
                var material1 = i.New<IfcMaterial>(p =>
                {
                    p.Name = "Steel, Chrome Plated";
                });
                // The flange's material association points at the layer set usage built above.
                var matRel = i.New<IfcRelAssociatesMaterial>(r =>
                {
                    r.RelatingMaterial = material;
                    r.RelatedObjects.Add(flange);
                });


                // The flange's shape representation is assigned to a presentation layer named
                // "Flange Layer".
                var presentationLayerAssignment = i.New<IfcPresentationLayerAssignment>(p =>
                {
                    p.Name = "Flange Layer";
                    p.AssignedItems.Add(shape);
                });

                Point3D pnt_flowFrom = isReverse ? pnt_to : pnt_from;
                Point3D pnt_flowTo = isReverse ? pnt_from : pnt_to;
                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, _sPDFName));

                // The property set repeats the pipe's entries and keys. The flange name is stored
                // under the pipe-name property key.
                var props = new List<IfcProperty>();
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PipeNameName;
                    p.NominalValue = new IfcLabel(_flangeName);
                    p.Description = Options_IFC.PipeNameDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.LineNumberName;
                    p.NominalValue = new IfcLabel(_lineNo);
                    p.Description = Options_IFC.LineNumberDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseNameName;
                    p.NominalValue = new IfcLabel(_stressFile);
                    p.Description = Options_IFC.CaseNameDesc;
                }));
                // As for the pipe, the alternative-folder link is written only when both option
                // flags are set. It uses the text after the last "\IFC\" in the URI.
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = Options_IFC.PDFLinkName;
                        p.NominalValue = new IfcLabel(sPDFLinkUri);
                        p.Description = Options_IFC.PDFLinkDesc;
                    }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p =>
                        {
                            p.Name = Options_IFC.AltFolderTitle;
                            string[] seps = { @"\IFC\" };
                            string[] temp = sPDFLinkUri.Split(seps, StringSplitOptions.None);
                            p.NominalValue = new IfcLabel(Options_IFC.AltFolderPath + temp[temp.Length - 1]);
                            p.Description = Options_IFC.PDFLinkAltDesc;
                        }));
                    }
                }
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseColor;
                    p.NominalValue = new IfcLabel(RalleTro.Tools.MyFunctions.GetGradientCode(color_TF));
                    p.Description = Options_IFC.CaseColorDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.CaseDateName;
                    p.NominalValue = new IfcInteger(DateTime.Now.Year);
                    p.Description = Options_IFC.CaseDateDesc + "@" + DateTime.Now.ToString();
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PDFFileName;
                    p.NominalValue = new IfcLabel(_sPDFName);
                    p.Description = Options_IFC.PDFFileDesc;
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = Options_IFC.PDFDateName;
                    p.NominalValue = new IfcLabel(_sPDFDate);
                    p.Description = Options_IFC.PDFDateDesc;
                }));

                // The relation attaches the property set to the flange before the transaction is
                // committed and the flange is returned.
                var props_3a_4_17 = i.New<IfcRelDefinesByProperties>(r =>
                {
                    r.RelatedObjects.Add(flange);
                    r.RelatingPropertyDefinition = i.New<IfcPropertySet>(p =>
                    {
                        p.Name = Options_IFC.CaseCasePropertyName;
                        p.HasProperties.AddRange(props);
                    });
                });

                txn.Commit();
                return flange;
            }
        }
    }
}
