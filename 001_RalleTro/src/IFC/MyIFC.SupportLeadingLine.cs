/*
 * Builds IFC4 entities with the xBIM toolkit inside an IfcStore, plus a few path helpers.
 * CreateSupport_LeadingLine turns a support record into a short, thin extruded rod that runs from
 * the support point. It is stored as an IfcWallStandardCase with a placement, a shape
 * representation, a material layer set and a presentation layer, all created and committed in one
 * transaction. AddProperties opens its own transaction and runs CreateElementQuantity and then
 * CreateSimpleProperty. Those two open no transaction, so they rely on the caller's. ToFileUri,
 * GetAltFilePath, CreateSectionProfile and IsPolygonSection are standalone helpers that share no
 * state with the rest.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common.Step21;
using Xbim.Ifc;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {

        #region MyRegion

        /// <summary>
        /// Returns the new wall entity; the transaction is already committed when it comes back.
        /// The rod starts at the support point, its length equals the support's outer diameter
        /// scaled by convToMM, and its radius is 5% of that length. rotAngleVertical is in radians
        /// and changes the rod's direction only for vertical supports. isforHot only adds a suffix
        /// to the entity name.
        /// </summary>
        public static Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase CreateSupport_LeadingLine(IfcStore model, string northDir, SUPP_PRITERO supp_3D, double convToMM, double rotAngleVertical, bool isforHot)
        {
            var i = model.Instances;
            // SupportPointIFC gives the support position and, through the out parameter, a
            // direction vector; only the position and the X component of the direction are used
            // below.
            Point3D ptIFC = SupportPointIFC(northDir, supp_3D, convToMM, out Vector3D vecIFC);

            // Normalizing a zero-length Vector3D would fill it with NaN, so a zero vector is left
            // as it is.
            if (vecIFC.Length != 0) vecIFC.Normalize();
            // Folds opposite directions together so the sign of the support direction does not
            // matter; after this X is never negative.
            if (vecIFC.X < 0) vecIFC.Negate();


            // Rod length in model units; with the insulation option it grows by twice the
            // insulation. Example: OD 100, INSUL_THK 50, convToMM 1 gives 100 + 2·50 = 200.
            double thk = convToMM * supp_3D.OD;
            if (Options_IFC.IsIncludeInsulT)
                thk += convToMM * 2 * supp_3D.INSUL_THK;

            var startPtIFC = new Point3D(ptIFC.X, ptIFC.Y, ptIFC.Z);

            Point3D endPtIFC;
            // A vertical support with a rotation points the rod along the angle turned back by a
            // quarter turn, in the horizontal plane. Example: rotAngleVertical = π/2 gives (cos 0,
            // sin 0, 0) = (1, 0, 0), so the end is thk along +X.
            if (supp_3D.IsVertical && rotAngleVertical != 0)
            {
                endPtIFC = new Point3D(ptIFC.X, ptIFC.Y, ptIFC.Z) + thk * new Vector3D(Math.Cos(rotAngleVertical - Math.PI / 2), Math.Sin(rotAngleVertical - Math.PI / 2), 0);
            }
            else
            {
                // Otherwise the rod goes along −Y when the support direction is mostly along X
                // (|X| > 0.8) or the support is vertical with no rotation, and along −X in every
                // other case. Either way the offset is exactly thk long.
                if (Math.Abs(vecIFC.X) > 0.8 || supp_3D.IsVertical)
                {
                    endPtIFC = new Point3D(ptIFC.X, ptIFC.Y - thk, ptIFC.Z);
                }
                else
                {
                    endPtIFC = new Point3D(ptIFC.X - thk, ptIFC.Y, ptIFC.Z);
                }
            }

            #region refLines

            // Every branch above offsets the end by exactly thk, so compLen equals thk. If thk is
            // zero the vector has no length and Normalize leaves NaN components.
            Vector3D compVectormm = Point3D.Subtract(endPtIFC, startPtIFC);
            double compLen = compVectormm.Length;
            compVectormm.Normalize();
            // The using declaration disposes the transaction when the method exits; every entity
            // below belongs to it, and Commit happens only at the end.
            using var txn = model.BeginTransaction("Create Support");

            var wall = i.New<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>();
            // Example: NODE "120" with isforHot true gives "_REF LINE: 120(HOT)".
            wall.Name = $"_REF LINE: {supp_3D.NODE}" + (isforHot ? "(HOT)" : "");

            var sideA = i.New<Xbim.Ifc4.ProfileResource.IfcCircleProfileDef>();
            sideA.ProfileType = Xbim.Ifc4.Interfaces.IfcProfileTypeEnum.AREA;
            // The radius is tied to the rod length, so the proportions stay fixed: thk 200 gives
            // radius 10, a rod 20 across and 200 long.
            sideA.Radius = 0.05 * thk;


            //axis 2d at origin and zero rotation
            var planeOrigin = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(r => r.SetXY(0, 0));


            // Centres the circle on the 2D origin of the extrusion's local frame, so the rod's
            // axis passes exactly through the placement origin.
            sideA.Position = i.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement2D>(r =>
            {
                r.Location = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(a =>
                {
                    a.SetXY(0, 0);
                });
            });

            // Extrudes the circle along local +Z by compLen. Local Z is turned onto the
            // start-to-end direction by ax.Axis below, so the solid ends at endPtIFC.
            var body = model.Instances.New<Xbim.Ifc4.GeometricModelResource.IfcExtrudedAreaSolid>();
            body.Depth = compLen;
            body.SweptArea = sideA;
            // The extrusion direction must stay local Z; the real direction comes only from the
            // placement axis.
            body.ExtrudedDirection = i.New<Xbim.Ifc4.GeometryResource.IfcDirection>(r =>
            {
                r.SetXYZ(0, 0, 1);
            });
            // Keeps the solid at the origin of the wall placement, so all positioning comes from
            // the IfcLocalPlacement.
            var loc = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(r => r.SetXYZ(0, 0, 0));

            body.Position = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
            body.Position.Location = loc;

            var shape = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
            // Takes the first geometric representation context in the model; if the model has
            // none, this is null and the shape has no context.
            var mdlcntxts = model.Instances.OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = mdlcntxts;
            shape.RepresentationType = "SweptSolid";
            shape.RepresentationIdentifier = "Body";

            shape.Items.Add(body);

            //colour the item 
            i.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>(a => { });


            // The product definition shape is the link between the wall and its body
            // representation; without it the wall has no geometry.
            var rep = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcProductDefinitionShape>();

            rep.Representations.Add(shape);
            wall.Representation = rep;

            // The placement has no PlacementRelTo, so under IFC rules it is absolute in world
            // coordinates and startPtIFC is used as a world position.
            var lp = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
            // Xbim geometry engine will assume the wall axis in the direction of the refDirection
            var ax = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
            Xbim.Ifc4.GeometryResource.IfcCartesianPoint _origin = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();

            // The placement origin is the rod's start point, matching the solid, which sits at
            // local (0,0,0).
            _origin.SetXYZ(startPtIFC.X, startPtIFC.Y, startPtIFC.Z);

            ax.Location = _origin;
            ax.RefDirection = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();



            // RefDirection must not be parallel to Axis. When the rod runs almost along X, the
            // world Y axis is safe to use.
            if (compVectormm.X.Abs() >= 0.99)
                ax.RefDirection.SetXYZ(0, 1, 0); //easy case
            else
            {
                // (0, z, −y) is always perpendicular to (x, y, z), because the dot product is y·z
                // − z·y = 0. It can only be zero when y = z = 0, and that case was taken by the
                // branch above. Example: rod along (0, −1, 0) gives refVec (0, 0, 1).
                Vector3D refVec = new Vector3D(0, compVectormm.Z, -compVectormm.Y);
                refVec.Normalize();
                ax.RefDirection.SetXYZ(0, refVec.Y, refVec.Z);
            }

            ax.Axis = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
            // Makes local Z equal to the rod direction, which is what turns the Z extrusion into a
            // solid running from start to end.
            ax.Axis.SetXYZ(compVectormm.X, compVectormm.Y, compVectormm.Z);

            lp.RelativePlacement = ax;
            wall.ObjectPlacement = lp;


            // Defines a layer set usage with one layer of thickness 10, along the placement's
            // second axis in the negative sense, offset 150 from the reference line. It describes
            // the material only and does not shape the extruded body.
            var mat = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayerSetUsage>();
            Xbim.Ifc4.MaterialResource.IfcMaterialLayerSet set = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayerSet>();
            Xbim.Ifc4.MaterialResource.IfcMaterialLayer layer = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayer>();
            layer.LayerThickness = 10;
            set.MaterialLayers.Add(layer);
            mat.ForLayerSet = set;
            mat.LayerSetDirection = Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum.AXIS2;
            mat.DirectionSense = Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.NEGATIVE;
            mat.OffsetFromReferenceLine = 150;

            // This named material is attached to the single layer two lines below. The wall gets
            // it only through the layer set usage.
            var mat2 = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>();
            mat2.Name = "Steel, Chrome Plated";

            var mat3 = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial>();
            layer.Material = mat2;

            // Adds the wall as the only object in the material relation.
            mat3.RelatedObjects.Add(wall);


            // The relation points at the layer-set usage, whose layer carries the named
            // material.
            mat3.RelatingMaterial = mat;

            // Puts the body shape on a named presentation layer, so viewers that group by layer
            // can show or hide the rods together.
            var presLayer = model.Instances.New<Xbim.Ifc4.PresentationOrganizationResource.IfcPresentationLayerAssignment>();
            presLayer.Name = "some ifcPresentationLayerAssignment";
            presLayer.AssignedItems.Add(shape);

            #endregion


            // Commits every entity created since BeginTransaction in one step. An exception before
            // this point skips the commit.
            txn.Commit();

            return wall;
        }



        /// <summary>
        /// Runs both helpers inside one transaction they share. Quantities are created first, then
        /// the property set, and both are related to the same object.
        /// </summary>
        private static void AddProperties(IfcStore model, Xbim.Ifc4.Kernel.IfcObjectDefinition wall)
        {

            using var txn = model.BeginTransaction("Create Wall");

            CreateElementQuantity(model, wall);
            CreateSimpleProperty(model, wall);

            txn.Commit();
        }

        /// <summary>
        /// Creates eleven properties, one or more of each IFC property kind: single, enumerated,
        /// bounded, list, table and reference values. It collects them in one IfcPropertySet and
        /// ties that set to the given object with IfcRelDefinesByProperties. It has no transaction
        /// of its own, so it only works inside an open one, as AddProperties provides.
        /// </summary>
        private static void CreateSimpleProperty(IfcStore model, Xbim.Ifc4.Kernel.IfcObjectDefinition wall)
        {

            //Create sample property values for each 
            var ifcPropertySingleValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertySingleValue>(v =>
            {
                v.Name = "ifcPropertySingleValue Label";
                v.Description = "some single value property description";
                v.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel("Nom Value");
                // A null unit leaves the value without a unit of its own.
                v.Unit = null;
            });

            var ifcPropertyEnumeratedValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyEnumeratedValue>(v =>
            {
                v.Name = "ifcPropertyEnumeratedValue Label";
                v.Description = "some enumerated property description";

                v.EnumerationValues.Add(new Xbim.Ifc4.MeasureResource.IfcLabel("SILVER"));
                v.EnumerationValues.Add(new Xbim.Ifc4.MeasureResource.IfcLabel("BLUE"));
                v.EnumerationReference = null;
            });

            var ifcPropertyBoundedValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyBoundedValue>(v =>
            {
                v.Name = "ifcPropertyBoundedValue Label";
                v.Description = "some bounded property description";

                // The two bounds are length measures, so the range 34 to 165 is read in the
                // model's length unit.
                v.LowerBoundValue = new Xbim.Ifc4.MeasureResource.IfcLengthMeasure(34);
                v.UpperBoundValue = new Xbim.Ifc4.MeasureResource.IfcLengthMeasure(165);

            });

            //two lists to define an arbitrary table
            var definingValues = new List<Xbim.Ifc4.MeasureResource.IfcReal>
            {
                new Xbim.Ifc4.MeasureResource.IfcReal(100), new Xbim.Ifc4.MeasureResource.IfcReal(200),
                new Xbim.Ifc4.MeasureResource.IfcReal(400), new Xbim.Ifc4.MeasureResource.IfcReal(800),
                new Xbim.Ifc4.MeasureResource.IfcReal(1600), new Xbim.Ifc4.MeasureResource.IfcReal(3200)
            };
            // Pairs with definingValues by index, so both lists must have the same count. Here
            // there are six each, e.g. 100 maps to 20 and 3200 to 65.
            var definedValues = new List<Xbim.Ifc4.MeasureResource.IfcReal>
            {
                new Xbim.Ifc4.MeasureResource.IfcReal(20), new Xbim.Ifc4.MeasureResource.IfcReal(42),
                new Xbim.Ifc4.MeasureResource.IfcReal(46), new Xbim.Ifc4.MeasureResource.IfcReal(56),
                new Xbim.Ifc4.MeasureResource.IfcReal(60), new Xbim.Ifc4.MeasureResource.IfcReal(65)
            };

            // DefiningUnit and DefinedUnit are null below, so both columns of the table have no
            // unit.
            var ifcPropertyTableValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyTableValue>(v =>
            {
                v.Name = "ifcPropertyTableValue Label";
                v.Description = "some table value property description";

                v.DefiningValues.AddRange(definingValues);
                v.DefinedValues.AddRange(definedValues);
                v.Expression = new Xbim.Ifc4.MeasureResource.IfcText("Expression of the table");
                v.DefiningUnit = null;
                v.DefinedUnit = null;
            });

            //use a list for the value
            var listValues = new List<Xbim.Ifc4.MeasureResource.IfcLabel>
            {
                new Xbim.Ifc4.MeasureResource.IfcLabel("Red"), new Xbim.Ifc4.MeasureResource.IfcLabel("Green"),
                new Xbim.Ifc4.MeasureResource.IfcLabel("Blue"), new Xbim.Ifc4.MeasureResource.IfcLabel("Pink"),
                new Xbim.Ifc4.MeasureResource.IfcLabel("White"), new Xbim.Ifc4.MeasureResource.IfcLabel("Black")
            };

            var ifcPropertyListValue = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyListValue>(v =>
            {
                v.Name = "ifcPropertyListValue Label";
                v.Description = "some a list property description";
                v.ListValues.AddRange(listValues);
                v.Unit = null;
            });

            //a material value
            var ifcMaterial = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(m =>
            {
                m.Name = "Brick";
            });
            var ifcPrValueMaterial = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some material reference property description";
                v.PropertyReference = ifcMaterial;
            });

            //a material list
            var ifcMaterialList = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialList>(m =>
            {
                m.Materials.Add(ifcMaterial);
            });
            // This layer has a thickness but no material and is used only as the target of the
            // next reference property.
            var ifcMaterialLayer = model.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterialLayer>(l =>
            {
                l.LayerThickness = 50;
            });
            // Several reference properties share this same Name and differ only in Description and
            // target.
            var ifcPrValueMatLayer = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some material layer reference property description";
                v.PropertyReference = ifcMaterialLayer;
            });

            //a document reference
            var ifcDocumentReference = model.Instances.New<Xbim.Ifc4.ExternalReferenceResource.IfcDocumentReference>(dr =>
            {
                dr.Name = "Document";
                dr.Location = "c://Documents//TheDoc.Txt";
            });

            var ifcPrValueRef = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some reference property description";
                v.UsageName = new Xbim.Ifc4.MeasureResource.IfcText("Document usage");
                v.PropertyReference = ifcDocumentReference;
            });

            //a time series example
            var ifcTimeSeries = model.Instances.New<Xbim.Ifc4.DateTimeResource.IfcRegularTimeSeries>(ts =>
            {
                ts.Name = "Regular Time Series";
                ts.Description = "Time series of events";
                ts.StartTime = new Xbim.Ifc4.DateTimeResource.IfcDateTime("2015-02-14T12:01:01");
                ts.EndTime = new Xbim.Ifc4.DateTimeResource.IfcDateTime("2015-05-15T12:01:01");
                ts.TimeSeriesDataType = Xbim.Ifc4.Interfaces.IfcTimeSeriesDataTypeEnum.CONTINUOUS;
                ts.DataOrigin = Xbim.Ifc4.Interfaces.IfcDataOriginEnum.MEASURED;
                // 7 · 24 · 60 · 60 = 604800 seconds, one week between samples.
                ts.TimeStep = 7 * 24 * 60 * 60; //time step in seconds for one week
            });

            var ifcPrValueTimeSeries = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some time series reference property description";
                v.PropertyReference = ifcTimeSeries;
            });

            //address
            var ifcAddress = model.Instances.New<Xbim.Ifc4.ActorResource.IfcPostalAddress>(a =>
            {
                a.InternalLocation = "Room 101";
                a.AddressLines.AddRange(new List<Xbim.Ifc4.MeasureResource.IfcLabel>
                {
                    new Xbim.Ifc4.MeasureResource.IfcLabel("1 Example Road"),
                    new Xbim.Ifc4.MeasureResource.IfcLabel("Sampleton")
                });
                a.Town = "Exampletown";
                a.PostalCode = "ZZ00 0ZZ";
            });
            var ifcPrValueAddress = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some address reference property description";
                v.PropertyReference = ifcAddress;
            });

            //telephone address
            var ifcTelecomAddress = model.Instances.New<Xbim.Ifc4.ActorResource.IfcTelecomAddress>(a =>
            {
                a.TelephoneNumbers.Add(new Xbim.Ifc4.MeasureResource.IfcLabel("00000 0000000"));
                a.ElectronicMailAddresses.Add(new Xbim.Ifc4.MeasureResource.IfcLabel("someone@mail.example"));

            });
            var ifcPrValueTelecom = model.Instances.New<Xbim.Ifc4.PropertyResource.IfcPropertyReferenceValue>(v =>
            {
                v.Name = "ifcPropertyReferenceValue Label";
                v.Description = "some telecom address reference property description";
                v.PropertyReference = ifcTelecomAddress;
            });

            //put the properties together into a property set
            var ifcPropertySet = model.Instances.New<Xbim.Ifc4.Kernel.IfcPropertySet>(ps =>
            {
                ps.Name = "Complex Property Definition";
                ps.Description = "some complex property set";
                // The four AddRange calls add 3 + 3 + 3 + 2 = 11 properties, so every property
                // built above ends up in the set.
                ps.HasProperties.AddRange(new Xbim.Ifc4.PropertyResource.IfcProperty[] { ifcPropertySingleValue, ifcPropertyEnumeratedValue ,ifcPropertyBoundedValue });
                ps.HasProperties.AddRange(new Xbim.Ifc4.PropertyResource.IfcProperty[] { ifcPropertyListValue ,ifcPropertyTableValue, ifcPrValueMaterial});
                ps.HasProperties.AddRange(new[] { ifcPrValueMatLayer, ifcPrValueRef, ifcPrValueTimeSeries});
                ps.HasProperties.AddRange(new[] { ifcPrValueAddress, ifcPrValueTelecom});
            });

            //relate the property definition to the actual instance object
            model.Instances.New<Xbim.Ifc4.Kernel.IfcRelDefinesByProperties>(rdp =>
            {
                rdp.Name = "Relates the Complex Property definition to sphere";
                rdp.Description = "Relates the Complex Property definition to sphere";
                // The parameter is already an IfcObjectDefinition, so this cast always succeeds.
                rdp.RelatedObjects.Add((Xbim.Ifc4.Kernel.IfcObjectDefinition)wall);
                rdp.RelatingPropertyDefinition = ifcPropertySet;
            });
        }

        /// <summary>
        /// Builds three quantities: a 50000 length with a context-dependent length unit, a count of
        /// 10 with a dimensionless conversion-based unit, and a 5000 length. It groups them in an
        /// IfcElementQuantity related to wall. wall is typed object, so the cast at the end throws
        /// InvalidCastException for anything that is not an IfcObjectDefinition.
        /// </summary>
        private static void CreateElementQuantity(IfcStore model, object wall)
        {

            var ifcQuantityArea = model.Instances.New<Xbim.Ifc4.QuantityResource.IfcQuantityLength>(a =>
            {
                a.Name = "NAME";
                a.Description = "IfcQuantityLength";
                a.LengthValue = 50000;

                a.Unit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcContextDependentUnit>(u =>
                {
                    u.Name = "NAME";
                    u.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>();
                    // Length exponent 1 with every other exponent 0 marks this unit as a length
                    // dimension.
                    u.Dimensions.LengthExponent = 1;
                    u.Dimensions.MassExponent = 0;
                    u.Dimensions.TimeExponent = 0;
                    u.Dimensions.ElectricCurrentExponent = 0;
                    u.Dimensions.ThermodynamicTemperatureExponent = 0;
                    u.Dimensions.AmountOfSubstanceExponent = 0;
                    u.Dimensions.LuminousIntensityExponent = 0;
                    u.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.LENGTHUNIT;
                });
            });

            var ifcContextDependentUnit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcContextDependentUnit>(u =>
            {
                u.Name = "NAME";
                u.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>();
                u.Dimensions.LengthExponent = 1;
                u.Dimensions.MassExponent = 0;
                u.Dimensions.TimeExponent = 0;
                u.Dimensions.ElectricCurrentExponent = 0;
                u.Dimensions.ThermodynamicTemperatureExponent = 0;
                u.Dimensions.AmountOfSubstanceExponent = 0;
                u.Dimensions.LuminousIntensityExponent = 0;
                u.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.LENGTHUNIT;
            });

            var ifcQuantityCount = model.Instances.New<Xbim.Ifc4.QuantityResource.IfcQuantityCount>(a =>
            {
                a.Name = "Count";
                a.Description = "IfcQuantityCount";
                a.CountValue = 10;

                a.Unit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcConversionBasedUnit>(u =>
                {

                    // The conversion factor is a measure of 1 in an SI unit entity, so one of this
                    // unit counts as one.
                    u.ConversionFactor = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcMeasureWithUnit>(
                        mu =>
                        {
                            mu.UnitComponent = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcSIUnit>();
                            mu.ValueComponent = new Xbim.Ifc4.MeasureResource.IfcReal(1);
                        });

                    u.Name = "NAME";
                    u.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>();
                    // All seven exponents are zero, which makes this unit dimensionless, fitting a
                    // count.
                    u.Dimensions.LengthExponent = 0;
                    u.Dimensions.MassExponent = 0;
                    u.Dimensions.TimeExponent = 0;
                    u.Dimensions.ElectricCurrentExponent = 0;
                    u.Dimensions.ThermodynamicTemperatureExponent = 0;
                    u.Dimensions.AmountOfSubstanceExponent = 0;
                    u.Dimensions.LuminousIntensityExponent = 0;
                    u.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.USERDEFINED;
                });
            });
            var ifcConversionBasedUnit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcConversionBasedUnit>(u =>
            {

                u.ConversionFactor = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcMeasureWithUnit>(
                    mu =>
                    {
                        mu.UnitComponent = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcSIUnit>();
                        mu.ValueComponent = new Xbim.Ifc4.MeasureResource.IfcReal(1);
                    });

                u.Name = "NAME";
                u.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>();
                u.Dimensions.LengthExponent = 0;
                u.Dimensions.MassExponent = 0;
                u.Dimensions.TimeExponent = 0;
                u.Dimensions.ElectricCurrentExponent = 0;
                u.Dimensions.ThermodynamicTemperatureExponent = 0;
                u.Dimensions.AmountOfSubstanceExponent = 0;
                u.Dimensions.LuminousIntensityExponent = 0;
                u.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.USERDEFINED;
            });

            var ifcQuantityLength = model.Instances.New<Xbim.Ifc4.QuantityResource.IfcQuantityLength>(a =>
            {
                a.Name = "Name";
                a.Description = "IfcQuantityLength";
                a.LengthValue = 5000;
                a.Unit = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcContextDependentUnit>(u =>
                {
                    u.Dimensions = model.Instances.New<Xbim.Ifc4.MeasureResource.IfcDimensionalExponents>();
                    u.Dimensions.LengthExponent = 1;
                    u.Dimensions.MassExponent = 0;
                    u.Dimensions.TimeExponent = 0;
                    u.Dimensions.ElectricCurrentExponent = 0;
                    u.Dimensions.ThermodynamicTemperatureExponent = 0;
                    u.Dimensions.AmountOfSubstanceExponent = 0;
                    u.Dimensions.LuminousIntensityExponent = 0;
                    u.UnitType = Xbim.Ifc4.Interfaces.IfcUnitEnum.LENGTHUNIT;
                    u.Name = "Name";
                });
            });

            // Only the three quantities added here are in the set; the two unit entities created
            // in between are not referenced by it.
            var ifcElementQuantity = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcElementQuantity>(a =>
            {
                a.Name = "Name";
                a.Description = "IfcElementQuantity";
                a.Quantities.Add(ifcQuantityArea);
                a.Quantities.Add(ifcQuantityCount);
                a.Quantities.Add(ifcQuantityLength);

            });

            // Relates the quantity set to the object the same way the property set is related in
            // CreateSimpleProperty, so the object ends up with two property definitions.
            model.Instances.New<Xbim.Ifc4.Kernel.IfcRelDefinesByProperties>(rdp =>
            {
                rdp.Name = "Relates Wall to Quantity";
                rdp.Description = "Relates the Wall Property definition to sphere";
                rdp.RelatedObjects.Add((Xbim.Ifc4.Kernel.IfcObjectDefinition)wall);
                rdp.RelatingPropertyDefinition = ifcElementQuantity;
            });
        }
        /// <summary>
        /// Turns a Windows path into a file URI string. It handles four cases in order: already a
        /// file URI, UNC path, rooted local path, anything else.
        /// </summary>
        public static string ToFileUri(string path)
        {
            // Null, empty or whitespace-only input returns an empty string rather than throwing.
            if (string.IsNullOrWhiteSpace(path))
                return string.Empty;

            // If it is already a file URI, return as-is
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return path;

            // UNC path: \\server\share\...
            if (path.StartsWith(@"\\"))
            {
                // convert UNC to file://server/share/path with escaping
                // e.g. \\server\share\folder\file.vbp => file://server/share/folder/file.vbp
                string unc = path.TrimStart('\\');
                // ensure there's at least server\share
                string[] parts = unc.Split(new char[] { '\\' }, 3);
                if (parts.Length >= 2)
                {
                    string server = parts[0];
                    string share = parts[1];
                    string rest = parts.Length == 3 ? parts[2] : string.Empty;
                    // replace backslashes in rest with forward slashes
                    rest = rest.Replace('\\', '/');
                    // escape the rest as a URI path (keeps spaces as %20)
                    string escaped = Uri.EscapeUriString(rest);
                    // prefixed by file://server/share/
                    if (!string.IsNullOrEmpty(escaped))
                        return $"file://{server}/{share}/{escaped}";
                    return $"file://{server}/{share}";
                }
                // malformed UNC - fall back to file:/// with the whole path
                return $"file:///{Uri.EscapeUriString(path.Replace('\\','/'))}";
            }

            // Local absolute path (e.g. C:\Users\... or /home/...)
            if (Path.IsPathRooted(path))
            {
                // Use Uri to create the file URI then return its AbsoluteUri which is properly escaped (spaces as %20)
                var uri = new Uri(path);
                return uri.AbsoluteUri;
            }

            // Not a rooted local path nor UNC - return the original string
            return path;
        }

        /// <summary>
        /// Both branches join with Path.Combine. isStressed true gives altFolderPath\fileName;
        /// false inserts a NEW folder, e.g. alt\NEW\fileName.
        /// </summary>
        public static string GetAltFilePath(string altFolderPath, string fileName, bool isStressed)
        {
            if (isStressed)
            {
                return Path.Combine(altFolderPath, fileName);
            }
            else
            {
               return Path.Combine(altFolderPath, "NEW", fileName);
            }
        }

        /// <summary>
        /// Maps the section kind to a profile whose overall width is oD. The rectangle is an oD ×
        /// oD square, the circle has radius oD/2, and the polygons are delegated with 5, 6 or 8
        /// sides. Every other value, including any circular one, falls to the default circle.
        /// </summary>
        private static Xbim.Ifc4.ProfileResource.IfcProfileDef CreateSectionProfile(IfcStore model, IFCSections section, double oD)
        {
            var i = model.Instances;

            switch (section)
            {
                case IFCSections.Rectangle:
                    return i.New<Xbim.Ifc4.ProfileResource.IfcRectangleProfileDef>(r =>
                    {
                        r.ProfileType = Xbim.Ifc4.Interfaces.IfcProfileTypeEnum.AREA;
                        r.XDim = oD;
                        r.YDim = oD;
                        // Every profile is centred on the 2D origin, so an extrusion keeps its
                        // axis through the placement point.
                        r.Position = i.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement2D>(p => p.Location = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(c => c.SetXY(0, 0)));
                    });

                case IFCSections.Pentagon:
                    return CreatePolygonProfile(model, 5, oD);

                case IFCSections.Hexagon:
                    return CreatePolygonProfile(model, 6, oD);

                case IFCSections.Octagon:
                    return CreatePolygonProfile(model, 8, oD);

                default: // default to circular
                    return i.New<Xbim.Ifc4.ProfileResource.IfcCircleProfileDef>(r =>
                    {
                        r.ProfileType = Xbim.Ifc4.Interfaces.IfcProfileTypeEnum.AREA;
                        r.Radius = oD / 2.0;
                        r.Position = i.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement2D>(p => p.Location = i.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(c => c.SetXY(0, 0)));
                    });
            }
        }

        /// <summary>
        /// True only for the three sections that CreateSectionProfile hands to
        /// CreatePolygonProfile; false for rectangle and every other value.
        /// </summary>
        private static bool IsPolygonSection(IFCSections section)
        {
            return section == IFCSections.Pentagon || section == IFCSections.Hexagon || section == IFCSections.Octagon;
        }
        #endregion
    }
}
