// Stand-in for Xbim (IFC4 units, properties, quantities, references, time series and addresses) written for this project.
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PropertyResource;

namespace Xbim.Ifc4.MeasureResource
{
    /// <summary>
    /// Attributes on these stub entities are plain auto-properties with no transaction check,
    /// unlike Xbim, where setting an attribute outside a transaction throws.
    /// </summary>
    public class IfcDimensionalExponents : StepEntity
    {
        [A] public long LengthExponent { get; set; }
        [A] public long MassExponent { get; set; }
        [A] public long TimeExponent { get; set; }
        [A] public long ElectricCurrentExponent { get; set; }
        [A] public long ThermodynamicTemperatureExponent { get; set; }
        [A] public long AmountOfSubstanceExponent { get; set; }
        [A] public long LuminousIntensityExponent { get; set; }
    }
    public abstract class IfcNamedUnit : StepEntity, IfcUnit
    {
        [A] public IfcDimensionalExponents Dimensions { get; set; }
        [A] public IfcUnitEnum UnitType { get; set; }
    }
    public class IfcSIUnit : IfcNamedUnit
    {
        [A] public IfcSIPrefix? Prefix { get; set; }
        [A] public IfcSIUnitName Name { get; set; }
        protected internal override bool IsDerived(string attribute) => attribute == nameof(Dimensions);
    }
    public class IfcContextDependentUnit : IfcNamedUnit, IfcObjectReferenceSelect { [A] public IfcLabel Name { get; set; } }
    public class IfcConversionBasedUnit : IfcNamedUnit, IfcObjectReferenceSelect
    {
        [A] public IfcLabel Name { get; set; }
        [A] public IfcMeasureWithUnit ConversionFactor { get; set; }
    }
    public class IfcMeasureWithUnit : StepEntity
    {
        [A] public IfcValue ValueComponent { get; set; }
        [A] public IfcUnit UnitComponent { get; set; }
    }
    public class IfcUnitAssignment : StepEntity { [A] public ItemSet<IfcUnit> Units { get; } = new ItemSet<IfcUnit>(); }
}

namespace Xbim.Ifc4.PropertyResource
{
    public interface IfcObjectReferenceSelect { }
    public abstract class IfcPropertyAbstraction : StepEntity { }
    public abstract class IfcProperty : IfcPropertyAbstraction
    {
        [A] public IfcIdentifier Name { get; set; }
        [A] public IfcText? Description { get; set; }
    }
    public abstract class IfcSimpleProperty : IfcProperty { }
    public class IfcPropertySingleValue : IfcSimpleProperty
    {
        [A] public IfcValue NominalValue { get; set; }
        [A] public IfcUnit Unit { get; set; }
    }
    public class IfcPropertyEnumeratedValue : IfcSimpleProperty
    {
        [A(Opt = true)] public ItemSet<IfcValue> EnumerationValues { get; } = new ItemSet<IfcValue>();
        [A] public IfcPropertyEnumeration EnumerationReference { get; set; }
    }
    public class IfcPropertyBoundedValue : IfcSimpleProperty
    {
        [A] public IfcValue UpperBoundValue { get; set; }
        [A] public IfcValue LowerBoundValue { get; set; }
        [A] public IfcUnit Unit { get; set; }
        [A] public IfcValue SetPointValue { get; set; }
    }
    public class IfcPropertyTableValue : IfcSimpleProperty
    {
        [A(Opt = true)] public ItemSet<IfcValue> DefiningValues { get; } = new ItemSet<IfcValue>();
        [A(Opt = true)] public ItemSet<IfcValue> DefinedValues { get; } = new ItemSet<IfcValue>();
        [A] public IfcText? Expression { get; set; }
        [A] public IfcUnit DefiningUnit { get; set; }
        [A] public IfcUnit DefinedUnit { get; set; }
        [A] public IfcCurveInterpolationEnum? CurveInterpolation { get; set; }
    }
    public class IfcPropertyReferenceValue : IfcSimpleProperty
    {
        [A] public IfcText? UsageName { get; set; }
        [A] public IfcObjectReferenceSelect PropertyReference { get; set; }
    }
    public class IfcPropertyListValue : IfcSimpleProperty
    {
        [A(Opt = true)] public ItemSet<IfcValue> ListValues { get; } = new ItemSet<IfcValue>();
        [A] public IfcUnit Unit { get; set; }
    }
    public class IfcPropertyEnumeration : IfcPropertyAbstraction
    {
        [A] public IfcLabel Name { get; set; }
        [A] public ItemSet<IfcValue> EnumerationValues { get; } = new ItemSet<IfcValue>();
        [A] public IfcUnit Unit { get; set; }
    }
}

