using System.Collections.Generic;


namespace RalleTro.Tools
{
    public static partial class LIB_RB_TBL

    {
        /// <summary>
        /// Shared across the whole application; every reader and writer sees one list instance,
        /// initialized empty.
        /// </summary>
        public static List<DB_RB_TBL> DB_RB_TBLs = new List<DB_RB_TBL>();
    }
}
