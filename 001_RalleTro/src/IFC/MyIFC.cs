/*
 * Builds an IFC4 model in memory with xbim and fills it with pipe reducers and elbows made from
 * piping coordinates. CreateandInitModel makes the store and its project, and CreateBuilding hangs
 * a building under the first project it finds. The two fitting methods follow the same path: they
 * remap the incoming points into the model's axes, add the global shifts from Options_IFC, and
 * then, inside one transaction, build the solid, a colour style, a shape representation, a
 * placement, a material link and a property set. Options_IFC is read afresh on every call, so
 * changing its settings between calls affects only the fittings built afterwards.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common.Step21;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Vector = System.Windows.Vector;
namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Creates the building in its own transaction and links it to the first IfcProject in the
        /// model. If the model has no project, the building is still created and returned but
        /// belongs to no project, so CreateandInitModel is expected to run first.
        /// </summary>
        public static Xbim.Ifc4.ProductExtension.IfcBuilding CreateBuilding(Xbim.Ifc.IfcStore model, string name)
        {
            using (var txn = model.BeginTransaction("Create Building"))
            {
                var building = model.Instances.New<IfcBuilding>();
                building.Name = name;
                building.CompositionType = Xbim.Ifc4.Interfaces.IfcElementCompositionEnum.ELEMENT;
                var ifcLocalPlacement = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                building.ObjectPlacement = ifcLocalPlacement;
                var ax3d = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                ifcLocalPlacement.RelativePlacement = ax3d;
                // Only Location is set, so the IFC defaults apply to Axis and RefDirection, and
                // the building frame coincides with the world frame.
                ax3d.Location = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));

                // Takes only the first project. A null result skips the link without any error.
                var project = model.Instances.OfType<Xbim.Ifc4.Kernel.IfcProject>().FirstOrDefault();
                if (project != null)
                {
                    project.AddBuilding(building);
                }
                txn.Commit();
                return building;
            }
        }
        /// <summary>
        /// Creates an in-memory IFC4 store stamped with fixed editor credentials, then adds one
        /// IfcProject named projectName in its own transaction. CreateBuilding and the fitting
        /// methods find that project, and the first representation context, in this store by
        /// lookup.
        /// </summary>
        public static Xbim.Ifc.IfcStore CreateandInitModel(string projectName)
        {
            var credentials = new Xbim.Ifc.XbimEditorCredentials
            {
                ApplicationDevelopersName = "xbim developer",
                ApplicationFullName = "Hello Wall Application",
                ApplicationIdentifier = "HelloWall.exe",
                ApplicationVersion = "1.0",
                EditorsFamilyName = "Team",
                EditorsGivenName = "xbim",
                EditorsOrganisationName = "xbim developer"
            };

            var model = Xbim.Ifc.IfcStore.Create(credentials, XbimSchemaVersion.Ifc4, Xbim.IO.XbimStoreType.InMemoryModel);

            using (var txn = model.BeginTransaction("Initialise Model"))
            {
                var project = model.Instances.New<Xbim.Ifc4.Kernel.IfcProject>();
                // Sets the project units. The fitting methods write coordinates, diameters and
                // lengths as bare numbers, which are read in these units.
                project.Initialize(Xbim.Common.ProjectUnits.SIUnitsUK);
                project.Name = projectName;
                txn.Commit();
            }
            return model;
        }

        /// <summary>
        /// Builds one reducer as a tapered extrusion from the larger end to the smaller end,
        /// colours it by stress state and attaches Pset_PipeReducer. The solid is built at the
        /// origin, and the object placement carries both the position and the turn toward the run,
        /// which is the opposite of CreateElbow.
        /// </summary>
        public static IfcPipeFitting CreateReducer(Xbim.Ifc.IfcStore model, string northDir, double oD1, double oD2, Point3D _pnt1, Point3D _pnt2, string reducerName, string stressFile, bool isStressed, IFCSections IFCSection, string lineNo, string folderName, string sPDFName, string sPDFDate, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, bool eccentric, bool isforHot, bool isVisualCheck)
        {
            var instances = model.Instances;
            Point3D pnt1, pnt2;
            // Remaps the input axes so that input Y becomes elevation. Example: input (1, 2, 3)
            // gives (1, -3, 2) for "-Z" and (-3, -1, 2) for any other northDir string.
            if (northDir == "-Z")
            {
                pnt1 = new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y);
                pnt2 = new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y);
            }else
            {
                pnt1 = new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y);
                pnt2 = new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);
            }

            // Swaps sizes and ends so that oD1 is never smaller than oD2 and pnt1 is the larger
            // end. Example: oD1 100 and oD2 200 become 200 and 100, with the points traded too.
            // Equal sizes are left as they are.
            if (oD2 > oD1)
            {
                var d = oD2;
                oD2 = oD1;
                oD1 = d;
                var p = pnt2;
                var p1 = pnt1;
                pnt2 = p1;
                pnt1 = p;
            }
            // Shifts are added after the remap, so they act along the model's east, north and
            // elevation axes. Both ends move by the same vector, so the length and direction stay
            // unchanged.
            if ((Options_IFC.EastShift != 0) || (Options_IFC.NorthShift != 0) || (Options_IFC.ELShift != 0))
            {
                var _ss = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt1 = Point3D.Add(pnt1 , _ss);
                pnt2 = Point3D.Add(pnt2, _ss);
            }
            // Unit vector from the large end to the small end. It drives both the sweep direction
            // and the choice of placement further down.
            var vDir = pnt2 - pnt1;
            vDir.Normalize();
            using (var txn = model.BeginTransaction("Create Reducer"))
            {
                var reducer = instances.New<IfcPipeFitting>();
                // The "(HOT)" suffix marks the copy drawn at hot position. The same flag also
                // lightens the colour below.
                reducer.Name = reducerName + (isforHot ? "(HOT)" : "");
                reducer.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                // A visual check replaces the requested section with a rectangle for both end
                // profiles.
                IFCSections _IFCSection = isVisualCheck ? IFCSections.Rectangle : IFCSection;
                // The larger profile comes first because SweptArea is the start of the extrusion,
                // which sits at pnt1.
                var profile1_ = CreateSectionProfile(model, _IFCSection, oD1);
                var profile2_ = CreateSectionProfile(model, _IFCSection, oD2);

                Vector3D sweepDir;
                // Treats a run as near vertical when more than 0.8 of its unit length is vertical,
                // that is, steeper than about 53 degrees. The placement branch below uses the same
                // test, so the two must stay in step.
                if (vDir.Z.Abs() > 0.8)
                {
                    // For steep runs the placement keeps the world axes, so the run direction can
                    // be used directly as the local sweep.
                    sweepDir = new Vector3D(
                        vDir.X,
                        vDir.Y,
                        vDir.Z);
                }     
                else
                {
                    if (eccentric)
                    {
                        // Tilts the sweep sideways along local X by half the diameter difference
                        // over the length. Example: oD1 200, oD2 100 and a distance of 300 with
                        // vDir.Z not negative take the else branch, giving (-50, 0, 300) before
                        // normalising.
                        if ((oD2 > oD1 && vDir.Z > 0) || (oD2 < oD1 && vDir.Z < 0))
                        {
                            sweepDir = new Vector3D(
                                (oD1 / 2) - (oD2 / 2),
                                0,
                                pnt2.DistanceTo(pnt1));
                        }
                        else
                        {
                            sweepDir = new Vector3D(
                                (oD2 / 2) - (oD1 / 2),
                                0,
                                pnt2.DistanceTo(pnt1));
                        }
                    }
                    else
                    {
                        // A concentric reducer extrudes straight along local Z, which the
                        // placement aligns with the run.
                        sweepDir = new Vector3D(0, 0, 1);
                    }

                    // Only this branch needs normalising, since the eccentric vector is built from
                    // raw lengths. The steep branch reuses the already unit-length vDir.
                    sweepDir.Normalize();
                }

                var body = instances.New<IfcExtrudedAreaSolidTapered>();
                // Depth is measured along ExtrudedDirection, so a tilted eccentric sweep covers a
                // little less than this distance along local Z.
                body.Depth = pnt2.DistanceTo(pnt1);
                body.SweptArea = profile1_;

                // The smaller profile ends the taper, so the section shrinks from oD1 to oD2 over
                // the depth.
                body.EndSweptArea =
                   profile2_;
                body.ExtrudedDirection = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(ed =>
                {
                    ed.SetXYZ(sweepDir.X, sweepDir.Y, sweepDir.Z);
                });
                // The body sits at the origin of the placement below, which alone carries the
                // location and the turn to the run direction.
                body.Position = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>(a2p3d =>
                {
                    a2p3d.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                });
                // A stressed fitting takes Color5 under a visual check and Color1 otherwise. An
                // unstressed fitting takes Color4.
                double color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF): Options_IFC.Color4_TF;
                // Maps a value from 0 to 1 into the range 0.5 to 1. Example: 0.2 becomes 0.6.
                if (isforHot) color_TF = 0.5 * (1 + color_TF);
                instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>(csi =>
                {

                    csi.Item = body;
                    var rgb = instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcColourRgb>(ss =>
                    {
                        // Piecewise ramp on color_TF. Values up to 0.25 give black, 0.5 gives R0
                        // G1 B1, 0.6 gives R0.4 G0.6 B1, and 0.75 and above give R1 G0 B1.
                        ss.Blue = color_TF <= 0.25 ? 0 : (color_TF <= 0.5 ? 4 * (color_TF - 0.25) : 1);
                        ss.Green = 0.25 <= color_TF && color_TF <= 0.75 ? (color_TF <= 0.5 ? 4 * (color_TF - 0.25) : 4 * (0.75 - color_TF)) : 0;
                        ss.Red = 0.5 < color_TF ? (color_TF <= 0.75 ? 4 * (color_TF - 0.5) : 1) : 0;
                    });
                    // The style applies to both surface sides and is fully opaque.
                    csi.Styles.Add(instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyle>(sss =>
                    {
                        sss.Side = Xbim.Ifc4.Interfaces.IfcSurfaceSide.BOTH;
                        sss.Styles.Add(instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleRendering>(ssss =>
                        {
                            ssss.SurfaceColour = rgb;
                            ssss.Transparency = 0;
                        }));
                    }));
                });

                var shape = instances.New<IfcShapeRepresentation>(rep =>
                {
                    // Uses the first geometric representation context in the model. If there is
                    // none, ContextOfItems is left null.
                    rep.ContextOfItems = instances.OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
                    rep.RepresentationType = @"SweptSolid";
                    rep.RepresentationIdentifier = @"Body";
                    rep.Items.Add(body);
                });
                reducer.Representation = instances.New<IfcProductDefinitionShape>(pds =>
                {
                    pds.Representations.Add(shape);
                });
                // The placement holds the world position and orientation of the body, which itself
                // sits at the origin.
                var twh = instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                var twhd = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                twhd.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(twhdp =>
                {
                    // The frame origin is the large end, where the extrusion starts.
                    twhdp.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z);
                });
                twhd.RefDirection = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                twhd.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                // For steep runs the frame stays aligned with the world axes.
                if (vDir.Z.Abs() > 0.8)
                {
                    twhd.RefDirection.SetXYZ(1, 0, 0);
                    twhd.Axis.SetXYZ(0, 0, 1);
                }
                else
                {
                    // For flatter runs local X points down and local Z follows the plan components
                    // of vDir. Because of this, the eccentric offset along local X becomes a
                    // vertical offset.
                    twhd.RefDirection.SetXYZ(0, 0, -1);
                    twhd.Axis.SetXYZ(vDir.X, vDir.Y, 0);
                }
                twh.RelativePlacement = twhd;
                 
                reducer.ObjectPlacement = twh;
                // A new material instance is created for every fitting. No existing material is
                // looked up or reused.
                var material = instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                instances.New<Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial>(ram =>
                {
                    ram.RelatedObjects.Add(reducer);
                    ram.RelatingMaterial = material;

                });

                // Used only by the Hyper Link property.
                var sPDFLinkUri = ToFileUri(System.IO.Path.Combine(folderName, sPDFName));
                // Properties enter the set in the order they are added here.
                var props = new List<IfcProperty>();
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Is Stressd";
                    ps.Description = "The pipe passed or failed stress and support analysis.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcBoolean(isStressed);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Stress Analysis File";
                    ps.Description = "The file of PIPESTRESS.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(stressFile);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "LineNo";
                    ps.Description = "Line number.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(lineNo);
                }));
                // Alternative Folder is written only when both IsISOLink and IsAltFolder are set.
                if (Options_IFC.IsISOLink)
                {
                    props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                    {
                        ps.Name = "Hyper Link";
                        ps.Description = "The Isometric Drawing in PDF will be opend in ISO Reviewer.";
                        ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcURIReference(sPDFLinkUri);
                    }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                        {
                            ps.Name = "Alternative Folder";
                            ps.Description = "The PDF file will be opened from the corresponded folder.";
                            ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcURIReference(folderName);
                        }));
                    }
                }
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "sPDFName";
                    ps.Description = "PDF Isometric Drawing file name.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(sPDFName);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "sPDFDate";
                    ps.Description = "PDF Isometric Drawing file date.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(sPDFDate);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Fitting Face to Center";
                    ps.Description = "Fitting Face to Center at Hot Position.";
                    // Distance from the world origin to the large end after the shift. The format
                    // "#.0#" turns 12 into "12.0", 1234.567 into "1234.57" and 0.5 into ".5".
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(pnt1.DistanceTo(new Point3D(0,0,0)).ToString("#.0#"));
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Fitting Length";
                    ps.Description = "Fitting Length at Hot Position.";
                    // Distance between the two ends, which is the same value used as the extrusion
                    // Depth.
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(pnt1.DistanceTo(pnt2).ToString("#.0#"));
                }));
                // Links the single property set to the reducer through a new relation. Each call
                // creates its own set.
                instances.New<Xbim.Ifc4.Kernel.IfcRelDefinesByProperties>(rp =>
                {
                    rp.RelatingPropertyDefinition = instances.New<Xbim.Ifc4.Kernel.IfcPropertySet>(pt =>
                    {
                        pt.Name = "Pset_PipeReducer";
                        pt.Description = "REVIT";
                        pt.HasProperties.AddRange(props);
                    });
                    rp.RelatedObjects.Add(reducer);


                });
                // Commits before returning, so the whole reducer, with its style, placement,
                // material and properties, is added in one step.
                txn.Commit();
                return reducer;
            }
        }
        /// <summary>
        /// Builds one elbow as either a swept disk along an arc (circular section) or a revolved
        /// profile (any other section), then colours it, places it and attaches Pset_PipeBend.
        /// Unlike CreateReducer, the solid is built directly in world coordinates and the object
        /// placement is the identity.
        /// </summary>
        public static IfcPipeFitting CreateElbow(Xbim.Ifc.IfcStore model, string northDir, double oD, double bendR, double bendD, Point3D _pntA, Point3D _pntB, Point3D _pnt2, Point3D _pntC, string elbowName, string stressFile, bool isStressed, IFCSections IFCSection, string lineNo, string folderName, string sPDFName, string sPDFDate, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs,bool isforHot, bool isVisualCheck)
        {
            var instances = model.Instances;

            Point3D pntA, pntB, pnt2, pntC;
            if (isforHot)
            {
                // At hot position the bend angle is measured from the points instead of taken from
                // the bendD argument. Example: A−C (1,0,0) and 2−C (0,1,0) give a cosine of 0,
                // which is 90 degrees. The remap and shift that follow do not change angles, so
                // measuring before them is equivalent.
                var v1 = _pntA - _pntC;
                var v2 = _pnt2 - _pntC;
                double dotProduct = Vector3D.DotProduct(v1, v2);
                double magnitude1 = v1.Length;
                double magnitude2 = v2.Length;
                double cosTheta = dotProduct / (magnitude1 * magnitude2);
                cosTheta = Math.Max(-1, Math.Min(1, cosTheta)); // numeric safety
                bendD = Math.Acos(cosTheta) * (180 / Math.PI);
            }
            // Caps the tube diameter just below twice the bend radius, so the tube radius stays
            // smaller than the bend radius and the swept body does not fold through the bend
            // centre. Example: bendR 100 and oD 250 give oD 198. The Size property reports this
            // capped value.
            if (oD >= bendR * 2) oD = bendR * 2 * 0.99;
            // Uses the same axis remap as CreateReducer. pntB goes through the same remap and
            // shift as the other points.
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
            if ((Options_IFC.EastShift != 0) || (Options_IFC.NorthShift != 0) || (Options_IFC.ELShift != 0))
            {
                var _ss = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pntA = Point3D.Add(pntA, _ss);
                pntB = Point3D.Add(pntB, _ss);
                pnt2 = Point3D.Add(pnt2, _ss);
                pntC = Point3D.Add(pntC, _ss);
            }
            using (var txn = model.BeginTransaction("Create Elbow"))
            {
                var elbow = instances.New<IfcPipeFitting>();
                elbow.Name = elbowName + (isforHot ? "(HOT)" : "");
                elbow.PredefinedType = IfcPipeFittingTypeEnum.BEND;

                // Normal to the bend plane. By the right-hand rule, a positive turn about this
                // axis carries the direction of pntA toward pnt2. If A, C and 2 are collinear, the
                // cross product is zero.
                var rotationAxis = Vector3D.CrossProduct(pntA - pntC, pnt2 - pntC);
                rotationAxis.Normalize();

                IFCSections _IFCSection = isVisualCheck ? IFCSections.Rectangle : IFCSection;
                // Unit vector from the bend centre to pntA. The arc or revolution starts here.
                var refDirection = pntA - pntC;
                refDirection.Normalize();
                Xbim.Ifc4.GeometricModelResource.IfcSolidModel body;
                // The circular section uses a swept disk, while any other section, including the
                // rectangle forced by a visual check, is revolved.
                if (_IFCSection == IFCSections.Circle)
                {
                    body = instances.New<IfcSweptDiskSolid>(dks =>
                    {
                        // Tube radius, using oD after the cap above.
                        dks.Radius = oD / 2;
                        dks.Directrix = instances.New<IfcTrimmedCurve>(tc =>
                        {
                            tc.SenseAgreement = true;
                            tc.MasterRepresentation = IfcTrimmingPreference.PARAMETER;
                            // The centreline circle has radius bendR and is centred on pntC in
                            // world coordinates. This works because the elbow placement further
                            // down is the identity.
                            tc.BasisCurve = instances.New<IfcCircle>(c =>
                            {
                                c.Radius = bendR;
                                c.Position = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>(ap =>
                                {
                                    ap.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p =>
                                    {
                                        p.SetXYZ(pntC.X, pntC.Y, pntC.Z);
                                    });
                                    ap.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(axis =>
                                    {
                                        axis.SetXYZ(rotationAxis.X, rotationAxis.Y, rotationAxis.Z);
                                    });
                                    ap.RefDirection = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(refDir =>
                                    {
                                        refDir.SetXYZ(refDirection.X, refDirection.Y, refDirection.Z);
                                    });
                                });
                            });

                            // The arc starts at RefDirection, which points from the centre toward
                            // pntA, and runs bendD along the circle's parameter, in radians, the
                            // plane angle unit of the project.
                            tc.Trim1.Add(new Xbim.Ifc4.MeasureResource.IfcParameterValue(0));
                            tc.Trim2.Add(new Xbim.Ifc4.MeasureResource.IfcParameterValue(bendD * Math.PI / 180));
                        });
                    });
                }
                else
                {
                    // Tangent to the arc at pntA, pointing in the direction the bend turns.
                    var vTan = Vector3D.CrossProduct(rotationAxis, refDirection);
                    vTan.Normalize();
                    // A single profile is used for the whole bend, so the section does not change
                    // along the elbow.
                    var profile = CreateSectionProfile(model, _IFCSection, oD);
                    body = instances.New<IfcRevolvedAreaSolid>(rd =>
                    {
                        rd.SweptArea = profile;
                        // The profile lies at pntA across the tangent, with X toward pntC, so in
                        // this position pntC is bendR along X and the bend-plane normal is Y.
                        rd.Position = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>(ap =>
                        {
                            ap.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(pntA.X, pntA.Y, pntA.Z));
                            ap.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(d => d.SetXYZ(vTan.X, vTan.Y, vTan.Z));
                            ap.RefDirection = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(d => d.SetXYZ(-refDirection.X, -refDirection.Y, -refDirection.Z));
                        });
                        // The revolution axis passes through pntC, located bendR along local X
                        // from the profile, and runs along the bend-plane normal.
                        rd.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis1Placement>(ax =>
                        {
                            ax.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p =>
                            {
                                p.SetXYZ(bendR, 0, 0);
                            });
                            ax.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(d =>
                            {
                                d.SetXYZ(0, 1, 0);
                            });
                        });
                        // Converts the bend from degrees to radians. Example: 90 degrees gives
                        // about 1.5708.
                        rd.Angle = bendD * Math.PI / 180;
                    });
                }
                // Same colour choice and hot lightening as the reducer, using the same ramp below.
                double color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF): Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5 * (1 + color_TF);
                instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>(csi =>
                {
                    csi.Item = body;
                    var rgb = instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcColourRgb>(ss =>
                    {
                        ss.Blue = color_TF <= 0.25 ? 0 : (color_TF <= 0.5 ? 4 * (color_TF - 0.25) : 1);
                        ss.Green = 0.25 <= color_TF && color_TF <= 0.75 ? (color_TF <= 0.5 ? 4 * (color_TF - 0.25) : 4 * (0.75 - color_TF)) : 0;
                        ss.Red = 0.5 < color_TF ? (color_TF <= 0.75 ? 4 * (color_TF - 0.5) : 1) : 0;
                    });
                    csi.Styles.Add(instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyle>(sss =>
                    {
                        sss.Side = Xbim.Ifc4.Interfaces.IfcSurfaceSide.BOTH;
                        sss.Styles.Add(instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleRendering>(ssss =>
                        {
                            ssss.SurfaceColour = rgb;
                            ssss.Transparency = 0;
                        }));
                    }));
                });
                var shape = instances.New<IfcShapeRepresentation>(rep =>
                {
                    // Uses the first context found, or null if there is none.
                    rep.ContextOfItems = instances.OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
                    rep.RepresentationType = @"SweptSolid";
                    rep.RepresentationIdentifier = @"Body";
                    rep.Items.Add(body);
                });
                elbow.Representation = instances.New<IfcProductDefinitionShape>(pds =>
                {
                    pds.Representations.Add(shape);
                });
                // Identity placement: zero location and world axes, since the body already carries
                // its world position.
                var twh = instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>(ppp =>
                {

                    ppp.RelativePlacement = instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>(twhd =>
                    {
                        twhd.Location = instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(twhdp =>
                        {
                            twhdp.SetXYZ(0, 0, 0);
                        });
                        twhd.RefDirection = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(x => x.SetXYZ(1, 0, 0));
                        twhd.Axis = instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>(z => z.SetXYZ(0, 0, 1));
                    });
                });
                elbow.ObjectPlacement = twh;

                // One fresh material per elbow, with the same name as the reducer's material.
                var material = instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                instances.New<Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial>(ram =>
                {
                    ram.RelatedObjects.Add(elbow);
                    ram.RelatingMaterial = material;

                });
                // Used only by the Hyper Link property.
                var sPDFLinkUri = ToFileUri (System.IO.Path.Combine(folderName, sPDFName));
                var props = new List<IfcProperty>();
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Is Stressd";
                    ps.Description = "The pipe passed or failed stress and support analysis.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcBoolean(isStressed);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "Stress Analysis File";
                    ps.Description = "The file of PIPESTRESS.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(stressFile);
                }));
                props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                {
                    ps.Name = "LineNo";
                    ps.Description = "Line number.";
                    ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(lineNo);
                }));
                    // Alternative Folder is added only when both IsISOLink and IsAltFolder are
                    // set.
                    if (Options_IFC.IsISOLink)
                    {
                        props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                        {
                            ps.Name = "Hyper Link";
                            ps.Description = "The Isometric Drawing in PDF will be opend in ISO Reviewer.";
                            ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcURIReference(sPDFLinkUri);
                        }));
                        if (Options_IFC.IsAltFolder)
                        {
                            props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                            {
                                ps.Name = "Alternative Folder";
                                ps.Description = "The PDF file will be opened from the corresponded folder.";
                                ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcURIReference(folderName);
                            }));
                        }
                    }
                    props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                    {
                        ps.Name = "Size";
                        ps.Description = "Elbow's size change.";
                        ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(oD.ToString("#.0#"));
                    }));
                    props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                    {
                        ps.Name = "Bend Angle";
                        ps.Description = "Bend Angle";
                        // The format "0.#" keeps at most one decimal. Example: 90 gives "90" and
                        // 22.5 gives "22.5". Under isforHot this is the angle measured from the
                        // points.
                        ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(bendD.ToString("0.#"));
                    }));
                    props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                    {
                        ps.Name = "Center to End";
                        ps.Description = "Center to End";
                        // bendR · tan(bendD / 2), along the centreline from an end to where the
                        // two end tangents meet. Example: bendR 150 gives 150 at 90° and 62.13 at
                        // 45°.
                        ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel((bendR * Math.Tan(bendD * Math.PI / 180 / 2)).ToString("#.0#"));
                    }));
                    props.Add(instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(ps =>
                    {
                        ps.Name = "Radius";
                        ps.Description = "Bend Radius.";
                        // Reports the bend radius given as input, unchanged by any of the code
                        // above.
                        ps.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(bendR.ToString("#.0#"));
                    }));
                    // Attaches the bend property set to this elbow only.
                    instances.New<Xbim.Ifc4.Kernel.IfcRelDefinesByProperties>(rp =>
                    {
                        rp.RelatingPropertyDefinition = instances.New<Xbim.Ifc4.Kernel.IfcPropertySet>(pt =>
                        {
                            pt.Name = "Pset_PipeBend";
                            pt.Description = "REVIT";
                            pt.HasProperties.AddRange(props);
                        });
                        rp.RelatedObjects.Add(elbow);
                    });
                    // Commits the elbow and all of its related entities together before returning
                    // it.
                    txn.Commit();
                    return elbow;
            }
        }
    }
}