namespace Xbim.Ifc4.QuantityResource
{
    public abstract class IfcPhysicalQuantity : StepEntity
    {
        [A] public IfcLabel Name { get; set; }
        [A] public IfcText? Description { get; set; }
    }
    public abstract class IfcPhysicalSimpleQuantity : IfcPhysicalQuantity { [A] public IfcNamedUnit Unit { get; set; } }
    public class IfcQuantityLength : IfcPhysicalSimpleQuantity
    {
        [A] public IfcLengthMeasure LengthValue { get; set; }
        [A] public IfcLabel? Formula { get; set; }
    }
    public class IfcQuantityCount : IfcPhysicalSimpleQuantity
    {
        [A] public IfcCountMeasure CountValue { get; set; }
        [A] public IfcLabel? Formula { get; set; }
    }
}

namespace Xbim.Ifc4.ExternalReferenceResource
{
    public abstract class IfcExternalReference : StepEntity, IfcObjectReferenceSelect
    {
        [A] public IfcURIReference? Location { get; set; }
        [A] public IfcIdentifier? Identification { get; set; }
        [A] public IfcLabel? Name { get; set; }
    }
    public class IfcDocumentReference : IfcExternalReference
    {
        [A] public IfcText? Description { get; set; }
        /// <summary>Not kept: written as $ (optional in IFC4).</summary>
        [A] public IPersistEntity ReferencedDocument => null;
    }
}

namespace Xbim.Ifc4.DateTimeResource
{
    public abstract class IfcTimeSeries : StepEntity, IfcObjectReferenceSelect
    {
        [A] public IfcLabel Name { get; set; }
        [A] public IfcText? Description { get; set; }
        [A] public IfcDateTime StartTime { get; set; }
        [A] public IfcDateTime EndTime { get; set; }
        [A] public IfcTimeSeriesDataTypeEnum TimeSeriesDataType { get; set; }
        [A] public IfcDataOriginEnum DataOrigin { get; set; }
        [A] public IfcLabel? UserDefinedDataOrigin { get; set; }
        [A] public IfcUnit Unit { get; set; }
    }
    public class IfcRegularTimeSeries : IfcTimeSeries
    {
        [A] public IfcTimeMeasure TimeStep { get; set; }
        [A] public ItemSet<IfcTimeSeriesValue> Values { get; } = new ItemSet<IfcTimeSeriesValue>();
    }
    public class IfcTimeSeriesValue : StepEntity { [A] public ItemSet<IfcValue> ListValues { get; } = new ItemSet<IfcValue>(); }
}

namespace Xbim.Ifc4.ActorResource
{
    public abstract class IfcAddress : StepEntity, IfcObjectReferenceSelect
    {
        [A] public IfcAddressTypeEnum? Purpose { get; set; }
        [A] public IfcText? Description { get; set; }
        [A] public IfcLabel? UserDefinedPurpose { get; set; }
    }
    public class IfcPostalAddress : IfcAddress
    {
        [A] public IfcLabel? InternalLocation { get; set; }
        [A(Opt = true)] public ItemSet<IfcLabel> AddressLines { get; } = new ItemSet<IfcLabel>();
        [A] public IfcLabel? PostalBox { get; set; }
        [A] public IfcLabel? Town { get; set; }
        [A] public IfcLabel? Region { get; set; }
        [A] public IfcLabel? PostalCode { get; set; }
        [A] public IfcLabel? Country { get; set; }
    }
    public class IfcTelecomAddress : IfcAddress
    {
        [A(Opt = true)] public ItemSet<IfcLabel> TelephoneNumbers { get; } = new ItemSet<IfcLabel>();
        [A(Opt = true)] public ItemSet<IfcLabel> FacsimileNumbers { get; } = new ItemSet<IfcLabel>();
        [A] public IfcLabel? PagerNumber { get; set; }
        [A(Opt = true)] public ItemSet<IfcLabel> ElectronicMailAddresses { get; } = new ItemSet<IfcLabel>();
        [A] public IfcURIReference? WWWHomePageURL { get; set; }
        [A(Opt = true)] public ItemSet<IfcURIReference> MessagingIDs { get; } = new ItemSet<IfcURIReference>();
    }
}
