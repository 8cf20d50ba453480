/*
 * Builds content for an in-memory IFC4 model through xbim: the store with its project, a building
 * linked to that project, and pipe fittings (reducers and elbows), each with swept-solid geometry,
 * a surface colour, a material and a custom property set. CreateandInitModel must run first,
 * because CreateBuilding looks up the project and the fitting methods take the first geometric
 * representation context already in the model. Each method makes its edits inside its own
 * transaction and commits before returning. The fitting methods remap input points by the north
 * direction and move them by the Options_IFC shifts before building geometry from them.
 */
using Xbim.Ifc;
using Xbim.Common;
using Xbim.Ifc4.ProductExtension;
using Xbim.IO;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Common.Step21;
using Xbim.Ifc4.Kernel;
using System.Linq;
using Xbim.Ifc4.MeasureResource;
using System.Windows.Media.Media3D;
using System;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PropertyResource;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using HelixToolkit.Wpf;
using Xbim.Ifc4.ProfileResource;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Adds a building named name, placed at the origin with default axes, and links it to the
        /// first IfcProject found. With no project in the model, the building is still created and
        /// returned but stays unlinked.
        /// </summary>
        public static IfcBuilding CreateBuilding(IfcStore model, string name)
        {
            // xbim creates instances only inside an open transaction, and the changes are kept
            // only by the Commit below.
            using (ITransaction txn = model.BeginTransaction("Create Building"))
            {
                // create a building
                var building = model.Instances.New<IfcBuilding>();
                building.Name = name;
                building.CompositionType = IfcElementCompositionEnum.ELEMENT;
                var localplacement = model.Instances.New<IfcLocalPlacement>();
                building.ObjectPlacement = localplacement;


                var ax2 = model.Instances.New<IfcAxis2Placement3D>();
                localplacement.RelativePlacement = ax2;
                ax2.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));

                // put building inside a project
                var project = model.Instances.OfType<IfcProject>().FirstOrDefault();
                // The null-conditional call skips linking when no project exists instead of
                // throwing.
                project?.AddBuilding(building);
                txn.Commit();
                return building;
            }
        }

        /// <summary>
        /// Creates an IFC4 store with fixed editor credentials and adds one project named
        /// projectName with SI units. The store is returned open, so callers can run further
        /// transactions on it.
        /// </summary>
        public static IfcStore CreateandInitModel(string projectName)
        {
            var credentials = new XbimEditorCredentials
            {
                ApplicationDevelopersName = "xbim developer",
                ApplicationFullName = "Hello Wall Application",
                ApplicationIdentifier = "HelloWall.exe",
                ApplicationVersion = "1.0",
                EditorsFamilyName = "Team",
                EditorsGivenName = "xbim",
                EditorsOrganisationName = "xbim developer"
            };

            // InMemoryModel keeps everything in memory; nothing reaches disk unless the caller
            // saves the store.
            var model = IfcStore.Create(credentials, XbimSchemaVersion.Ifc4, XbimStoreType.InMemoryModel);

           

            using (var transaction = model.BeginTransaction("Initialise Model"))
            {
                // create a project
                var project = model.Instances.New<IfcProject>();

                // These units set how the fitting methods' lengths and angles are read.
                project.Initialize(ProjectUnits.SIUnitsUK);
                project.Name = projectName;

                transaction.Commit();
            }
            return model;
        }

        /// <summary>
        /// Builds one tapered reducer between _pnt1 and _pnt2 with end diameters oD1 and oD2.
        /// Geometry is a tapered extrusion placed at the larger end, with an optional sideways tilt
        /// for eccentric reducers; colour comes from the stress and hot flags, and the property set
        /// records the file, line and P&amp;ID details.
        /// </summary>
        public static IfcPipeFitting CreateReducer(IfcStore model, string northDir, double oD1, double oD2, System.Windows.Media.Media3D.Point3D _pnt1, System.Windows.Media.Media3D.Point3D _pnt2, string reducerName, string stressFile, bool isStressed, IFCSections IFCSection, string lineNo, string folderName, string sPDFName, string sPDFDate, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool eccentric, bool isforHot, bool isVisualCheck)
        {
            var i = model.Instances;
            Point3D pnt1, pnt2;
            // Input Y becomes elevation. With "-Z", (x, y, z) maps to (x, −z, y), so (1, 2, 3)
            // gives (1, −3, 2); any other value maps to (−z, −x, y), giving (−3, −1, 2).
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
            // Swaps diameters and points together so each diameter stays with its own end. After
            // this step oD1 >= oD2 and pnt1 is the larger end; for example 100 and 150 become 150
            // and 100.
            if (oD2 > oD1)
            {
                double t = oD2;
                oD2 = oD1;
                oD1 = t;

                var tmp = pnt2;
                pnt2 = pnt1;
                pnt1 = tmp;
            }
            // Shifts go East to X, North to Y and elevation to Z. Both points move by the same
            // vector, so length and direction stay unchanged.
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                Vector3D translationVector = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt1 = Point3D.Add(pnt1, translationVector);
                pnt2 = Point3D.Add(pnt2, translationVector);
            }

            // A unit vector from the larger end to the smaller end. It picks the vertical case and
            // sets the horizontal placement axis below, so it needs two distinct points.
            Vector3D vBranch = pnt2 - pnt1;
            vBranch.Normalize();


            using (var txn = model.BeginTransaction("Create Reducer"))
            {
                var reducer = i.New<IfcPipeFitting>();
                reducer.Name = reducerName + (isforHot ? "(HOT)" : "");
                reducer.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                // A visual check forces a rectangular section for both end profiles, whatever
                // IFCSection was passed.
                IFCSections isection = isVisualCheck ? IFCSections.Rectangle : IFCSection;
                var profile1 = CreateSectionProfile(model, isection, oD1);
                var profile2 = CreateSectionProfile(model, isection, oD2);
                //VDir----------------------------------
                Vector3D vDir;
                // A Z component above 0.8 (within about 37 degrees of vertical) counts as
                // vertical. In that case the placement below uses the world axes, so local and
                // world directions match and vDir can be vBranch itself.
                if (vBranch.Z.Abs() > 0.8)
                { //direction vertical
                    vDir = new Vector3D(vBranch.X, vBranch.Y, vBranch.Z);
                }
                else
                {
                    // An eccentric reducer tilts the extrusion in local X by the difference of the
                    // radii over the length. For example, oD1 = 200, oD2 = 100 and length 500 give
                    // (−50, 0, 500), about (−0.0995, 0, 0.995) once normalized. When vBranch.Z < 0
                    // and oD2 < oD1, the sign flips to +50.
                    if (eccentric)
                    {
                        if ((oD2 > oD1 && vBranch.Z > 0) || (oD2 < oD1 && vBranch.Z < 0))
                        {
                            vDir = new Vector3D(((oD1 / 2) - (oD2 / 2)), 0, pnt2.DistanceTo(pnt1));

                        }
                        else
                        {
                            vDir = new Vector3D(((oD2 / 2) - (oD1 / 2)), 0, pnt2.DistanceTo(pnt1));
                        }
                    }
                    else
                    {
                        // A concentric reducer extrudes straight along local Z, which the
                        // placement below points along the horizontal run.
                        vDir = new Vector3D(0, 0, 1);
                    }
                    vDir.Normalize();

                }

                //BODY CREATION-------------------------------------------
                var body = i.New<IfcExtrudedAreaSolidTapered>();
                // The taper runs Depth along ExtrudedDirection, from profile1 at the placement
                // origin to profile2.
                body.Depth = (pnt2.DistanceTo(pnt1));
                body.SweptArea = profile1;
                body.EndSweptArea = profile2;
                body.ExtrudedDirection = i.New<IfcDirection>(d => { d.SetXYZ(vDir.X, vDir.Y, vDir.Z); });
                body.Position = i.New<IfcAxis2Placement3D>(ax =>
                {
                    // The body sits at the origin of a placement located at pnt1. The world
                    // location comes from the placement, not from this point.
                    ax.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                });
                // Stressed with a visual check uses Color5_TF, stressed alone uses Color1_TF, and
                // unstressed uses Color4_TF. Hot fittings move halfway toward 1, so 0.4 becomes
                // 0.7. bleu, Vert and Rojo then turn this one value into the three channels.
                double color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5 * (1 + color_TF);
                i.New<IfcStyledItem>(s => { s.Styles.Add(i.New<IfcSurfaceStyle>(l => { l.Side = IfcSurfaceSide.POSITIVE; l.Styles.Add(i.New<IfcSurfaceStyleRendering>(x => { x.DiffuseColour = i.New<IfcColourRgb>(rgb => { rgb.Blue = bleu(color_TF); rgb.Green = Vert(color_TF); rgb.Red = Rojo(color_TF); }); })); })); s.Item = body; });
                var shape = i.New<IfcShapeRepresentation>();
                // Takes the first representation context in the model. If none exists,
                // ContextOfItems stays null.
                shape.ContextOfItems = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                shape.RepresentationType = "SweptSolid";
                shape.RepresentationIdentifier = "Body";
                shape.Items.Add(body);

                var productShape = i.New<IfcProductDefinitionShape>();
                productShape.Representations.Add(shape);
                reducer.Representation = productShape;

                //LOCATION-----------------------------------
                IfcLocalPlacement localplacement = i.New<IfcLocalPlacement>();
                IfcAxis2Placement3D ax2 = i.New<IfcAxis2Placement3D>();
                ax2.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z));
                ax2.RefDirection = i.New<IfcDirection>();
                ax2.Axis = i.New<IfcDirection>();
                // Horizontal runs use local Z along the horizontal projection of vBranch and local
                // X pointing straight down. Any slight slope of the run is dropped, and the
                // eccentric offset along local X lies in the vertical plane. Vertical runs use the
                // world axes, matching vDir above.
                if (vBranch.Z.Abs() > 0.8)
                {
                    ax2.RefDirection.SetXYZ(1, 0, 0);
                    ax2.Axis.SetXYZ(0, 0, 1);
                }
                else
                {
                    ax2.RefDirection.SetXYZ(0, 0, -1);
                    ax2.Axis.SetXYZ(vBranch.X, vBranch.Y, 0);
                }
                localplacement.RelativePlacement = ax2;

                reducer.ObjectPlacement = localplacement;

                //MATERIAL-----------------------------------------
                var material = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                i.New<IfcRelAssociatesMaterial>(ra => { ra.RelatingMaterial = material; ra.RelatedObjects.Add(reducer); });
                //PROP
                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, sPDFName));
                var props = new List<IfcProperty>();

                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "STRESS FILE"; p.NominalValue = new IfcText(stressFile); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "LINE NUMBER"; p.NominalValue = new IfcText(lineNo); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "P&ID NAME"; p.NominalValue = new IfcText(sPDFName); }));
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "ISOMETRIC FILE"; p.NominalValue = new IfcText(sPDFLinkUri); }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "ISOMETRIC_LOCATION"; p.NominalValue = new IfcText(Options_IFC.AltfolderValue); }));
                    }

                }
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "P&ID DATE"; p.NominalValue = new IfcText(sPDFDate); }));
                // Diameters are stored divided by scaleFactor, the divisor CreateElbow also uses
                // for OD and Bend R. ToString follows the current culture.
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "OD#1"; p.NominalValue = new IfcText((oD1 / scaleFactor).ToString()); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "OD#2"; p.NominalValue = new IfcText((oD2 / scaleFactor).ToString()); }));

                // Stores the colour value times ten with one decimal, so 0.7 is written as "7.0";
                // the decimal separator follows the current culture.
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "CFD PIPE SIZE"; p.NominalValue = new IfcText((color_TF * 10).ToString("f1")); }));


                // One property set holds all the properties collected above, linked to this
                // reducer alone.
                i.New<IfcRelDefinesByProperties>(a =>
                {
                    a.Name = "Pset_Custom_Props";
                    a.Description = "Pset_Custom_Props";
                    a.RelatingPropertyDefinition = i.New<IfcPropertySet>(ps =>
                    {
                        ps.Name = "Pset_Custom_Props";

                        ps.HasProperties.AddRange(props);
                    });
                    a.RelatedObjects.Add(reducer);
                });

                txn.Commit();
                return reducer;
            }
        }
        /// <summary>
        /// Builds one bend from start pntA through the middle point pntB to end pnt2 around centre
        /// pntC, with bend angle bendD in degrees. Circle sections use a swept disk along the point
        /// path; other sections revolve a profile about an axis through the bend plane's normal.
        /// Styling, material and properties follow the reducer's pattern, adding bend data.
        /// </summary>
        public static IfcPipeFitting CreateElbow(IfcStore model, string northDir, double oD, double bendR, double bendD, System.Windows.Media.Media3D.Point3D _pntA, System.Windows.Media.Media3D.Point3D _pntB, System.Windows.Media.Media3D.Point3D _pnt2, System.Windows.Media.Media3D.Point3D _pntC, string elbowName, string stressFile, bool isStressed, IFCSections IFCSection, string lineNo, string folderName, string sPDFName, string sPDFDate, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool isforHot, bool isVisualCheck)
        {
            var i = model.Instances;

            // For hot fittings the angle is taken from the points themselves: the angle between
            // pntA − pntC and pnt2 − pntC, in degrees. Vectors (1, 0, 0) and (0, 1, 0) give a
            // cosine of 0, so 90. The clamp keeps rounding past ±1 out of Acos. This runs before
            // the remap, which only swaps and negates axes, so angles are unchanged.
            if (isforHot)
            {
                Vector3D vector1 = _pntA - _pntC;
                Vector3D vector2 = _pnt2 - _pntC;
                double dotProduct = Vector3D.DotProduct(vector1, vector2);
                double magnitude1 = vector1.Length;
                double magnitude2 = vector2.Length;

                double cosAngle = dotProduct / (magnitude1 * magnitude2);
                cosAngle = Math.Max(-1.0, Math.Min(1.0, cosAngle));

                bendD = Math.Acos(cosAngle) * (180 / Math.PI);
            }
            // Keeps the tube radius below the bend radius: bendR = 100 with oD = 250 caps OD at
            // 198. The OD property below stores this capped value.
            if (oD >= bendR * 2) oD = bendR * 2 * 0.99;


            Point3D pntA, pntB, pnt2, pntC;
            // Same axis remap as in CreateReducer, applied to all four points.
            if (northDir == "-Z")
            {
                pntA = new Point3D(_pntA.X, -_pntA.Z, _pntA.Y);
                pntB = new Point3D(_pntB.X, -_pntB.Z, _pntB.Y);
                pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y);
                pntC = new Point3D(_pntC.X, -_pntC.Z, _pntC.Y);
            }
            else
            {
                pntA = new Point3D(-_pntA.Z, -_pntA.X, _pntA.Y);
                pntB = new Point3D(-_pntB.Z, -_pntB.X, _pntB.Y);
                pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);
                pntC = new Point3D(-_pntC.Z, -_pntC.X, _pntC.Y);
            }
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                Vector3D translationVector = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pntA = Point3D.Add(pntA, translationVector);
                pntB = Point3D.Add(pntB, translationVector);
                pnt2 = Point3D.Add(pnt2, translationVector);
                pntC = Point3D.Add(pntC, translationVector);
            }
            using (var txn = model.BeginTransaction("Create Elbow"))
            {

                var elbow = i.New<IfcPipeFitting>();
                elbow.Name = elbowName + (isforHot ? "(HOT)" : "");
                elbow.PredefinedType = IfcPipeFittingTypeEnum.BEND;
                // The normal of the bend plane, pointing so that a right-hand turn about it
                // carries pntA toward pnt2. Collinear points give a zero vector here.
                Vector3D rotationAxis = Vector3D.CrossProduct(pntA - pntC, pnt2 - pntC);
                rotationAxis.Normalize();
                // The start direction from the centre to pntA; reversed, it is the profile
                // position's RefDirection below.
                Vector3D refDirection = pntA - pntC; refDirection.Normalize();
                IFCSections isection = isVisualCheck ? IFCSections.Rectangle : IFCSection;
                IfcSolidModel body;
                // The swept disk follows the three-point polyline, which is two straight segments
                // meeting at pntB, not an arc.
                if (isection == IFCSections.Circle)
                {
                    body = i.New<IfcSweptDiskSolid>(solid =>
                    {
                        solid.Directrix = i.New<IfcPolyline>(d =>
                        {
                            d.Points.Add(i.New<IfcCartesianPoint>(p => p.SetXYZ(pntA.X, pntA.Y, pntA.Z)));
                            d.Points.Add(i.New<IfcCartesianPoint>(p => p.SetXYZ(pntB.X, pntB.Y, pntB.Z)));
                            d.Points.Add(i.New<IfcCartesianPoint>(p => p.SetXYZ(pnt2.X, pnt2.Y, pnt2.Z)));

                        });
                        solid.Radius = (double)oD / 2;
                    });
                }
                else
                {
                    // The tangent at pntA in the direction of the turn. In the profile position
                    // below, local Z is vTan and local X is toward pntC, so local Y works out to
                    // rotationAxis.
                    Vector3D vTan = Vector3D.CrossProduct(rotationAxis, refDirection);

                    vTan.Normalize();
                    var profile = CreateSectionProfile(model, isection, oD);
                    body = i.New<IfcRevolvedAreaSolid>(solid =>
                    {
                        solid.Axis = i.New<IfcAxis1Placement>(a =>
                        {
                            a.Axis = i.New<IfcDirection>(d => d.SetXYZ(0, 1, 0));
                            // The axis sits bendR along local X, so it passes through pntC only
                            // when the distance from pntA to pntC equals bendR.
                            a.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(bendR, 0, 0));

                        });
                        // The revolution angle is bendD converted from degrees to radians, the
                        // plane angle unit of the SI-UK units set on the project.
                        solid.Angle = bendD * Math.PI / 180;
                        solid.SweptArea = profile;
                        // The profile lies at pntA across the tangent, with X toward pntC, so in
                        // this position pntC is bendR along X and the bend-plane normal is Y.
                        solid.Position = i.New<IfcAxis2Placement3D>(a3 =>
                        {
                            a3.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(pntA.X, pntA.Y, pntA.Z));
                            a3.RefDirection = i.New<IfcDirection>(d => d.SetXYZ(-refDirection.X, -refDirection.Y, -refDirection.Z));
                            a3.Axis = i.New<IfcDirection>(d => d.SetXYZ(vTan.X, vTan.Y, vTan.Z));

                        });
                    });
                }
                // Same colour choice and hot lightening as in CreateReducer.
                double color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5 * (1 + color_TF);
                i.New<IfcStyledItem>(s => s.Styles.Add(i.New<IfcSurfaceStyle>(l =>
                {
                    l.Side = IfcSurfaceSide.POSITIVE; l.Styles.Add(i.New<IfcSurfaceStyleRendering>(
                        x =>
                        {
                            x.DiffuseColour = i.New<IfcColourRgb>(rgb => { rgb.Blue = bleu(color_TF); rgb.Green = Vert(color_TF); rgb.Red = Rojo(color_TF); });
                        }));
                    // Item is set inside the nested initialisers, which run while the styled item
                    // is created, so the style is tied to this body.
                    s.Item = body;
                })));
                var shape = i.New<IfcShapeRepresentation>(s =>
                {
                    // As in CreateReducer, the first context in the model is used, and null if
                    // there is none.
                    s.ContextOfItems = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                    s.RepresentationType = "SweptSolid";
                    s.RepresentationIdentifier = "Body";
                    s.Items.Add(body);
                });

                elbow.Representation = i.New<IfcProductDefinitionShape>(p =>
                {
                    p.Representations.Add(shape);
                });


                // The placement uses the model axes, since the geometry is already given in
                // model coordinates with a zero origin. Changing these directions would
                // rotate the whole solid.
                elbow.ObjectPlacement = i.New<IfcLocalPlacement>(l => l.RelativePlacement = i.New<IfcAxis2Placement3D>(a3 =>
                {
                    a3.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    a3.RefDirection = i.New<IfcDirection>(d => d.SetXYZ(1, 0, 0));
                    a3.Axis = i.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                }));
                // Each call creates its own material instance rather than reusing one.
                var material = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                i.New<IfcRelAssociatesMaterial>(ra => { ra.RelatingMaterial = material; ra.RelatedObjects.Add(elbow); });

                //PROP
                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, sPDFName));
                var props = new List<IfcProperty>();
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "STRESS FILE"; p.NominalValue = new IfcText(stressFile); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "LINE NUMBER"; p.NominalValue = new IfcText(lineNo); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "P&ID NAME"; p.NominalValue = new IfcText(sPDFName); }));
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "ISOMETRIC FILE"; p.NominalValue = new IfcText(sPDFLinkUri); }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "ISOMETRIC_LOCATION"; p.NominalValue = new IfcText(Options_IFC.AltfolderValue); }));
                    }
                }
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "P&ID DATE"; p.NominalValue = new IfcText(sPDFDate); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "OD"; p.NominalValue = new IfcText((oD / scaleFactor).ToString()); }));
                // Bend D is stored in degrees and not scaled. For hot fittings it is the angle
                // recomputed from the points, not the value passed in.
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "Bend D"; p.NominalValue = new IfcText(bendD.ToString()); }));
                props.Add(i.New<IfcPropertySingleValue>(p => { p.Name = "Bend R"; p.NominalValue = new IfcText((bendR / scaleFactor).ToString()); }));

                i.New<IfcRelDefinesByProperties>(a =>
                {
                    a.Name = "Pset_Custom_Props";
                    a.Description = "Pset_Custom_Props";
                    a.RelatingPropertyDefinition = i.New<IfcPropertySet>(ps =>
                    {
                        ps.Name = "Pset_Custom_Props";

                        ps.HasProperties.AddRange(props);
                    });
                    a.RelatedObjects.Add(elbow);
                });
                // All entities created above are kept only by this commit.
                txn.Commit();
                return elbow;
            }
        }
    }
}
