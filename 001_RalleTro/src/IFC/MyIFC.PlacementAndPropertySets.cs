/*
 * Builds xBIM IFC4 entities for a vertical support or pipe element: a local placement, a body
 * shape, address and document-reference helpers, a "Stress" property set and a surface-style
 * helper. Every method creates new instances in the IfcStore it is given. Only AddPropSet_Stress
 * opens and commits its own transaction, so the other methods rely on a transaction the caller has
 * already begun. The isSupport flag steers both the placement and the shape. AddPropSet_Stress
 * turns the support record, a point, a north direction and a displacement table into text
 * properties and attaches them to the element.
 */
using RalleTro.Tools;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xbim.Ifc;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.PropertyResource;
using System.Windows.Media.Media3D;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {



        #region Geometry




        //vertical body
        public static IfcLocalPlacement CreateLocalPlacement(this IfcStore model, XYZ point, IfcObjectPlacement relTo, XYZ direction, XYZ northDir, bool isSupport)
        {
            // The placement sits at point, relative to relTo; direction and northDir are not read.
            var localPoint = model.Instances.New<IfcCartesianPoint>(c => c.SetXYZ(point.X, point.Y, point.Z));

            // The new placement is expressed in the frame of relTo. By the IFC standard, a null
            // relTo makes it relative to the world coordinate system instead.
            var localPlacement = model.Instances.New<IfcLocalPlacement>(m =>
            {
                m.PlacementRelTo = relTo;
                m.RelativePlacement = model.Instances.New<IfcAxis2Placement3D>(p =>
                {
                    p.Location = localPoint;
                    // Axis is fixed to +Z, so the local Z axis always matches the parent's Z and
                    // the body stands vertical whatever is passed in.
                    p.Axis = model.Instances.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                    // RefDirection sets the local X axis. Supports get (1,0,0) and keep the
                    // parent's orientation. Other elements get (0,1,0), which turns the local
                    // frame 90 degrees about Z so that local X runs along the parent's Y.
                    p.RefDirection = isSupport ? model.Instances.New<IfcDirection>(d => d.SetXYZ(1, 0, 0)) : model.Instances.New<IfcDirection>(d => d.SetXYZ(0, 1, 0));
                });
            });

            // The caller is expected to assign the returned placement to a product's
            // ObjectPlacement; the method itself does not attach it to anything.
            return localPlacement;

        }

        #endregion

        #region Coordinates

        // create production definition shape
        static public IfcProductDefinitionShape CreateProductDefinitionShape(
            this IfcStore model, string catalogname, 
            IfcMaterial material, double acrossFlats, 
            double height, bool isSupport)
        {
            // The first geometric representation context found in the model is used by both shape
            // representations below. If the model has none, FirstOrDefault yields null and
            // ContextOfItems is set to null.
            var context = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();


            // Define the cross-section:
            var outerRadius = 0.5 * acrossFlats;

            // The circle radius is half of acrossFlats, taken as given; for example, acrossFlats
            // 0.3 gives radius 0.15. Lengths along the element's axis are divided by Unit_L
            // further down.
            IfcCircleProfileDef pipeProfile = model.Instances.New<IfcCircleProfileDef>(c => {
                c.Radius = outerRadius;
                if (isSupport == true)
                {
                    // Only support profiles get an explicit AREA type and a 2D position at the
                    // profile origin; for other elements the circle keeps the library defaults.
                    c.ProfileType = IfcProfileTypeEnum.AREA;
                    c.Position = model.Instances.New<IfcAxis2Placement2D>(p =>
                    {
                        p.Location = model.Instances.New<IfcCartesianPoint>(cp => cp.SetXY(0, 0));
                    });
                } 
            });

            // First, create polyline

            var collection = model.Instances;
            // Builds an IfcLine that starts at the origin and runs along +Z for height / Unit_L.
            // If Unit_L were 1000, a height of 2500 would give a magnitude of 2.5.
            var segment = collection.New<IfcLine>();
            segment.Pnt = collection.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
            segment.Dir = collection.New<IfcVector>(v =>
            {
                v.Orientation = collection.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
                v.Magnitude = height / (double)Unit_L;
            });

            // The two-point polyline spans the same length as the line, from (0,0,0) to
            // (0,0,height / Unit_L).
            var polyline = collection.New<IfcPolyline>();
            var start = collection.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
            var end = collection.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, height / (double)Unit_L));

            polyline.Points.Add(start);
            polyline.Points.Add(end);

            // The solid is created empty; its swept area, direction and depth are filled in below
            // according to isSupport.
            IfcExtrudedAreaSolid sweptDisk = model.Instances.New<IfcExtrudedAreaSolid>();

            //shape
            if (isSupport == true)
            {
                sweptDisk.SweptArea = pipeProfile;
                // For supports the circle is extruded along +Y of the solid's position frame, not
                // along the Z axis used by the line and the polyline.
                sweptDisk.ExtrudedDirection = collection.New<IfcDirection>(d => d.SetXYZ(0, 1, 0));
            }
            else
            {
                // Here ExtrudedDirection is left unset. This solid only reaches the returned shape
                // when isSupport is true.
                sweptDisk.SweptArea = pipeProfile;
            }

            // The depth is height / Unit_L in both branches, the same length as the line and the
            // polyline.
            sweptDisk.Depth = height / (double)Unit_L;

            // Wraps the circular solid as a "Body" representation of type "SweptSolid". This is
            // the representation returned for supports.
            var contDef = model.Instances.New<IfcShapeRepresentation>(i =>
            {
                i.ContextOfItems = context;
                i.RepresentationIdentifier = "Body";
                i.RepresentationType = "SweptSolid";

                i.Items.Add(sweptDisk);
            });


            // A second "Body" representation is built on every call. It holds a profile from
            // CreatePolygonProfile, called with 6 and acrossFlats, extruded along +Y by the same
            // depth as the circular solid.
            var portionDef = model.Instances.New<IfcShapeRepresentation>(i =>
            {
                i.ContextOfItems = context;
                i.RepresentationIdentifier = "Body";
                i.RepresentationType = "SweptSolid";
                var profile = CreatePolygonProfile(model, 6, acrossFlats);
                var extrudedSolid = model.Instances.New<IfcExtrudedAreaSolid>(ss =>
                {

                    ss.SweptArea = profile;
                    ss.ExtrudedDirection = collection.New<IfcDirection>(d => d.SetXYZ(0, 1, 0));
                    ss.Depth = height / (double)Unit_L;
                });
                i.Items.Add(extrudedSolid);

            });


            // Only one of the two representations is attached to the returned shape: the circular
            // one for supports and the polygon one for everything else.
            if (isSupport == true)
            {
                return model.Instances.New<IfcProductDefinitionShape>(p => p.Representations.Add(contDef));
            }
            else
            {
                return model.Instances.New<IfcProductDefinitionShape>(p => p.Representations.Add(portionDef));
            }
        }
        #endregion

        #region IFC Address

        //FOR Support NODE Number 
        static IfcPostalAddress CreatePointXYZAddress(IfcStore model, double x, double y, double z)
        {
            // The address purpose is OFFICE, and the description embeds the coordinates through
            // string.Format with the current culture's number format. For example, x = 1.5, y = 2,
            // z = 0 produce "(1.5, 2, 0)" in an invariant-style culture.
            return model.Instances.New<IfcPostalAddress>(p =>
            {
                p.Purpose = IfcAddressTypeEnum.OFFICE;
                p.Description = string.Format("Me at the ({0}, {1}, {2}) coordinate", x, y, z);
            });

        }

        //FOR Support Provider (Who provided this information) 
        static IfcTelecomAddress CreateTelecomAddress(IfcStore model)
        {
            // Creates a telecom address with purpose HOME and two fixed electronic mail entries;
            // nothing in it depends on the model's contents.
            return model.Instances.New<IfcTelecomAddress>(t =>
            {
                t.Purpose = IfcAddressTypeEnum.HOME;
                t.ElectronicMailAddresses.Add("user.one@mail.example");
                t.ElectronicMailAddresses.Add("user.two@mail.example");
            });
        }

        /// <summary>
        /// The returned reference always carries the same fixed name and location strings.
        /// </summary>
        static public IfcDocumentReference CreateDocumentReference(IfcStore model, string stressFile, string lineNo)
        {
            return model.Instances.New<IfcDocumentReference>(cc =>
            {
                cc.Name = "CAESAR II Stress Report";
                cc.Location = "http:\\Files\\75381_181221_001.A51.pdf";
            });
        }
        #endregion

        #region Properties

        /// <summary>
        /// All properties are built inside one transaction, grouped into a single property set
        /// named "Stress", and related to thispipe. supp_3D is dereferenced for almost every value,
        /// so it must not be null. thispipe must be an IfcWallStandardCase for the cast further
        /// down to succeed.
        /// </summary>
        public static void AddPropSet_Stress(
            IfcStore model, IfcObject thispipe, string stressFile, List<string> valueList,
            string lineNo, string sPDFName, string sPDFDate, SUPP_PRITERO supp_3D, 
            Point3D pnt0, double convToMM, string northDir, DISPLACEMENTS_TBL _dISPLACEMENTS_TBL)
        {
            // i is a short alias for model.Instances; it is used when the property set itself is
            // created.
            var i = model.Instances;

            // Every entity created below is committed together at the end. If anything throws
            // before Commit, the using block disposes of the transaction without committing it.
            using (var txn = model.BeginTransaction())
            {
                //Make IFC Properties
                List<IfcProperty> props = new List<IfcProperty>()
                {
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Stress System";
                        // Each null input string becomes empty text, so every property in the set
                        // always has a nominal value. The same pattern repeats for all the support
                        // strings below.
                        p.NominalValue =
                            new IfcText(stressFile == null ? "" : stressFile);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Line No";
                        p.NominalValue =
                            new IfcText(lineNo == null ? "" : lineNo);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Stress ISO";

                        p.NominalValue =
                            new IfcText(sPDFName == null ? "" : sPDFName);
                    }),

                     model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        // The property name is read from Options_IFC.AltFolderTitle, not
                        // hard-coded. Its value is the file URI that GetAltFilePath builds from
                        // the alternate folder and sPDFName, with the flag fixed to true. The link
                        // at the end of the method computes that flag instead.
                        p.Name = Options_IFC.AltFolderTitle;

                        p.NominalValue =
                            new IfcText(
                                MyIFC.ToFileUri(
                                        MyIFC.GetAltFilePath(Options_IFC.AltFolderPath, sPDFName, true)
                                    )
                                );
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Stressed Date";
                        p.NominalValue =
                            new IfcText(sPDFDate == null ? "" : sPDFDate);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Node";
                        // string.Format writes a null NODE as an empty string, and it writes a
                        // numeric NODE using the current culture.
                        p.NominalValue =
                            new IfcText(string.Format("{0}", supp_3D.NODE));
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Dimensions";
                        // Coordinates are divided by convToMM and then shown with EL_PRITERO.UNIT_L;
                        // for example, with convToMM at 1000, a point at X = 12500 is shown as E=
                        // 12.5 before display formatting.
                        p.NominalValue =
                            new IfcText("E= " + (pnt0.X / convToMM).ToDisplayCoord(EL_PRITERO.UNIT_L) +
                            ", N= " + (pnt0.Y / convToMM).ToDisplayCoord(EL_PRITERO.UNIT_L) +
                            ", EL= " + (pnt0.Z / convToMM).ToDisplayCoord(EL_PRITERO.UNIT_L) );
                    }),
                     model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Types";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforTypes == null ? "" : supp_3D.StringforTypes);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (HYD)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_HYD == null ? "" : supp_3D.StringforLoads_HYD);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (SUS)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_SUS == null ? "" : supp_3D.StringforLoads_SUS);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (OPE)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_OPE == null ? "" : supp_3D.StringforLoads_OPE);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (MAX)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads == null ? "" : supp_3D.StringforLoads);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        // The name depends on EL_PRITERO.IsZUp: FZ is used when Z is up and FY
                        // otherwise. For example, IsZUp true gives "Support Loads (FZ-MAX)".
                        p.Name = "Support Loads (" +( (EL_PRITERO.IsZUp) ? "FZ" : "FY") + "-MAX" + ")";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FV_MAX == null ? "" : supp_3D.StringforLoads_FV_MAX);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (" + ((EL_PRITERO.IsZUp) ? "FZ" : "FY") + "-HYD" + ")";
                        // This takes its value from StringforLoads_HYD, the same text as "Support
                        // Loads (HYD)" above, but stores it under the axis-specific name.
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_HYD == null ? "" : supp_3D.StringforLoads_HYD);
                    }), 
                    
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (" + ((EL_PRITERO.IsZUp) ? "FZ" : "FY") + "-WNC" + ")";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_WNC == null ? "" : supp_3D.StringforLoads_WNC);
                    }), 
                    
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (" + ((EL_PRITERO.IsZUp) ? "FZ" : "FY") + "-SUS" + ")";
                        // The value reuses StringforLoads_SUS, as "Support Loads (SUS)" does; only
                        // the property name differs.
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_SUS == null ? "" : supp_3D.StringforLoads_SUS);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        // Thermal and operating loads for FZ, FX and FY follow below, each named
                        // after its source field, so every property in the set has its own name.
                        p.Name = "Support Loads (FZ-THERMAL)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FZ_T == null ? "" : supp_3D.StringforLoads_FZ_T);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (FX-OPE)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FX_OPE == null ? "" : supp_3D.StringforLoads_FX_OPE);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (FY-OPE)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FY_OPE == null ? "" : supp_3D.StringforLoads_FY_OPE);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (FY-THERMAL)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FY_T == null ? "" : supp_3D.StringforLoads_FY_T);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (FX-THERMAL)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FX_T == null ? "" : supp_3D.StringforLoads_FX_T);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads (FZ-OPE)";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads_FZ_OPE == null ? "" : supp_3D.StringforLoads_FZ_OPE);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Support Loads";
                        // This stores the same StringforLoads text as "Support Loads (MAX)" under
                        // a plain name.
                        p.NominalValue =
                            new IfcText(supp_3D.StringforLoads == null ? "" : supp_3D.StringforLoads);
                    }),

                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Displacements";
                        // The text comes from GetDisplacement, which combines the northDir string
                        // with the displacement table.
                        p.NominalValue =
                            new IfcText(MyIFC.GetDisplacement(northDir, _dISPLACEMENTS_TBL));
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Sliding Pad";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforFriction == null ? "" : supp_3D.StringforFriction);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Special Gap";
                        p.NominalValue =
                            new IfcText(supp_3D.StringforGap == null ? "" : supp_3D.StringforGap);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Engineering Tag No";
                        p.NominalValue =
                            new IfcText(supp_3D.StringEngTag == null ? "" : supp_3D.StringEngTag);
                    }),
                    model.Instances.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "Note";
                        p.NominalValue =
                            new IfcText(supp_3D.StringNote == null ? "" : supp_3D.StringNote);
                    })
                };


                //Assigning properties to the support
                var sPDFLinkUri = MyIFC.ToFileUri(MyIFC.GetAltFilePath(Options_IFC.AltFolderPath, sPDFName, !string.IsNullOrEmpty(stressFile) && stressFile != "N/A"));
                // The link is added after the list is built, so it is the last property in the
                // set. The flag passed to GetAltFilePath is true only when stressFile is non-empty
                // and not "N/A". For example, stressFile "N/A" or null passes false.
                props.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "Stress ISO Link";
                    p.NominalValue =
                        new IfcText(sPDFLinkUri);
                }));



                // This is a direct cast: any other IfcObject type throws InvalidCastException
                // here, before the relation exists and before Commit runs.
                var support = (IfcWallStandardCase)thispipe;
                // Each call creates a new relation and a new "Stress" property set. Calling the
                // method twice for the same element therefore attaches two sets with the same
                // name.
                model.Instances.New<IfcRelDefinesByProperties>(r =>
                {
                    r.RelatedObjects.Add(support);
                    r.RelatingPropertyDefinition = i.New<IfcPropertySet>(pset =>
                    {
                        pset.Name = "Stress";
                        pset.HasProperties.AddRange(props);
                    });
                });

                // Commit makes the properties, the set and the relation part of the model in one
                // step.
                txn.Commit();
            }
        }
        #endregion

        #region Styling
        /// <summary>
        /// Only declares a local helper, CreateStyle. Given a colour, it would create a surface
        /// style with one rendering entry.
        /// </summary>
        static public void AddPropSetStyle(IfcStore model, IfcObject pipe)
        {

            IfcSurfaceStyle CreateStyle(IfcColourRgb c) => model.Instances.New<IfcSurfaceStyle>(s =>
            {
                // The style applies to the POSITIVE side of a surface, and its single rendering
                // takes its surface colour from the colour passed in.
                s.Side = IfcSurfaceSide.POSITIVE;
                s.Styles.Add(model.Instances.New<IfcSurfaceStyleRendering>(x =>
                {
                    x.SurfaceColour = c;
                }));
            });
        }
        #endregion
    }
}
