/*
 * Attaches pipe-support data to IfcWallStandardCase elements in an xBIM IFC4 model and adds
 * related entities to that model. AddStressProps turns a per-support PDF path into a single
 * "Stress ISO Link" text property and hands it to ReplacePropPropertySet. AddSupports3D turns one
 * SUPP_PRITERO record, its first point and a displacement string into text properties held in a
 * new "Stress" property set. AddStyling gives the support's extruded body a surface colour chosen
 * from Options_IFC. AddProps1 creates one example of each IFC property kind with fixed values.
 * Settings are read from the static Options_IFC, ifcOptions and EL_PRITERO rather than passed in,
 * so their state when each method runs decides the output.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Stores the location of the support's stress PDF as a text property. The file name is
        /// documentInformation.Description plus ".pdf" under Options_IFC.pdfFolder, and the
        /// property is created in the given model.
        /// </summary>
        private static void AddStressProps(IfcWallStandardCase support, Xbim.Ifc4.ExternalReferenceResource.IfcDocumentInformation documentInformation, Xbim.Common.IModel model)
        {
            // Only the folder-and-file part is escaped. The gLink prefix is added unescaped, and
            // only when Options_IFC.LinkStress is true. When LinkStress is false the prefix is the
            // empty string, so the result is the escaped path alone.
            var sPDFLinkUri= (Options_IFC.LinkStress? ifcOptions.gLink:"")+Uri.EscapeDataString( Options_IFC.pdfFolder + "\\" + documentInformation.Description + ".pdf");
            // EscapeDataString turns each backslash into %5C and each space into %20, and these
            // two are turned back into "/" and " ". Other escapes stay. Example: folder C:\Pipe
            // Stress and description S-10 give C%3A%5CPipe%20Stress%5CS-10.pdf, which becomes
            // C%3A/Pipe Stress/S-10.pdf.
            sPDFLinkUri = sPDFLinkUri.Replace("%5C", "/").Replace("%20", " ");

            // The list holds only the link entry, and the set name "Stress" matches the name
            // AddSupports3D gives its own property set.
            MyIFC.ReplacePropPropertySet(model, support,
            new List<IfcPropertySingleValue>
            {
                model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "Stress ISO Link";
                    p.NominalValue =  new IfcText(sPDFLinkUri);
                })
            }, "Stress");
        }


        /// <summary>
        /// Builds every text property for one support and binds them to the wall element in one go.
        /// Coordinates and load texts come from supp_3D. The displacement text comes from
        /// GetDisplacement, using northDir and the displacement table.
        /// </summary>
        private static void AddSupports3D(SUPP_PRITERO supp_3D, int supportID, Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase support,
        Xbim.Common.IModel model, string northDir, DISPLACEMENTS_TBL _dISPLACEMENTS_TBL)
        {
            // Both points are scaled by 1000 on every axis. For example, (1.2, 3.4, 0.5) becomes
            // (1200, 3400, 500).
            var p0 = supp_3D.Potion.ToPoint3D();
            var p1 = supp_3D.Potion1.ToPoint3D();

            var pnt0 = new Point3D(p0.X * 1000, p0.Y * 1000, p0.Z * 1000);
            var pnt1 = new Point3D(p1.X * 1000, p1.Y * 1000, p1.Z * 1000);
            // Rest types -500 and -400 change only pnt1.X. The -500 rule runs first, so with both
            // present pnt1.X ends at pnt0.X + 10. Point3D is a struct, so these writes change only
            // the local value.
            if (supp_3D.REST_TYPEs.Contains(-400) || supp_3D.REST_TYPEs.Contains(-500))
            {
                if (supp_3D.REST_TYPEs.Contains(-500)) pnt1.X = pnt0.X;
                if (supp_3D.REST_TYPEs.Contains(-400)) pnt1.X += 10.0;
            }

            // The radius stays 200 unless the support has at least one DOF entry and the smaller
            // of EL_PRITERO.BEAM_W and BEAM_H is positive. In that case it is the smaller value
            // times 68.58. For example, BEAM_W 3 and BEAM_H 2 give 2 × 68.58 = 137.16. A zero or
            // negative size keeps 200.
            double radius = 200;
            if (supp_3D.DOFs != null && supp_3D.DOFs.Length > 0)
            {
                var hh = EL_PRITERO.BEAM_W > EL_PRITERO.BEAM_H ? EL_PRITERO.BEAM_H : EL_PRITERO.BEAM_W;
                if (hh > 0) radius = hh * 68.58;
            }

            // The dimension text divides the ×1000 coordinates by the multiplier for
            // EL_PRITERO.UNIT_L, then formats them in that unit. With a multiplier of 1000, a
            // stored X of 2.5 becomes 2500 and then 2.5 again. Only pnt0 is reported.
            double convToMM = EL_PRITERO.GetUnitMetricMultiplier(EL_PRITERO.UNIT_L);
            var pv = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Dimensions";
                p.NominalValue = new IfcText("E= " + DoubleExtensions.ToDisplayCoord(pnt0.X / convToMM, EL_PRITERO.UNIT_L) +
                            ", N= " + DoubleExtensions.ToDisplayCoord(pnt0.Y / convToMM, EL_PRITERO.UNIT_L) +
                            ", EL= " + DoubleExtensions.ToDisplayCoord(pnt0.Z / convToMM, EL_PRITERO.UNIT_L));
            });

            // Each text property from here on falls back to "" when its source string is null, so
            // every property carries a value.
            var p0v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Types";
                p.NominalValue = new IfcText(supp_3D.StringforTypes ?? "");
            });

            var p1v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (HYD)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_HYD ?? "");
            });

            var p2v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (SUS)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_SUS ?? "");
            });

            var p21v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (OPE)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_OPE ?? "");
            });

            var p3v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (MAX)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads ?? "");
            });

            // The vertical-force labels read FZ when EL_PRITERO.IsZUp is true and FY otherwise, so
            // these property names follow the model's up axis. The THERMAL and OPE properties
            // further down keep fixed FX, FY and FZ names whatever the up axis.
            var p4v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (" + (EL_PRITERO.IsZUp ? "FZ" :"FY") + "-MAX)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FV_MAX ?? "");
            });

            // Some properties share a source string. p41v reads StringforLoads_HYD, the same text
            // as p1v. Likewise p43v repeats p2v's StringforLoads_SUS, and p8v repeats p3v's
            // StringforLoads. Each of these pairs always holds equal values under different names.
            var p41v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (" + (EL_PRITERO.IsZUp ? "FZ" : "FY") + "-HYD)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_HYD ?? "");
            });

            var p42v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (" + (EL_PRITERO.IsZUp ? "FZ" : "FY") + "-WNC)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_WNC ?? "");
            });

            var p43v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (" + (EL_PRITERO.IsZUp ? "FZ" : "FY") + "-SUS)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_SUS ?? "");
            });

            var p6v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FZ-THERMAL)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FZ_T ?? "");
            });

            var p7v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FX-OPE)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FX_OPE ?? "");
            });

            var p71v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FY-OPE)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FY_OPE ?? "");
            });

            var p72v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FY-THERMAL)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FY_T ?? "");
            });

            var p70v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FX-THERMAL)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FX_T ?? "");
            });

            var p74v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads (FZ-OPE)";
                p.NominalValue = new IfcText(supp_3D.StringforLoads_FZ_OPE ?? "");
            });

            var p8v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Support Loads";
                p.NominalValue = new IfcText(supp_3D.StringforLoads ?? "");
            });

            // This is the only value not read from supp_3D. Its text comes entirely from
            // GetDisplacement.
            var p5v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Displacements";
                p.NominalValue = new IfcText(GetDisplacement(northDir, _dISPLACEMENTS_TBL));
            });

            var p9v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Sliding Pad";
                p.NominalValue = new IfcText(supp_3D.StringforFriction ?? "");
            });

            var p10v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Special Gap";
                p.NominalValue = new IfcText(supp_3D.StringforGap ?? "");
            });

            var p11v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Engineering Tag No";
                p.NominalValue = new IfcText(supp_3D.StringEngTag ?? "");
            });

            var p12v = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(p =>
            {
                p.Name = "Note";
                p.NominalValue = new IfcText(supp_3D.StringNote ?? "");
            });

            // This list, not the creation order above, sets the order of HasProperties in the set.
            // For example, OPE (p21v) comes before SUS (p2v). All 22 properties created above are
            // included.
            List<IfcProperty> props = new List<IfcProperty>
            {
                pv,
                p0v,
                p1v,
                p21v,
                p2v,
                p3v,
                p4v,
                p5v,
                p6v,
                p7v,
                p70v,
                p71v,
                p72v,
                p74v,
                p41v,
                p42v, 
                p43v,
                p8v,
                p9v,
                p10v,
                p11v,
                p12v
            };
            // Each call creates a new relationship and a new set. Calling this twice for the same
            // support therefore gives it two "Stress" sets. AddStressProps goes through
            // ReplacePropPropertySet instead.
            model.Instances.New<IfcRelDefinesByProperties>(rel =>
            {
                rel.RelatedObjects.Add(support);//apply to this defined element
                rel.RelatingPropertyDefinition = model.Instances.New<IfcPropertySet>(pset =>
                {
                    pset.Name = "Stress";
                    pset.HasProperties.AddRange(props);//copies properties from props enumerable into inline collection
                });
            });
        }




        /// <summary>
        /// Colours the extruded body of a support. An IfcStyledItem ties the body to one surface
        /// style, which holds one rendering whose colour and transparency come from Options_IFC.
        /// The only thing read from supp_3D is which colour group to use.
        /// </summary>
        private static void AddStyling(Xbim.Common.IModel model, Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase support, SUPP_PRITERO supp_3D, IfcExtrudedAreaSolid body)
        {
            model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>(styleItem =>
            {
                styleItem.Item = body;
                styleItem.Styles.Add(model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyle>(s =>
                {
                    // POSITIVE applies the style only to the side facing along the surface normal.
                    s.Side = Xbim.Ifc4.Interfaces.IfcSurfaceSide.POSITIVE;
                    s.Styles.Add(model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleRendering>(rendering =>
                    {
                        rendering.SurfaceColour = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcColourRgb>(colour =>
                        {
                            // A -1000 entry among REST_TYPEs selects the Color3 settings, and any
                            // other support gets Color2. Transparency is set on the enclosing
                            // rendering from inside the colour initializer, which works because
                            // the lambda captures rendering.
                            if (supp_3D.REST_TYPEs.Contains(-1000))
                            {
                                rendering.Transparency = Options_IFC.Color3_TF;
                                colour.Name = Options_IFC.Color3_Name;
                                colour.Red = Options_IFC.Color3_RF;
                                colour.Green = Options_IFC.Color3_GF;
                                colour.Blue = Options_IFC.Color3_BF;
                            }
                            else
                            {
                                rendering.Transparency = Options_IFC.Color2_TF;
                                colour.Name = Options_IFC.Color2_Name;
                                colour.Red = Options_IFC.Color2_RF;
                                colour.Green = Options_IFC.Color2_GF;
                                colour.Blue = Options_IFC.Color2_BF;
                            }
                        });
                    }));
                }));
            });
        }



        /// <summary>
        /// Creates, in the model, one sample of each IFC property kind with fixed values: single,
        /// enumerated, bounded, table, list and reference values. It also creates materials,
        /// material layers and a material list.
        /// </summary>
        private static void AddProps1(Xbim.Ifc.IfcStore model, Xbim.Ifc4.Kernel.IfcObjectDefinition wall, Xbim.Ifc4.Kernel.IfcPropertySet ifcPropertySet)
        {
            // The two lists are paired by position for the table value: defining 12 maps to
            // defined 56, and 14 maps to 51.
            List<IfcReal> definingValues = new List<IfcReal> { new IfcReal(12.0), new IfcReal(14.0) };
            List<IfcReal> definedValues = new List<IfcReal> { new IfcReal(56.0), new IfcReal(51.0) };
            // This list stays empty, so the list value created below gets no entries.
            List<IfcLabel> listValues = new List<IfcLabel>();
            // These six entities are created with no attributes set. The reference values near the
            // end point at them.
            var ifcMaterial = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>();
            var ifcMaterialLayer = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayer>();
            var ifcDocumentReference = model.Instances.New<Xbim.Ifc4.ExternalReferenceResource.IfcDocumentReference>();
            var ifcTimeSeries = model.Instances.New<Xbim.Ifc4.DateTimeResource.IfcRegularTimeSeries>();

            var ifcAddress = model.Instances.New<Xbim.Ifc4.ActorResource.IfcPostalAddress>();
            var ifcTelecomAddress = model.Instances.New<Xbim.Ifc4.ActorResource.IfcTelecomAddress>();


            var ifcPropertySingleValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(psv =>
            {
                psv.Name ="IfcPropertySingleValue:Time";
                psv.Description ="";//SingleValue description is not optional (must be provided)
                // Together with the SECOND unit set below, this means 150 seconds.
                psv.NominalValue = new IfcTimeMeasure(150.0);
                psv.Unit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcSIUnit>(siu =>
                {
                    siu.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.TIMEUNIT;
                    siu.Name = Xbim.Ifc4.Interfaces.IfcSIUnitName.SECOND;
                });
            });


            var ifcPropertyEnumeratedValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyEnumeratedValue>(pev =>
            {
                pev.Name = "IfcPropertyEnumeratedValue:Music";//EnumeratedValue description is optional (may be omitted)
                // The enumeration lists Do and Pah as its labels. The property's own chosen
                // values, Do, Re and Mi, are added after it.
                pev.EnumerationReference = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyEnumeration>(pe =>
                {
                    pe.Name = "Solfedge";
                    pe.EnumerationValues.Add(new IfcLabel("Do"));
                    pe.EnumerationValues.Add(new IfcLabel("Pah")); //add the first 2 enumerations to the set of possible enumerations
                });//create a property enumeration
                            
                pev.EnumerationValues.Add(new IfcLabel("Do"));
                pev.EnumerationValues.Add(new IfcLabel("Re"));
                pev.EnumerationValues.Add(new IfcLabel("Mi"));
            });

            var ifcPropertyBoundedValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyBoundedValue>(pbv =>
            {
                  pbv.Name = "IfcPropertyBoundedValue:Mass";
                  pbv.Description ="";//BoundedValue description is not optional (must be provided)
                  // KILO with GRAM gives kilograms, so the bounds run from 1000 kg to 5000 kg.
                  pbv.UpperBoundValue = new IfcMassMeasure(5000.0);
                  pbv.LowerBoundValue =  new IfcMassMeasure(1000.0);
                  pbv.Unit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcSIUnit>(siu =>
                {
                    siu.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.MASSUNIT;
                    siu.Name = Xbim.Ifc4.Interfaces.IfcSIUnitName.GRAM;
                    siu.Prefix = Xbim.Ifc4.Interfaces.IfcSIPrefix.KILO;
                });
            });

            var ifcPropertyTableValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyTableValue>(ptv =>
            {
                ptv.Name = "IfcPropertyTableValue:Sound";
                foreach (var v in definingValues)
                    ptv.DefiningValues.Add(v);
                foreach (var v in definedValues)
                    ptv.DefinedValues.Add(v);
                ptv.DefinedUnit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcContextDependentUnit>(cd =>
                {
                    // With all seven exponents zero the unit is dimensionless, so only its type
                    // and its name "dB" describe it.
                    cd.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>(de =>
                    {
                        de.LengthExponent =0;
                        de.MassExponent= 0;
                        de.TimeExponent=0;
                        de.ElectricCurrentExponent=0;
                        de.ThermodynamicTemperatureExponent=0;
                        de.AmountOfSubstanceExponent=0;
                        de.LuminousIntensityExponent = 0;
                    });
                    cd.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.FREQUENCYUNIT;
                    cd.Name = "dB";
                });
            });


            var ifcPropertyListValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyListValue>(plv =>
            {
                plv.Name = "IfcPropertyListValue:Colours";
                foreach (var v in listValues)
                    plv.ListValues.Add(v);

            });

            // Points at the blank material created at the start, which the material list and
            // ifcMLR also use.
            var ifcPrValueMaterial = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                 prv.Name ="IfcPropertyReferenceValue:Material";
                 prv.PropertyReference = ifcMaterial;
            });

            // Holds three materials in order: the shared blank one, then "Cavity" and "Block".
            var ifcMaterialList = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialList>(ml =>
            {
                ml.Materials.Add(ifcMaterial);
                ml.Materials.Add(model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m =>
                {
                    m.Name = "Cavity";
                }));
                ml.Materials.Add(model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m =>
                {
                    m.Name = "Block";
                }));
            });

            // Gives the shared material a layer of thickness 100.0 and keeps it in ifcMLR.
            var ifcMLR = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayer>(ml =>
            {
                ml.Material = ifcMaterial;
                ml.LayerThickness = 100.0;
            });

            // Points at the blank layer made at the start, not at ifcMLR.
            var ifcPrValueMatLayer = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                prv.Name = "IfcPropertyReferenceValue:MaterialLayer";
                prv.PropertyReference = ifcMaterialLayer;
            });



            // This and the next three reference values each point at a blank entity from the
            // start: a document reference, a regular time series, a postal address and a telecom
            // address.
            var ifcPrValueRef = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                prv.Name = "IfcPropertyReferenceValue:Document";
                prv.PropertyReference = ifcDocumentReference;
            });



            var ifcPrValueTimeSeries = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                prv.Name = "IfcPropertyReferenceValue:TimeSeries";
                prv.PropertyReference = ifcTimeSeries;
            });

            var ifcPrValueAddress = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                prv.Name = "IfcPropertyReferenceValue:ActorAddress";
                prv.PropertyReference = ifcAddress;
            });
            var ifcPrValueTelecom = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(prv =>
            {
                prv.Name = "IfcPropertyReferenceValue:ActorTelecom";
                prv.PropertyReference = ifcTelecomAddress;
            });
        }
    }

}
