namespace RalleTro
{
    /// <summary>
    /// Type codes that ModelComparison matches in restraint and segment tables.
    /// </summary>
    public static class Basics
    {
        /// <summary>
        /// CAESAR II restraint type numbers (as CII_REST_TBL.STR_REST_TYPE names them) under the
        /// roles the support conversion gives them: GUIDE is the X restraint (2), LINESTOP the Z
        /// restraint (4), LINESTOP_BOTH the guide (8, GUI), LINESTOP_TOTAL the line stop (9, LIM);
        /// the one-way pairs +X (13) / -X (16) and +Z (15) / -Z (18) merge into X and Z.
        /// </summary>
        public enum ENUM_SUPPORT_TYPES
        {
            GUIDE = 2,
            LINESTOP = 4,
            LINESTOP_BOTH = 8,
            LINESTOP_TOTAL = 9,
            LOAD_VESSEL = 13,
            VESSEL_LINESTOP_TOTAL = 15,
            GUIDE_ASTRICTED = 16,
            LINESTOP_ASTRICTED = 18,
        }

        /// <summary>
        /// REF_SEGM_TBL.SEGM_HEADERTYPE numbers of the non-piping segments.
        /// </summary>
        public enum ENUM_SEGMENT_TYPES_TBL
        {
            TUBING = 9,
            DUCTING = 10,
            CABLE_TRAY = 11,
            STEEL_STRUCTURE_RECTANGULAR = 19,
            STEEL_STRUCTURE_ROUND = 20,
            WIND_TUNNEL = 21,
        }
    }
}
