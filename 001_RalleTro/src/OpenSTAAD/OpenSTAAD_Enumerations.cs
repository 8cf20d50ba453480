namespace RalleTro.OpenSTAAD
{
    /// <summary>
    /// Design Standard by Member that is used in OpenSTAAD
    /// </summary>
    public enum MemberStandards
    {
        /// <summary>
        /// An unset MemberStandards value reads as American, not TBD, because American is the first
        /// member.
        /// </summary>
        American,
        Canadian,
        Korean,
        Custom,
        TBD,
    }

    /// <summary>
    /// NONE is last, so an unset STAADLoadTypes value is R3_PEY, not NONE.
    /// </summary>
    public enum STAADLoadTypes
    {
        R3_PEY,
        R4_POY,
        L5_PT,
        L6_PF,
        L7_PA,
        L8_LU,
        L14_WXP,
        L16_WZP,
        NONE,
    }
}
