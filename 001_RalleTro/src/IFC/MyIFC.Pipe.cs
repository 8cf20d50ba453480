/*
 * Builds one straight pipe run as an IfcPipeSegment. Two input points are remapped into the
 * model's axes, shifted by the Options_IFC offsets, and turned into one extruded solid, a style, a
 * placement, a material and a property set inside a single transaction. Unlike the flange, the
 * product placement here is world-aligned at the first point, and the run direction is carried by
 * the solid's own Position. Profiles come from CreateSectionProfile and the link URI from
 * ToFileUri. The properties mirror the flange's and add three displacement labels taken from the
 * first displacement row.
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
using System.Windows.Controls;
using RalleTro.Tools;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Create IfcPipeSegment
        /// </summary>
        /// <param name="model"></param>
        /// <param name="oD">Out diameter of Pipe</param>
        /// <param name="_pnt1">Start point</param>
        /// <param name="_pnt2">End point</param>
        /// <param name="pipeName">Pipe Name</param>
        /// <param name="stressFile">Stress Filename</param>
        /// <param name="isStressed">TRUE: Stressed IsStressed, FALSE: Not Satisfied</param>
        /// <param name="IFCSection">Shape of Section</param>
        /// <param name="isElbow">TURE: Elbow, FLASE: Normal Pipe</param>
        /// <param name="lineNo">LineNumber</param>
        /// <param name="sPDFName">Linked Filename</param>
        /// <param name="sPDFDate">Linked Date</param>
        /// <returns></returns>
        public static IfcPipeSegment CreatePipe(
            IfcStore model,
            string northDir,
            double oD, Point3D _pnt1, Point3D _pnt2,
            string pipeName,
            string stressFile, bool isStressed,
            IFCSections IFCSection, bool isElbow,
            string lineNo,
            string folderName,
            string sPDFName, string sPDFDate,
            List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool isforHot, bool isVisualCheck = false)
        {
            var i = model.Instances;

            // Both points are overwritten by one of the branches below.
            Point3D pnt1 = new Point3D();
            Point3D pnt2 = new Point3D();

            // Input Y becomes the model's elevation. With "-Z", (1, 2, 3) becomes (1, -3, 2); with
            // any other value it becomes (-3, -1, 2).
            if (northDir == "-Z")
            {
                pnt1 = new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y);
                pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y);
            }
            else
            {
                pnt1 = new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y);
                pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);
            }

            //IFC Offset
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                // The shift is added to both points, so the length and direction computed later
                // are unchanged. It is applied only when at least one offset is non-zero.
                Vector3D _sh = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);

                pnt1 = Point3D.Add(pnt1, _sh);
                pnt2 = Point3D.Add(pnt2, _sh);
            }
            // Every entity and relation of the pipe is created inside this transaction and is
            // persisted by the Commit at the end.
            using (ITransaction txn = model.BeginTransaction("Create Pipe"))
            {
                IfcPipeSegment pipe = i.New<IfcPipeSegment>();
                {
                    // Hot-case segments get a "(HOT)" suffix and, further down, a higher
                    // transparency.
                    pipe.Name = pipeName + (isforHot ? "(HOT)" : "");

                    //Make Geom.
                    Vector3D dirVector = Point3D.Subtract(pnt2, pnt1);
                    // The length is read before Normalize, which turns dirVector into a unit
                    // vector.
                    double length = dirVector.Length;
                    dirVector.Normalize();
                    // Elbow runs are lengthened by half the outer diameter. Because the extrusion
                    // starts at pnt1, only the far end grows: a length of 1000 with oD 200 becomes
                    // 1100.
                    if (isElbow) length += 0.5 * oD;

                    //http://www.buildingsmart-tech.org/ifc/IFC2x3/TC1/html/ifcprofileresource/lexical/ifcrectangleprofiledef.htm
                    //http://www.buildingsmart-tech.org/ifc/IFC2x3/TC1/html/ifcprofileresource/lexical/ifccircleprofiledef.htm

                    IFCSections _IFCSection = isVisualCheck ? IFCSections.Rectangle : IFCSection;

                    // Visual-check mode forces a rectangle. Otherwise the requested section is
                    // passed through without the IsPolygonSection check that the flange applies.
                    var profile = CreateSectionProfile(model, _IFCSection, oD);

                    var body = i.New<IfcExtrudedAreaSolid>(b =>
                    {
                        // model the body alonx x-axis, with a depth (height) of 'length'
                        b.Depth = (IfcPositiveLengthMeasure)length;
                        // The profile is extruded along the Position's local Z for the full
                        // length, so the run direction comes only from the Position set below.
                        b.SweptArea = profile;

                        // Axis for extrusion is Z (height) Mimic Piping
                        b.ExtrudedDirection = i.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));

                        // The Position turns the solid's local Z toward the run direction, with
                        // its origin at the placement origin, pnt1.
                        b.Position = i.New<IfcAxis2Placement3D>(pos =>
                        {
                            pos.Location = i.New<IfcCartesianPoint>(p => p.SetXY(0, 0));

                            //Set Direction using dirVector
                            pos.RefDirection = i.New<IfcDirection>();
                            // Same perpendicular rule as the flange: near-X runs use (0,1,0);
                            // otherwise the normalized (0, Z, -Y) is used. For example, direction
                            // (0,0,1) gives (0,1,0).
                            if (Math.Abs(dirVector.X) >= 0.99) pos.RefDirection.SetXYZ(0, 1, 0);
                            else
                            {
                                Vector3D rv = new Vector3D(0, dirVector.Z, -dirVector.Y);
                                rv.Normalize();
                                pos.RefDirection.SetXYZ(0, rv.Y, rv.Z);
                            }
                            // Axis is the unit run direction, so the extrusion points from pnt1
                            // toward pnt2.
                            pos.Axis = i.New<IfcDirection>();
                            pos.Axis.SetXYZ(dirVector.X, dirVector.Y, dirVector.Z);
                        });
                    });

                    //colour the box
                    var color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                    // Stressed parts use Color5_TF in visual-check mode and Color1_TF otherwise;
                    // the rest use Color4_TF. Hot parts move halfway toward full transparency, so
                    // 0.4 becomes 0.7.
                    if (isforHot) color_TF = 0.5 * (1 + color_TF);

                    // A single styled item covers the one solid; only its name, style name and
                    // transparency depend on stress state.
                    i.New<IfcStyledItem>(itm =>
                    {
                        itm.Name = isStressed ? "Stressed" : "Not satisfied";
                        var istyles = itm.Styles;

                        istyles.Add(i.New<IfcSurfaceStyle>(style =>
                        {
                            style.Name = isStressed ? "Stressed Style" : "Not satisfied Style"; //needed for NavisWorks to see the styling
                            style.Side = IfcSurfaceSide.BOTH;
                            style.Styles.Add(i.New<IfcSurfaceStyleRendering>(r =>
                            {
                                r.Transparency = color_TF;
                                // The diffuse colour is pure blue in every case.
                                r.DiffuseColour = i.New<IfcColourRgb>(c => { c.Blue = (IfcNormalisedRatioMeasure)1; c.Green = (IfcNormalisedRatioMeasure)0; c.Red = (IfcNormalisedRatioMeasure)0; });
                            }));
                        }));

                        // only target the following item with the style (geometryrepinstance in navis nwc)
                        itm.Item = body; //targets the body (extrutional area solid / clipping box)
                    });

                    //dummy transparant representation
                    var shape = i.New<IfcShapeRepresentation>(s =>
                    {
                        // in case we want to force specific context, we can do it explicitly, however in this case it is probably best left blank so that it is inferred from the representations provided
                        s.ContextOfItems = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                        // ContextOfItems is the model's first geometric context, or null if the
                        // model has none. The representation is a SweptSolid Body that holds only
                        // the extruded solid.
                        s.RepresentationType = "SweptSolid";
                        s.RepresentationIdentifier = "Body";
                        s.Items.Add(body);
                    });

                    // it is a 3D object, so place in 3D around 0, 0, 0
                    pipe.Representation = i.New<IfcProductDefinitionShape>(prodShape => prodShape.Representations.Add(shape));

                    // The placement is world-aligned, with X along (1,0,0) and Z along (0,0,1),
                    // and its origin is at pnt1. The run direction lives in the solid's Position
                    // instead.
                    var placement = i.New<IfcLocalPlacement>(lp =>
                    {
                        var axis3D = i.New<IfcAxis2Placement3D>();

                        axis3D.RefDirection = i.New<IfcDirection>();
                        axis3D.RefDirection.SetXYZ(1, 0, 0);

                        axis3D.Axis = i.New<IfcDirection>();
                        axis3D.Axis.SetXYZ(0, 0, 1);

                        axis3D.Location = i.New<IfcCartesianPoint>();
                        axis3D.Location.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z);

                        lp.RelativePlacement = axis3D;
                    });

                    pipe.ObjectPlacement = placement;

                    //Material
                    var pipeMaterial = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                    // The pipe is associated directly with a plain IfcMaterial, not with a layer
                    // set usage as the flange is.
                    i.New<IfcRelAssociatesMaterial>(rel =>
                    {
                        rel.RelatedObjects.Add(pipe);
                        rel.RelatingMaterial = pipeMaterial;
                    });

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

                    // Stores the raw northDir input that chose the axis mapping above.
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "North_Dir";
                        p.NominalValue = new IfcLabel(northDir);
                    }));

                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Z_A";

                        // Z_A, X_D and Y_L each read only the first displacement row and fall back
                        // to "FAIL" when the list is empty. Each label is prefixed with the field
                        // name, so a ZI_AXL_M of 0.25 gives "ZI_AXL_M 0.25".
                        string _s_z_a = "FAIL";
                        if (_dISPLACEMENTS_TBLs.Count > 0)
                        {
                            var dis = _dISPLACEMENTS_TBLs.First();
                            _s_z_a = dis.ZI_AXL_M.ToString();
                        }

                        p.NominalValue = new IfcLabel("ZI_AXL_M " + _s_z_a);
                    }));

                    // X_D reports XI_DIR_M from the first row.
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "X_D";

                        string _s_x_d = "FAIL";
                        if (_dISPLACEMENTS_TBLs.Count > 0)
                        {
                            var dis = _dISPLACEMENTS_TBLs.First();
                            _s_x_d = dis.XI_DIR_M.ToString();
                        }

                        p.NominalValue = new IfcLabel("XI_DIR_M " + _s_x_d);
                    }));

                    // Y_L reports YI_LAT_M from the first row.
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Y_L";

                        string _s_y_l = "FAIL";
                        if (_dISPLACEMENTS_TBLs.Count > 0)
                        {
                            var dis = _dISPLACEMENTS_TBLs.First();
                            _s_y_l = dis.YI_LAT_M.ToString();
                        }

                        p.NominalValue = new IfcLabel("YI_LAT_M " + _s_y_l);
                    }));

                    // One IfcRelDefinesByProperties links the pipe to a property set that holds
                    // all collected properties.
                    i.New<IfcRelDefinesByProperties>(r =>
                    {
                        r.RelatedObjects.Add(pipe);
                        r.RelatingPropertyDefinition = i.New<IfcPropertySet>(ps =>
                        {
                            ps.Description = "Attribute";
                            ps.HasProperties.AddRange(props);
                        });
                    });
                    #endregion

                }
                // Commit persists every entity created above, and the pipe is returned only after
                // it.
                txn.Commit();

                return pipe;
            }
        }
    }
}
