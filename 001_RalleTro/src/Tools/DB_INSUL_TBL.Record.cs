/*
 * Pairs a material name with a density; density defaults to 0.
 */
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class DB_INSUL_TBL
    {
        /// <summary>
        /// No initializer, so this starts null.
        /// </summary>
        public string INSUL_MATL;
        public double INSUL_DENS = 0;
    }
}
