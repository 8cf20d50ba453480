/*
 * Enumerations for steel beams and 3D loads: whether a beam is in both models or only STAAD or
 * CAD, its role, and how a load's location and value were set.
 */
namespace RalleTro.Steel
{
    public enum BeamStatuses
    {
        Normal,
        STAADOnly,
        CADOnly,
    }

    public enum BeamTypes
    {
        Column,
        LongiBeam,
        TransBeam,
        Bracing,
        TBD,
    }

    public enum SteelLoad3DLocationStatuses
    {
        AutoLocated,
        PerSTAAD,
        ManualLocated,
        NoBeam,
    }

    public enum SteelLoad3DValueStatuses
    {
        Same,
        UpdatedPerNew,
        UpdatedPerBiggerExsitingAndNew,
        UpdatedManually,
        BrandNew,
        Existing,
        Invalidated,
    }
}
