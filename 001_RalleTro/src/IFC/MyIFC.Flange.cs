/*
 * Builds one flange as an IfcPipeFitting in an xbim IfcStore. Three input points are remapped into
 * the model's axes and shifted by the global offsets in Options_IFC. A single transaction then
 * creates two swept solids, their styles, a placement aligned with the start-to-end direction, a
 * material layer set and a property set. The solids are modelled in a local frame whose origin is
 * the start point and whose Z axis is the start-to-end direction, so the geometry itself needs
 * only lengths and profiles. Section profiles come from CreateSectionProfile and the link URI from
 * ToFileUri, both shared with the other MyIFC partials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.IO;
using Xbim.Ifc4;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PropertyResource;

using System.Windows.Media.Media3D;
using RalleTro.Tools;
using System.Windows;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Create Flange
        /// </summary>
        /// <param name="model"></param>
        /// <param name="oD1">Out diameter of Start of Pipe</param>
        /// <param name="oD2">Out diameter of End of Pipe</param>
        /// <param name="oD3">Flange Diameter</param>
        /// <param name="inputStart">Start point</param>
        /// <param name="inputEnd">End point</param>
        /// <param name="pipeName">Pipe Name</param>
        /// <param name="stressFile">Stress Filename</param>
        /// <param name="isStressed">TRUE: Stressed, FALSE: Not Satisfied</param>
        /// <param name="IFCSection">Shape of Section</param>
        /// <param name="lineNo">Line Number</param>
        /// <param name="sPDFName">Linked Filename</param>
        /// <param name="sPDFDate">Linked Date</param>
        /// <returns></returns>
        public static IfcPipeFitting CreateFlange(
            IfcStore model,
            string northDir,
            double oD1, double oD2, double oD3,
            Point3D inputStart,
            Point3D inputCenter,
            Point3D inputEnd,
            string conn,
            bool isReverse,
            string flangeName,
            string stressFile, bool isStressed, IFCSections IFCSection,
            string lineNo,string folderName, string sPDFName, string sPDFDate,
            List<DISPLACEMENTS_TBL> displacementTbls, bool isforHot, bool isVisualCheck = false)
        {
            // Every entity below is created through this instance collection, and only inside the
            // transaction opened further down.
            var i = model.Instances;

            Point3D start, end,center;
            // Input points are remapped so that input Y becomes the model's elevation. With "-Z",
            // the point (1, 2, 3) becomes (1, -3, 2). With any other value it becomes (-3, -1, 2).
            if (northDir == "-Z")
            {
                start = new Point3D(inputStart.X, -inputStart.Z, inputStart.Y);
                end = new Point3D(inputEnd.X, -inputEnd.Z, inputEnd.Y);
                center = new Point3D(inputCenter.X, -inputCenter.Z, inputCenter.Y);
            }
            else
            {
                start = new Point3D(-inputStart.Z, -inputStart.X, inputStart.Y);
                end = new Point3D(-inputEnd.Z, -inputEnd.X, inputEnd.Y);
                center = new Point3D(-inputCenter.Z, -inputCenter.X, inputCenter.Y);
            }

            //IFC Offset
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                // The same shift is added to all three points, so the lengths and direction
                // computed later do not change. The shift is applied only when at least one offset
                // is non-zero.
                Vector3D _sh = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);

                start = Point3D.Add(start, _sh);
                end = Point3D.Add(end, _sh);
                center = Point3D.Add(center, _sh);
            }

            // Every entity and relation of the flange is created inside this one transaction and
            // is persisted by the Commit at the end.
            using (ITransaction txn = model.BeginTransaction("Create Flange"))
            {
                IfcPipeFitting flange = i.New<IfcPipeFitting>();
                {
                    // Hot-case fittings get a "(HOT)" suffix and, further down, a higher
                    // transparency.
                    flange.Name = flangeName + (isforHot ? "(HOT)" : "");

                    //Make Geom.
                    Vector3D dirVector = Point3D.Subtract(end, start);
                    // This unit vector from start to end becomes the local Z axis of the
                    // placement, so both solids are modelled along local Z.
                    dirVector.Normalize();

                    //http://www.buildingsmart-tech.org/ifc/IFC2x3/TC1/html/ifcprofileresource/lexical/ifcrectangleprofiledef.htm
                    //http://www.buildingsmart-tech.org/ifc/IFC2x3/TC1/html/ifcprofileresource/lexical/ifccircleprofiledef.htm
                    //https://standards.buildingsmart.org/IFC/DEV/IFC4_2/FINAL/HTML/schema/ifcgeometricmodelresource/lexical/ifcextrudedareasolidtapered.htm
                                        
                    //decide IFC Section
                    IFCSections _IFCSection = isVisualCheck ? IFCSections.Rectangle : (IsPolygonSection(IFCSection) ? IFCSection : IFCSections.Rectangle);

                    // Parameters

                    double length1 = Point3D.Subtract(center, start).Length;
                    // length1 is the start-to-center distance used by the tapered body, and
                    // length2 is the center-to-end distance used by the plate. For start (0,0,0),
                    // center (0,0,40) and end (0,0,60), they are 40 and 20.
                    double length2 = Point3D.Subtract(end, center).Length;

                    //plate
                    var profile0 = CreateSectionProfile(model, _IFCSection, oD1);
                    // In visual-check mode, or when IsPolygonSection rejects the requested
                    // section, a rectangle is used; otherwise the requested section is used. oD1
                    // and oD2 size the two ends of the tapered body, and oD3 sizes the plate.
                    var profile1 = CreateSectionProfile(model, _IFCSection, oD2);
                    var profile2 = CreateSectionProfile(model, _IFCSection, oD3);

                    var body = i.New<IfcExtrudedAreaSolidTapered>();
                    body.Depth = length1;
                    body.SweptArea = profile1;
                    // EndSweptArea is the profile reached at Depth. The solid therefore tapers
                    // from the oD2 profile at the placement origin to the oD1 profile after
                    // length1, running along local -Z.
                    body.EndSweptArea = profile0; // 끝단 프로파일
                                                  // Z축 음의 방향으로 압출 (start에서 end로)
                    body.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, -1));
                    body.Position = i.New<IfcAxis2Placement3D>(pos =>
                    {
                        pos.Location = i.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
                    });

                    //plate
                    var flgbody = i.New<IfcExtrudedAreaSolid>();
                    // The plate is a straight extrusion of the oD3 profile along local +Z for
                    // length2. It and the tapered body meet at the placement origin and extend in
                    // opposite senses.
                    flgbody.Depth = length2;
                    flgbody.SweptArea = profile2;
                    flgbody.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));
                    flgbody.Position = i.New<IfcAxis2Placement3D>(pos =>
                    {
                        pos.Location = i.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
                    });

                    //dummy transparant representation
                    var shape = i.New<IfcShapeRepresentation>();
                    // Uses the first geometric representation context in the model; if the model
                    // has none, ContextOfItems stays null.
                    var iGeom = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();

                    shape.ContextOfItems = iGeom; ;
                    shape.RepresentationType = "SweptSolid";
                    shape.RepresentationIdentifier = "Body";
                    shape.Items.Add(body);
                    shape.Items.Add(flgbody);

                    // Transparency follows stress state. Stressed parts use Color5_TF in
                    // visual-check mode and Color1_TF otherwise; parts that are not satisfied use
                    // Color4_TF.
                    var _color_TF = isStressed ? 
                        (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF)
                        : Options_IFC.Color4_TF;
                    // Hot parts move halfway toward full transparency: 0.2 becomes 0.6, and 1
                    // stays 1.
                    if (isforHot) _color_TF = 0.5 * (1 + _color_TF);

                    // Each of the two solids gets its own styled item with its own surface style
                    // and rendering, and both carry the same name and transparency.
                    foreach (var item in shape.Items)
                    {
                        i.New<IfcStyledItem>(itm =>
                        {
                            itm.Name = isStressed ? "Stressed (Flange)" : "Not satisfied (Flange)";

                            var bstyle = i.New<IfcSurfaceStyle>();
                            bstyle.Name = "Background"; //needed for NavisWorks to see the styling
                            bstyle.Side = IfcSurfaceSide.BOTH;

                            var r = i.New<IfcSurfaceStyleRendering>();
                            r.Transparency = _color_TF;
                            // The diffuse colour is pure blue in every case; only the name and
                            // transparency depend on stress state.
                            r.DiffuseColour = i.New<IfcColourRgb>(c => { c.Blue = (IfcNormalisedRatioMeasure)1; c.Green = (IfcNormalisedRatioMeasure)0; c.Red = (IfcNormalisedRatioMeasure)0; });

                            bstyle.Styles.Add(r);

                            itm.Styles.Add(bstyle);
                            itm.Item = item;
                        });
                    }

                    // The product shape wraps the single Body representation that holds both
                    // solids.
                    var shape2 = i.New<IfcProductDefinitionShape>();
                    shape2.Representations.Add(shape);
                    // it is a 3D object, so place in 3D around 0, 0, 0, 

                    flange.Representation = shape2;

                    var placement = i.New<IfcLocalPlacement>();
                    {
                        var axis_3d = i.New<IfcAxis2Placement3D>();
                        axis_3d.Location = i.New<IfcCartesianPoint>();
                        // The local frame's origin is the start point, not the center point.
                        axis_3d.Location.SetXYZ(start.X, start.Y, start.Z);

                        axis_3d.RefDirection = i.New<IfcDirection>();
                        // RefDirection must not be parallel to Axis. When the direction lies
                        // nearly along X, (0,1,0) is used. Otherwise (0, Z, -Y) is perpendicular
                        // to the direction, because its dot product Y·Z − Z·Y is zero; for
                        // example, direction (0,1,0) gives (0,0,-1).
                        if (Math.Abs(dirVector.X) >= 0.99) axis_3d.RefDirection.SetXYZ(0, 1, 0);
                        else
                        {
                            Vector3D rv = new Vector3D(0, dirVector.Z, -dirVector.Y);
                            rv.Normalize();
                            axis_3d.RefDirection.SetXYZ(0, rv.Y, rv.Z);
                        }
                        // Axis is the normalized start-to-end direction, which orients the local Z
                        // used by both extrusions.
                        axis_3d.Axis = i.New<IfcDirection>();
                        axis_3d.Axis.SetXYZ(dirVector.X, dirVector.Y, dirVector.Z);

                        placement.RelativePlacement = axis_3d;
                    }
                    flange.ObjectPlacement = placement;

                    // 레이어 세트 설정
                    var layerSetUsage = i.New<IfcMaterialLayerSetUsage>(usage =>
                    {
                        var layerSet = i.New<IfcMaterialLayerSet>(set =>
                        {
                            var layer = i.New<IfcMaterialLayer>(matLayer =>
                            {
                                // This is a single layer of thickness 10. The usage below places
                                // it 150 from the reference line along AXIS2, in the negative
                                // sense.
                                matLayer.LayerThickness = 10;
                            });
                            set.MaterialLayers.Add(layer);
                        });

                        usage.ForLayerSet = layerSet;
                        usage.LayerSetDirection = IfcLayerSetDirectionEnum.AXIS2;
                        usage.DirectionSense = IfcDirectionSenseEnum.NEGATIVE;
                        usage.OffsetFromReferenceLine = 150;
                    });

                    // 재질 정보 추가
                    var material = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                    // The flange is associated with the layer set usage built above.
                    i.New<IfcRelAssociatesMaterial>(rel =>
                    {
                        rel.RelatingMaterial = layerSetUsage;
                        rel.RelatedObjects.Add(flange);
                    });


                    // 레이어 정보 추가
                    i.New<IfcPresentationLayerAssignment>(layer =>
                    {
                        // Groups the body representation under a presentation layer named "Flange
                        // Layer".
                        layer.Name = "Flange Layer";
                        layer.AssignedItems.Add(shape);
                    });

                    var pnt_from = isReverse ? end : start;
                    var pnt_to = isReverse ? start : end;
                    // Builds the file URI for the linked document from the folder and file name by
                    // calling ToFileUri.
                    var sPDFLinkUri = ToFileUri(Path.Combine(folderName, sPDFName));

                    #region Property of a pipe
                    //PropertySet exmaple : IfcRelDefinesByProperties
                    var props = new List<IfcProperty>();
                    // Properties are collected in order and attached together to one property set
                    // at the end.
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Stress_File";
                        // Only the file name of the stress file is stored; its directory part is
                        // dropped.
                        p.NominalValue = new IfcLabel(Path.GetFileName(stressFile));
                    }));

                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "STAA_Date";
                        p.NominalValue = new IfcLabel(sPDFDate);
                    }));

                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "LINE_NO";
                        p.NominalValue = new IfcLabel(lineNo);
                    }));

                    // _LINK is added only when ISO linking is enabled. _LINK_ALT is added only
                    // when the alternate folder option is also set, and its value is a fixed file
                    // name.
                    if (Options_IFC.IsISOLink)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p =>
                        {
                            p.Name = "_LINK";
                            p.NominalValue = new IfcLabel(sPDFLinkUri);
                        }));
                        if (Options_IFC.IsAltFolder)
                        {
                            props.Add(i.New<IfcPropertySingleValue>(p =>
                            {
                                p.Name = "_LINK_ALT";
                                p.NominalValue = new IfcLabel("ReadMe.txt");
                            }));

                        }
                    }

                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "North_Dir";
                        p.NominalValue = new IfcLabel(northDir);
                    }));

                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Conn_Disp";

                        // Conn_Disp reads only the first displacement row. The text stays "FAIL"
                        // when the list is empty or when conn is not "0", "1" or "2".
                        string _s_disp = "FAIL";
                        if (displacementTbls.Count > 0)
                        {
                            var dis = displacementTbls.First();

                            //"ME - XYZ"
                            if (conn == "0") _s_disp = dis.ZI_AXL_M.ToString();
                            // conn "0" takes ZI_AXL_M, "1" takes XI_DIR_M and "2" takes YI_LAT_M.
                            if (conn == "1") _s_disp = dis.XI_DIR_M.ToString();
                            // The check below runs after this line, so a reversed fitting with
                            // conn "2" reports YJ_LAT_M from the same row instead.
                            if (conn == "2") _s_disp = dis.YI_LAT_M.ToString();

                            //Flipped flange(Mainbranch Conn = 2)
                            if (conn == "2" && isReverse) _s_disp = dis.YJ_LAT_M.ToString();
                        }

                        // For conn "1" with XI_DIR_M of 0.25, the label reads "1 Direction Conn.
                        // disp : 0.25".
                        p.NominalValue = new IfcLabel(conn +" Direction Conn. disp : "+ _s_disp);
                    }));

                    // One IfcRelDefinesByProperties links the flange to a property set that holds
                    // all collected properties.
                    i.New<IfcRelDefinesByProperties>(r =>
                    {
                        r.RelatedObjects.Add(flange);
                        r.RelatingPropertyDefinition = i.New<IfcPropertySet>(ps =>
                        {
                            ps.Description = "Attribute";
                            ps.HasProperties.AddRange(props);
                        });
                    });
                    #endregion

                }
                // Commit persists every entity created above, and the flange is returned only
                // after it.
                txn.Commit();

                return flange;
            }
        }


    }
}
