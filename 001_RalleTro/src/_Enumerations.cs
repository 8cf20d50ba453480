/*
 * Enumerations naming a change's kind and the source of a module's data.
 */
namespace RalleTro
{
    public enum ChangeTypes
    {
        AddedOrChanged,
        Deleted,
        Updated,
    }

    public enum ModuleOrigins
    {
        PerSteelTable,
        PerModuleTable,
        PerSTAAD,
        PerTemporaryUse,
        TBD,
    }
}
