/*
 * Holds a fixed list of insulation materials with densities and matches a given density to the
 * nearest of them. Read fills the list it is given only once. GetInsulMatl always searches the
 * static DB_INSUL_TBLs list after dividing by the static Convf_InsulD factor, so both must be set
 * up before a match is requested.
 */
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public static class LIB_INSUL_TBL
    {
        public static List<DB_INSUL_TBL> DB_INSUL_TBLs = new List<DB_INSUL_TBL>();
        /// <summary>
        /// Zero means no factor is set; GetInsulMatl then returns "NS" without searching.
        /// </summary>
        public static double Convf_InsulD = 0;

        public static void Read(List<DB_INSUL_TBL> dB_INSUL_TBLs)
        {
            if (dB_INSUL_TBLs.Count > 0) return;

            dB_INSUL_TBLs.Add(new DB_INSUL_TBL(){INSUL_MATL = "Amosite Asbestos", INSUL_DENS = 0.009259393063583815}); 
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL(){INSUL_MATL = "Calcium Silicate", INSUL_DENS = 0.006654624277456647}); 
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Careytemp", INSUL_DENS = 0.00578757225433526 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Fiberglass (Owen/Corning)", INSUL_DENS = 0.0040498554913294795 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Foam-Glass/Cellular Glass", INSUL_DENS = 0.00463150289017341 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "High Temp", INSUL_DENS = 0.013890895953757226 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Kaylo 10 (TM)", INSUL_DENS = 0.007232658959537572 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Mineral Wool", INSUL_DENS = 0.004920520231213872 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Perlite / Celo-Temp 1500", INSUL_DENS = 0.007521676300578034 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Polyurethane", INSUL_DENS = 0.0012716763005780347 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Styrofoam", INSUL_DENS = 0.0010404624277456649 });
            dB_INSUL_TBLs.Add(new DB_INSUL_TBL() { INSUL_MATL = "Super X", INSUL_DENS = 0.01446893063583815 });
        }

        public static string GetInsulMatl(double density)
        {
            double density_su;
            if (Convf_InsulD == 0) return "NS";
            density_su = density / Convf_InsulD;
            // Ranks rows by Abs() of the density gap divided by density_su and keeps the closest;
            // First() needs at least one row. With Convf_InsulD 1 and density 0.0041, Fiberglass
            // (Owen/Corning) is nearest at about 1.2 percent, under the 5 percent limit below, so
            // its name is returned.
            DB_INSUL_TBL oInsulMatl = DB_INSUL_TBLs.OrderBy(r => (r.INSUL_DENS - density_su).Abs() / density_su).First();
            if ((oInsulMatl.INSUL_DENS - density_su).Abs() / density_su < 0.05)
            {
                return oInsulMatl.INSUL_MATL;
            }
            else
            {
                return "NS";
            }
        }
    }
}
