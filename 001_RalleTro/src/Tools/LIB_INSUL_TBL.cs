/*
 * Keeps a built-in list of insulation materials with their densities and finds the material whose
 * density matches a given one. Read fills a passed list with twelve entries, but only when that
 * list is empty. GetInsulMatl searches the static DB_INSUL_TBLs, so that list must already hold
 * entries, and Convf_InsulD must be set to a non-zero factor first or the answer is "NS".
 */
using RalleTro.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public static class LIB_INSUL_TBL
    {
        public static List<DB_INSUL_TBL> DB_INSUL_TBLs = new List<DB_INSUL_TBL>();
        /// <summary>
        /// Divides an incoming density into the units of INSUL_DENS; 0 means not set.
        /// </summary>
        public static double Convf_InsulD = 0;


        public static void Read(List<DB_INSUL_TBL> dB_INSUL_TBLs)
        {
            //for a new project, no data should have been read yet
            if (dB_INSUL_TBLs.Count > 0) return;

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Amosite Asbestos",
                INSUL_DENS = 0.009259393063583815,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Calcium Silicate",
                INSUL_DENS = 0.006654624277456647,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Careytemp",
                INSUL_DENS = 0.00578757225433526,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Fiberglass (Owen/Corning)",
                INSUL_DENS = 0.0040498554913294795,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Foam-Glass/Cellular Glass",
                INSUL_DENS = 0.00463150289017341,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "High Temp",
                INSUL_DENS = 0.013890895953757226,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Kaylo 10 (TM)",
                INSUL_DENS = 0.007232658959537572,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Mineral Wool",
                INSUL_DENS = 0.004920520231213872,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Perlite / Celo-Temp 1500",
                INSUL_DENS = 0.007521676300578034,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Polyurethane",
                INSUL_DENS = 0.0012716763005780347,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Styrofoam",
                INSUL_DENS = 0.0010404624277456649,
            });

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL()
            {
                INSUL_MATL = "Super X",
                INSUL_DENS = 0.01446893063583815,
            });
        }

        public static string GetInsulMatl(double density)
        {
            if (Convf_InsulD == 0) return "NS";

            double density_su = density / Convf_InsulD;

            // Entries are ranked by relative difference from density_su, and First throws if
            // DB_INSUL_TBLs is empty. Example: with Convf_InsulD 1 and density 0.0065, Calcium
            // Silicate at 0.006654... differs by about 2.4%. A density of 0 makes every ratio
            // infinite, so the check below fails.
            DB_INSUL_TBL nearest = DB_INSUL_TBLs
                .OrderBy(r => (r.INSUL_DENS - density_su).Abs() / density_su).First();

            // A match needs less than 5% relative difference, so the 2.4% case returns "Calcium
            // Silicate"; anything farther gives "NS".
            if ((nearest.INSUL_DENS - density_su).Abs() / density_su < 0.05)
                return nearest.INSUL_MATL;

            return "NS";
        }

    }
}
