/*
 * Builds xBIM IFC4 entities for a pipe support's reference line and holds a few path and profile
 * helpers. CreateSupport_LeadingLine converts the support's first mesh point from model units into
 * output coordinates, remaps the axes by the north-direction setting and applies the optional
 * east, north and elevation shifts. It then chooses a line direction and, inside one transaction,
 * creates a thin blue extruded cylinder as an IfcWallStandardCase, with its placement, material
 * layer usage and presentation layer. AddProperties opens its own transaction and attaches a
 * sample property set and element quantity to an object. ToFileUri turns local or UNC paths into
 * file URIs, GetAltFilePath picks the data-file folder, and CreateSectionProfile maps a section
 * enum to a centred profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.IO;
using Xbim.Ifc4;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.ActorResource;
using RalleTro.Tools;
using RalleTro.Extensions;
using Point = System.Windows.Point;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.GeometricModelResource;
using SkiaSharp;
using Xbim.Common;
using Xbim.Ifc;



namespace RalleTro.IFC
{
    using System.Collections.Concurrent;


    public static partial class MyIFC
    {
        public static IfcWallStandardCase CreateSupport_LeadingLine(IfcStore model, string northDir, SUPP_PRITERO supp_3D, double convToMM, double rotAngleVertical, bool isforHot)
        {
            // First() throws InvalidOperationException when V3Ds is empty. Only the first mesh's
            // PT0 is used; any other meshes are ignored.
            MeshSupport3D MESH3D = supp_3D.V3Ds.First();
            // Model coordinates are divided by EL_PRITERO.GPS, moved by the table shift, then scaled
            // by convToMM. For example, with X = 5000, GPS = 1000, Shift_X = 2 and convToMM =
            // 1000, the result is (5 - 2) * 1000 = 3000.
            Point3D PT0 = new Point3D(convToMM * ((MESH3D.PT0.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X),
                               convToMM * ((MESH3D.PT0.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y),
                               convToMM * ((MESH3D.PT0.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z));  // ORIGINAL Pt

            Point3D PT_ORIGIN;
            Vector3D normalVect;
            // The comparison is an exact, case-sensitive match on "-Z". Null or any other string
            // takes the else branch. With "-Z", (X,Y,Z) becomes (X,-Z,Y), so the source Y becomes
            // IFC elevation. Example: PT0 = (3000, 200, 500) gives (3000, -500, 200) here, and
            // (-500, -3000, 200) in the else branch.
            if (northDir == "-Z")
            {
                PT_ORIGIN = new Point3D(PT0.X, -PT0.Z, PT0.Y);
                // The normal keeps only the two horizontal components, remapped the same way as
                // the point. Its IFC Z is forced to 0, so any vertical part of COOR_VH is
                // discarded.
                normalVect = new Vector3D(supp_3D.COOR_TBL.COOR_VH.X, -supp_3D.COOR_TBL.COOR_VH.Z, 0);
            }
            else
            {
                PT_ORIGIN = new Point3D(-PT0.Z, -PT0.X, PT0.Y);
                normalVect = new Vector3D(-supp_3D.COOR_TBL.COOR_VH.Z, -supp_3D.COOR_TBL.COOR_VH.X, 0);
            }

            #region // --- SHIFT modified Point in EAST, NORTH and ELEVATION directions ------------------------------------
            // The shifts are added unscaled after the convToMM conversion, so they are in the
            // output units. The normal is not shifted because it is a direction.
            if (Options_IFC.EastShift != 0 || Options_IFC.NorthShift != 0 || Options_IFC.ELShift != 0)
            {
                var vec0 = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                PT_ORIGIN = Point3D.Add(PT_ORIGIN, vec0);
            }
            // The length check avoids dividing by zero when COOR_VH has no horizontal part. The
            // vector then stays (0,0,0).
            if (normalVect.Length != 0) normalVect.Normalize();
            // This makes the sign canonical, with X ≥ 0. The branch test below reads only the
            // magnitude of X, so the sign does not change which branch is taken.
            if (normalVect.X < 0) normalVect.Negate();
            #endregion
            #region // Create support line direction vector ===============
            // NominalSize is both the line length and the base for the radius. Example: OD = 0.2,
            // INSUL_THK = 0.05, convToMM = 1000 gives 200, or 200 + 100 = 300 when insulation is
            // included.
            double NominalSize = convToMM * supp_3D.OD;
            if (Options_IFC.IsIncludeInsulT) NominalSize += convToMM * (2 * supp_3D.INSUL_THK);

            // *********** Create Point and Vector where IfcWall should be placed
            Point3D PointOrigin = new Point3D(PT_ORIGIN.X, PT_ORIGIN.Y, PT_ORIGIN.Z);          //Pipe Wall Position
            Point3D PointEnd;
            // *********** if vertical ang != 0, than it has own special direction
            if (supp_3D.IsVertical && (rotAngleVertical != 0))
            {   // Rot = ANG
                // rotAngleVertical is in radians. (cos(a - π/2), sin(a - π/2), 0) equals (sin a,
                // -cos a, 0). Example: a = π/2 gives (1, 0, 0), so the line runs along +X. a = π
                // gives (0, 1, 0).
                PointEnd = PointOrigin + NominalSize * (new Vector3D(Math.Cos(rotAngleVertical - Math.PI / 2), Math.Sin(rotAngleVertical - Math.PI / 2), 0));
            }
            else if ((normalVect.X.Abs() > 0.8) || supp_3D.IsVertical)
            {   // -X
                // This branch is taken when the normal lies mostly along IFC X (|X| > 0.8, about
                // within 37° of it) or when a vertical support has a zero angle. The line then
                // runs NominalSize along -Y.
                PointEnd = new Point3D(PT_ORIGIN.X, PT_ORIGIN.Y - NominalSize, PT_ORIGIN.Z);
            }
            else
            {   // -Z
                // Otherwise the line runs NominalSize along -X. In every branch the offset is a
                // unit vector times NominalSize.
                PointEnd = new Point3D(PT_ORIGIN.X - NominalSize, PT_ORIGIN.Y, PT_ORIGIN.Z);
            }

            // Because each branch offsets by a unit direction times NominalSize, PipeWallLength
            // equals NominalSize. The normalized axis then carries only the direction.
            Vector3D axis = Point3D.Subtract(PointEnd, PointOrigin);   // VERTICAL, or HORIZONTAL ALIGN
            double PipeWallLength = axis.Length;
            axis.Normalize();
            #endregion
            #region    // ************ CREATE STANDARD WALL LIKE AN EXTRUDED SOLID ************
            // Every New<> call below must run inside this transaction. If an exception occurs
            // before Commit, disposing the using block ends the transaction without committing it,
            // so none of these entities are kept.
            using (ITransaction tr1 = model.BeginTransaction("Create Support"))
            {
                IfcWallStandardCase wall = model.Instances.New<IfcWallStandardCase>();


                // Example: NODE 120 with isforHot true gives "_REF LINE: 120(HOT)".
                wall.Name = string.Format("_REF LINE: {0}", supp_3D.NODE) + (isforHot ? "(HOT)" : "");
                IfcCircleProfileDef wallprofile = model.Instances.New<IfcCircleProfileDef>();
                wallprofile.ProfileType = IfcProfileTypeEnum.AREA;
                // The radius is 5% of the length, which draws a thin rod. Example: NominalSize 300
                // gives radius 15 and length 300.
                wallprofile.Radius = 0.05 * NominalSize;

                // *********** CREATE PROFILE
                IfcCartesianPoint planeOrigin = model.Instances.New<IfcCartesianPoint>(r => r.SetXY(0, 0));
                // The circle is centred at the profile origin, so the extrusion axis runs through
                // its centre.
                wallprofile.Position = model.Instances.New<IfcAxis2Placement2D>(p => p.Location = planeOrigin);
                // *********** Create CYLINDER
                var body = model.Instances.New<IfcExtrudedAreaSolid>();
                // The solid is extruded PipeWallLength along its local +Z. The placement Axis set
                // below maps local Z onto the line direction, so the solid spans PointOrigin to
                // PointEnd.
                body.Depth = PipeWallLength;
                body.SweptArea = wallprofile;
                body.ExtrudedDirection = model.Instances.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));

                // - set placement xyz
                IfcCartesianPoint origin = model.Instances.New<IfcCartesianPoint>(r => r.SetXYZ(0, 0, 0));
                // The body position is the local origin with no axis or reference direction. All
                // orientation therefore comes from the wall's ObjectPlacement.
                body.Position = model.Instances.New<IfcAxis2Placement3D>();
                body.Position.Location = origin;

                // The representation uses the first geometric context in the model. If the model
                // has none, ContextOfItems is left null.
                var repContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                var axisRep = model.Instances.New<IfcShapeRepresentation>();
                axisRep.ContextOfItems = repContext;
                // "SweptSolid" and "Body" are the standard IFC representation type and identifier
                // for an extruded body.
                axisRep.RepresentationType = "SweptSolid";
                axisRep.RepresentationIdentifier = "Body";
                axisRep.Items.Add(body);
                // ***************************** END OF CYLINDER


                var colour = model.Instances.New<IfcStyledItem>(c =>
                {
                    // The styled item binds an opaque blue surface style directly to the extruded
                    // solid, not to the wall.
                    var clr = StandardColours.Blue.First;
                    var cRep = model.Instances.New<IfcColourRgb>();
                    cRep.SetRgb(clr);
                    var srf = model.Instances.New<IfcSurfaceStyleRendering>();
                    srf.SurfaceColour = cRep;

                    srf.Transparency = 0.0f;

                    var styles = model.Instances.New<IfcSurfaceStyle>();
                    styles.Styles.Add(srf);

                    c.Styles.Add(styles);
                    c.Item = body;
                });

                #region  // --- Create Shape
                IfcProductDefinitionShape shape = model.Instances.New<IfcProductDefinitionShape>();
                shape.Representations.Add(axisRep);

                // The wall gets its geometry only through this product shape, which holds the
                // single "Body" representation.
                wall.Representation = shape;
                #endregion
                #region  // *** SET PLACEMENT POSITION IN 3D SPACE FOR WALL:
                // PlacementRelTo is never set, so the placement is relative to the world
                // coordinate system.
                IfcLocalPlacement placement = model.Instances.New<IfcLocalPlacement>();
                var ax3d = model.Instances.New<IfcAxis2Placement3D>();

                var pt1 = model.Instances.New<IfcCartesianPoint>();
                pt1.SetXYZ(PointOrigin.X, PointOrigin.Y, PointOrigin.Z);
                // Location is the converted, axis-swapped and shifted point, so the solid starts
                // at the support point.
                ax3d.Location = pt1;                                  // *** PASSED Modified Pt to PLACEMENT !!! *******
                // RefDirection must not be parallel to Axis. When the axis lies within about 8° of
                // X (|X| ≥ 0.99), the Y axis is used instead.
                ax3d.RefDirection = model.Instances.New<IfcDirection>();
                // ------ SPECIAL CONDITIONS FOR IfcWALL LOCALPLACEMENT
                if ((axis.X.Abs() >= 0.99)) ax3d.RefDirection.SetXYZ(0, 1, 0);   // =X
                else
                {
                    // (0, axis.Z, -axis.Y) has a zero dot product with the axis, so it is
                    // perpendicular to it. Example: axis (0, -1, 0) gives RefDirection (0, 0, 1).
                    Vector3D refDirVect = new Vector3D(0, axis.Z, -axis.Y);
                    refDirVect.Normalize();
                    ax3d.RefDirection.SetXYZ(0, refDirVect.Y, refDirVect.Z);
                }
                // Axis becomes the placement's local Z. The extrusion direction (0,0,1) therefore
                // follows the support line.
                ax3d.Axis = model.Instances.New<IfcDirection>();
                ax3d.Axis.SetXYZ(axis.X, axis.Y, axis.Z);

                placement.RelativePlacement = ax3d;
                wall.ObjectPlacement = placement;
                #endregion

                // *********** CREATE CONVENTIONAL MATERIAL 
                IfcMaterialLayerSetUsage materialLayerSetUsage = model.Instances.New<IfcMaterialLayerSetUsage>();
                IfcMaterialLayerSet layerSet = model.Instances.New<IfcMaterialLayerSet>();
                IfcMaterialLayer mtrlayer = model.Instances.New<IfcMaterialLayer>();
                // The thickness of 10 and the offset of 150 are fixed numbers and do not depend on
                // the support's size.
                mtrlayer.LayerThickness = 10;
                layerSet.MaterialLayers.Add(mtrlayer);

                // ******** assign layer to the wall
                materialLayerSetUsage.ForLayerSet = layerSet;
                // The usage reads the layers along the wall's second local axis, in its negative
                // sense.
                materialLayerSetUsage.LayerSetDirection = IfcLayerSetDirectionEnum.AXIS2;
                materialLayerSetUsage.DirectionSense = IfcDirectionSenseEnum.NEGATIVE;
                materialLayerSetUsage.OffsetFromReferenceLine = 150.0;
                IfcMaterial material = model.Instances.New<IfcMaterial>();
                material.Name = "Steel, Chrome Plated";

                // The relation links the wall to the layer-set usage. The material name is reached
                // only through the layer (mtrlayer.Material).
                IfcRelAssociatesMaterial rel = model.Instances.New<IfcRelAssociatesMaterial>();
                mtrlayer.Material = material;
                rel.RelatedObjects.Add(wall);
                rel.RelatingMaterial = materialLayerSetUsage;
                // ************* END OF CONVENTIONAL MATERIAL


                // ******************************************  CREATE PRESENTATION LAYER ASSIGNMENT
                IfcPresentationLayerAssignment plValueAssign = model.Instances.New<IfcPresentationLayerAssignment>();
                plValueAssign.Name = "some ifcPresentationLayerAssignment";
                // The presentation layer holds the body representation, so viewers list the rod
                // under that layer.
                plValueAssign.AssignedItems.Add(axisRep);

                // The wall is returned after commit, so the caller receives a persisted entity.
                tr1.Commit();
                return wall;
            }
            #endregion
        }




        /// <summary>
        /// creates the model's instances. 
        /// </summary>
        /// <param name="model"></param>
        static void AddProperties(IfcStore model, Xbim.Ifc4.Kernel.IfcObjectDefinition wall)
        {
            // Both helpers only create entities. This one transaction commits the quantities and
            // the properties together.
            using (var txn = model.BeginTransaction("Create Wall"))
            {
                CreateElementQuantity(model, wall);
                CreateSimpleProperty(model, wall);

                txn.Commit();
            }
        }

        /// <summary>
        /// Builds a property set of eleven properties and relates it to the given object. Several
        /// properties receive only a name or a usage name.
        /// </summary>
        static void CreateSimpleProperty(IfcStore model, Xbim.Ifc4.Kernel.IfcObjectDefinition wall)
        {
            // **** Create a stand-alone object, not tied to a defining type or property set

            var ifcPropertySingleValue = model.Instances.New<IfcPropertySingleValue>(ps =>
            {
                ps.Name = "PropertySingleValue";
                // The nominal value is stored as an IfcLabel, which is the text measure type.
                ps.NominalValue = new IfcLabel("abc");
            });

            // ++++++++ IFC Enumerated property
            var ifcPropertyEnumeratedValue = model.Instances.New<IfcPropertyEnumeratedValue>(pe =>
            {
                pe.Name = "Property Enumerated Value";
            });

            // ---------- IFC Bounded value ---------------------
            var ifcPropertyBoundedValue = model.Instances.New<IfcPropertyBoundedValue>(bv =>
            {
                bv.Name = "Property Bounded Value";
            });

            var definingValues = new List<IfcReal>() { 100, 200, 400, 800, 1600, 3200 };
            var definedValues = new List<IfcReal>() { 20, 42, 46, 56, 60, 65 };

            // ++++ Property Tables
            var ifcPropertyTableValue = model.Instances.New<IfcPropertyTableValue>(bv =>
            {
                bv.Name = "Property Value Table";
            });
            // +++++++ list value as ifc
            var listValues = new List<IfcLabel>() {
             "Red", "Green", "Blue" ,"Pink", "White" ,"Black"
        };
            var ifcPropertyListValue = model.Instances.New<IfcPropertyListValue>(pl =>
            {
                pl.Name = "Properties List Value";
            });
            // +++++++ Create material! in property
            var ifcMaterial = model.Instances.New<IfcMaterial>(m =>
            {
                m.Name = "Brick";
            });
            var ifcPrValueMaterial = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.Name = "Material Property value template";
            });
            // ******** material list
            var ifcMaterialList = model.Instances.New<IfcMaterialList>(m =>
            {
            });
            // ********** material layer
            var ifcMaterialLayer = model.Instances.New<IfcMaterialLayer>(m =>
            {
            });
            var ifcPrValueMatLayer = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.UsageName = "Material Layer setting";
            });
            // +++++++ add document reference
            var ifcDocumentReference = model.Instances.New<IfcDocumentReference>(dr =>
            {
                dr.Name = "Document";
                dr.Location = @"c://Documents//TheDoc.Txt";
            });

            // ---------  property reference value 2
            var ifcPrValueRef = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.Name = "must be a name";
            });
            // -------- Regular Time Series Value
            var ifcTimeSeries = model.Instances.New<IfcRegularTimeSeries>(ts =>
            {
                ts.Name = "Regular Time Series";
                ts.Description = "Time series of events";
                ts.StartTime = new IfcDateTime("2015-02-14T12:01:01");
                ts.EndTime = new IfcDateTime("2015-05-15T12:01:01");
                ts.TimeSeriesDataType = IfcTimeSeriesDataTypeEnum.CONTINUOUS;
                ts.DataOrigin = IfcDataOriginEnum.MEASURED;
                // 7 × 24 × 60 × 60 = 604,800 seconds.
                ts.TimeStep = 7 * 24 * 60 * 60.0; //1 week (secs)
            });
            // ---------------- and property reference value 3
            var ifcPrValueTimeSeries = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.UsageName = "Activity setting";
                val.Name = "must be a name";
            });

            // ---------------- address
            var ifcAddress = model.Instances.New<IfcPostalAddress>(a =>
            {
                a.InternalLocation = "Room 101";
                a.AddressLines.AddRange(new IfcLabel[] { "1 Sample Road", "Sampleford" });
                a.Town = "Exampleton";
                a.PostalCode = "AB1 2CD";
            });
            var ifcPrValueAddress = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.UsageName = "Warranty assessment";
                val.Name = "must be a name";
            });
            // ------------- Telecom
            var ifcTelecomAddress = model.Instances.New<IfcTelecomAddress>(a =>
            {
                a.TelephoneNumbers.Add("00000 0000000");
                a.ElectronicMailAddresses.Add("contact@mail.example");
            });
            var ifcPrValueTelecom = model.Instances.New<IfcPropertyReferenceValue>(val =>
            {
                val.UsageName = "access";
                val.Name = "must be a name";
            });


            // The set gathers the eleven properties in the order added. Its Description is an
            // empty string rather than null.
            var ifcPropertySet = model.Instances.New<IfcPropertySet>(ps =>
            {
                ps.Name = "Simple Property Set";
                ps.Description = "";
                ps.HasProperties.Add(ifcPropertySingleValue);
                ps.HasProperties.Add(ifcPropertyBoundedValue);
                ps.HasProperties.Add(ifcPropertyTableValue);
                ps.HasProperties.Add(ifcPropertyListValue);
                ps.HasProperties.Add(ifcPrValueMaterial);
                ps.HasProperties.Add(ifcPrValueMatLayer);
                ps.HasProperties.Add(ifcPrValueRef);
                ps.HasProperties.Add(ifcPrValueTimeSeries);
                ps.HasProperties.Add(ifcPrValueAddress);
                ps.HasProperties.Add(ifcPrValueTelecom);
                ps.HasProperties.Add(ifcPropertyEnumeratedValue);
            });
            // The relation is what attaches the property set to the object. Without it the set
            // would stand alone in the model.
            var relDefinesByProperties = model.Instances.New<IfcRelDefinesByProperties>(r => { r.RelatedObjects.Add(wall); r.RelatingPropertyDefinition = ifcPropertySet; });
        }

        /// <summary>
        /// The parameter is typed object and is cast at the relation. An argument that is not an
        /// IfcObjectDefinition throws InvalidCastException there.
        /// </summary>
        private static void CreateElementQuantity(IfcStore model, object wall)
        {
            var ifcQuantityArea = model.Instances.New<IfcQuantityLength>(qa =>
            {
                qa.Name = "GrossSideArea";
            });

            var ifcContextDependentUnit = model.Instances.New<IfcContextDependentUnit>(
                cdu =>
                {

                });
            // --------- create some simple quantities
            var ifcQuantityCount = model.Instances.New<IfcQuantityCount>(qc =>
            {
                qc.Name = "NumberOfDoors";
            });

            var ifcConversionBasedUnit = model.Instances.New<IfcConversionBasedUnit>(
                cbu =>
                {
                });

            var ifcQuantityLength = model.Instances.New<IfcQuantityLength>(qu =>
            {
                qu.Name = "Revised Length";
                // 3.59 is stored as a bare length value and carries no unit of its own.
                qu.LengthValue = 3.59;
            });


            // The element quantity groups three quantities: the length named "GrossSideArea", the
            // door count and the revised length.
            var ifcElementQuantity = model.Instances.New<IfcElementQuantity>(q =>
            {
                q.Quantities.Add(ifcQuantityArea);
                q.Quantities.Add(ifcQuantityCount);
                q.Quantities.Add(ifcQuantityLength);
            });

            // As with the property set, this relation attaches the quantities to the object.
            var rel = model.Instances.New<IfcRelDefinesByProperties>(r => { r.RelatedObjects.Add((Xbim.Ifc4.Kernel.IfcObjectDefinition)wall); r.RelatingPropertyDefinition = ifcElementQuantity; });
        }

        public static string ToFileUri(string path)
        {
            // Null, empty or whitespace-only input returns an empty string rather than throwing.
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;

            // already an absolute URI
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return path;

            // Network share UNC: \\server\share\folder\file  --> file://server/share/folder/file
            // Accept paths starting with "\\"
            if (path.StartsWith(@"\\"))
            {
                // TrimStart removes every leading backslash. The split limit of 3 keeps everything
                // after the share as one piece. Example: @"\\srv\share\a b\c.txt" gives "srv",
                // "share" and "a b\c.txt".
                var trimmed = path.TrimStart('\\');         // remove leading backslashes
                var parts = trimmed.Split(new[] { '\\' }, 3);
                if (parts.Length >= 2)
                {
                    var server = parts[0];
                    var share = parts[1];
                    var rest = parts.Length == 3 ? parts[2] : string.Empty;
                    rest = rest.Replace('\\', '/');
                    var escapedRest = Uri.EscapeUriString(rest);
                    return string.IsNullOrEmpty(escapedRest)
                        ? $"file://{server}/{share}"
                        : $"file://{server}/{share}/{escapedRest}";
                }

                // fallback for odd UNC
                return "file:///" + Uri.EscapeUriString(path.Replace('\\', '/'));
            }

            // Local absolute path like C:\folder\file
            if (System.IO.Path.IsPathRooted(path))
            {
                var uri = new Uri(path);
                return uri.AbsoluteUri; // yields file:///C:/...
            }

            // relative path - return as-is
            return path;
        }



        /// <summary>
        /// Path.Combine returns fileName unchanged when fileName is itself rooted. Example:
        /// "D:\Alt" and "x.xlsx" give "D:\Alt\x.xlsx" when stressed and "D:\Alt\NEW\x.xlsx"
        /// otherwise.
        /// </summary>
        public static string GetAltFilePath(string altFolderPath, string fileName, bool isStressed) // ** path for .XLSX or .VUE files in accepted folders
        {

            if (isStressed) // 'ALT STRESSED FILE' folder holds the data files directly
            {
                return System.IO.Path.Combine(altFolderPath, fileName);
            }
            else // 'ALT UNSTRESSED FILE' folder keeps the files in the 'NEW' subfolder
            {
                return System.IO.Path.Combine(altFolderPath, "NEW", fileName);
            };
        }

        /// <summary>
        /// Every branch creates new entities, so the call must run inside an open transaction on
        /// the model. Each profile is centred at the 2D origin so the extrusion axis passes through
        /// its middle.
        /// </summary>
        private static IfcProfileDef CreateSectionProfile(IfcStore model, IFCSections section, double oD)
        {
            return section switch
            {
                IFCSections.Rectangle =>
                model.Instances.New<IfcRectangleProfileDef>(r =>
                {
                    r.ProfileType = IfcProfileTypeEnum.AREA;
                    // The rectangle uses oD for both sides, which makes a square of side oD.
                    r.XDim = oD;
                    r.YDim = oD;
                    r.Position = model.Instances.New<IfcAxis2Placement2D>(p => p.Location = model.Instances.New<IfcCartesianPoint>(c => c.SetXY(0, 0)));
                }),
                IFCSections.Pentagon => CreatePolygonProfile(model, 5, oD), // Pentagon
                IFCSections.Hexagon => CreatePolygonProfile(model, 6, oD), // Hexagon
                IFCSections.Octagon => CreatePolygonProfile(model, 8, oD), // Octagon
                _ => model.Instances.New<IfcCircleProfileDef>(r => { r.ProfileType = IfcProfileTypeEnum.AREA; r.Radius = oD / 2; r.Position = model.Instances.New<IfcAxis2Placement2D>(p => p.Location = model.Instances.New<IfcCartesianPoint>(c => c.SetXY(0, 0))); }),
            };
        }

        /// <summary>
        /// Returns true for exactly the three values that CreateSectionProfile routes to
        /// CreatePolygonProfile. The two lists must change together.
        /// </summary>
        private static bool IsPolygonSection(IFCSections section)
        {
            return section == IFCSections.Pentagon || section == IFCSections.Hexagon || section == IFCSections.Octagon;
        }
    }
}
