/*
 * Holds one job's input-unit table: for each quantity, a display label and a numeric conversion
 * factor, plus a name, a job name and an update time. AssignUnits fills a table the caller passes
 * in, in two passes. A switch on the units code first writes a complete set of factors and labels.
 * A second switch then lets the force choice and the density flag overwrite parts of that set for
 * the five SI codes. CopyValuesfrom copies another table's settable properties through reflection,
 * and IsAvailable reads only NAME.
 */
using RalleTro.Extensions;
using System;
using System.Reflection;

namespace RalleTro.Tools
{
    /// <summary>
    /// Each quantity is a pair: a label string such as LENGTH and a double with the _CONVF suffix.
    /// The initializers give an English-labelled set with every factor at 1.0. That is not the set
    /// AssignUnits writes in its default case, which sets MOMENT_OUT_CONVF to 0.083333,
    /// WIND_LOAD_CONVF to 144.0 and TEMP_OFFSET_CONVF to 0.0. A freshly constructed table and one
    /// passed through AssignUnits with an unknown code therefore differ.
    /// </summary>
    public class INPUT_UNITS_TBL
    {
        public string JOBNAME { get; set; } = "";
        /// <summary>
        /// Has no initializer, so it holds default(DateTime) until a caller sets it. AssignUnits
        /// never writes it or JOBNAME; only CopyValuesfrom and direct assignment change them.
        /// </summary>
        public DateTime UPDATE_TIME { get; set; }
        /// <summary>
        /// Every NAME that AssignUnits writes is 17 characters wide with spaces on both sides, for
        /// example "  ENGLISH        ". None of them equals this default "English" or the "N/A"
        /// that IsAvailable tests for.
        /// </summary>
        public string NAME { get; set; } = "English";
        public string NOMAUTOCONV { get; set; } = "ON";
        public string LENGTH { get; set; } = "inches";
        public double LENGTH_CONVF { get; set; } = 1.0;
        public string FORCE { get; set; } = "pounds";
        public double FORCE_CONVF { get; set; } = 1.0;
        public string MASS_DYN { get; set; } = "pounds";
        public double MASS_DYN_CONVF { get; set; } = 1.0;
        public string MOMENT_IN { get; set; } = "inch-pounds";
        public double MOMENT_IN_CONVF { get; set; } = 1.0;
        public string MOMENT_OUT { get; set; } = "inch-pounds";
        public double MOMENT_OUT_CONVF { get; set; } = 1.0;
        public string STRESS { get; set; } = "lbs./sq.in.";
        public double STRESS_CONVF { get; set; } = 1.0;
        public string TEMP { get; set; } = "degrees F.";
        public double TEMP_CONVF { get; set; } = 1.0;
        /// <summary>
        /// The default label is three spaces while its factor defaults to 1.0. The Fahrenheit sets
        /// in AssignUnits pair this blank label with a factor of 0.0 instead.
        /// </summary>
        public string TEMP_OFFSET { get; set; } = "   ";
        public double TEMP_OFFSET_CONVF { get; set; } = 1.0;
        public string PRESSURE { get; set; } = "psig";
        public double PRESSURE_CONVF { get; set; } = 1.0;
        public string ELASTIC { get; set; } = "lbs./sq.in.";
        public double ELASTIC_CONVF { get; set; } = 1.0;
        public string PIPE_DENSITY { get; set; } = "lbs./cu.in.";
        public double PIPE_DENSITY_CONVF { get; set; } = 1.0;
        public string INSUL_DENSITY { get; set; } = "lbs./cu.in.";
        public double INSUL_DENSITY_CONVF { get; set; } = 1.0;
        public string FLUID_DENSITY { get; set; } = "lbs./cu.in.";
        public double FLUID_DENSITY_CONVF { get; set; } = 1.0;
        public string TRANS_STIFF { get; set; } = "lbs./in.";
        public double TRANS_STIFF_CONVF { get; set; } = 1.0;
        public string ROTAT_STIFF { get; set; } = "in.lb./deg.";
        public double ROTAT_STIFF_CONVF { get; set; } = 1.0;
        public string UNIFORM_LOAD { get; set; } = "lb./in.";
        public double UNIFORM_LOAD_CONVF { get; set; } = 1.0;
        public string G_LOAD { get; set; } = "g's";
        public double G_LOAD_CONVF { get; set; } = 1.0;
        public string WIND_LOAD { get; set; } = "lbs./sq.in.";
        public double WIND_LOAD_CONVF { get; set; } = 1.0;
        public string ELEVATION { get; set; } = "inches";
        public double ELEVATION_CONVF { get; set; } = 1.0;
        public string COMP_LEN { get; set; } = "inches";
        /// <summary>
        /// Backing field for COMP_LEN_CONVF. Outside its initializer it is written only through
        /// that property's setter, so the remap in the setter applies to every assignment,
        /// including copies made by CopyValuesfrom.
        /// </summary>
        private double cOMP_LEN_CONVF = 1.0;
        public string DIAMETER { get; set; } = "inches";
        public double DIAMETER_CONVF { get; set; } = 1.0;
        public string WALL_THK { get; set; } = "inches";
        public double WALL_THK_CONVF { get; set; } = 1.0;


        /// <summary>
        /// The setter compares with exact floating-point equality. Assigning exactly 0.025 stores
        /// 0.0254; any other value, such as 0.0250001 or 0.0254 itself, is stored unchanged. The
        /// getter returns the stored field.
        /// </summary>
        public double COMP_LEN_CONVF { get => cOMP_LEN_CONVF; set
            {
                if (value == 0.025)
                    cOMP_LEN_CONVF=0.0254;
                else cOMP_LEN_CONVF = value;
            }
        }



        /// <summary>
        /// True unless NAME is exactly "N/A", with case and spacing counting; a null NAME also
        /// gives true. Neither the initializer nor any AssignUnits case produces "N/A", so this
        /// becomes false only when a caller sets NAME that way or copies it from a table that has
        /// it.
        /// </summary>
        public bool IsAvailable => NAME != "N/A";

        /// <summary>
        /// Copies JOBNAME, UPDATE_TIME, every label and every factor from the argument onto this
        /// instance, in place. A null argument makes PropertyInfo.GetValue throw, because these are
        /// instance properties. COMP_LEN_CONVF goes through its setter, so a source value of 0.025
        /// arrives here as 0.0254.
        /// </summary>
        public void CopyValuesfrom(INPUT_UNITS_TBL iNPUT_UNITS_TBL)
        {
            // GetProperties() with no arguments returns the public properties. The private backing
            // field of COMP_LEN_CONVF is not among them and is reached only through that property.
            foreach (PropertyInfo pInfo in typeof(INPUT_UNITS_TBL).GetProperties())
            {
                // IsAvailable is the only bool property and it has no setter, so calling SetValue
                // on it would throw. Skipping bool-typed properties is what lets the loop finish.
                if (pInfo.PropertyType != typeof(bool))
                {
                    pInfo.SetValue(this, typeof(INPUT_UNITS_TBL).GetProperty(pInfo.Name)
                    .GetValue(iNPUT_UNITS_TBL));
                }
            }
        }

        /// <summary>
        /// Mutates the passed table and returns nothing; a null table throws at the first
        /// assignment. uNITS_CII picks the base set. pRJSPEC_UNIT_FORCE equal to "KG" switches
        /// forces and moments to Kgf for SI codes. cHKDENSITYUNITKGPERCUM goes through the ToBool
        /// extension to switch densities. c2_TARGET_VER is read only in the SI-KPA case. Example:
        /// ("SI-KPA", "KG", flag, t, 14) first gives t the precise SI-KPA factors, then overwrites
        /// FORCE_CONVF with 0.4536.
        /// </summary>
        public static void AssignUnits(string uNITS_CII, string pRJSPEC_UNIT_FORCE
            , string cHKDENSITYUNITKGPERCUM, INPUT_UNITS_TBL iNPUT_UNITS_TBL, double c2_TARGET_VER)
        {
            // Matching is exact and case-sensitive, so "si-kpa", "" or null fall to the default
            // English set. Every case writes all 22 factors, NAME, NOMAUTOCONV and all 22 labels.
            // The result therefore does not depend on the table's earlier contents, apart from
            // JOBNAME and UPDATE_TIME.
            switch (uNITS_CII)
            {
                case "SI-KPA":
                    // Versions below 14 get factors rounded to four or five significant digits,
                    // such as 4.448; 14 and above get longer ones, such as 4.448222. A NaN version
                    // compares false and takes the longer set.
                    if(c2_TARGET_VER < 14)
                    {
                        iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                        iNPUT_UNITS_TBL.FORCE_CONVF = 4.448;
                        iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4536;
                        iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.11298;
                        iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.11298;
                        iNPUT_UNITS_TBL.STRESS_CONVF = 6.8946;
                        iNPUT_UNITS_TBL.TEMP_CONVF = 0.5556;
                        iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                        iNPUT_UNITS_TBL.PRESSURE_CONVF = 6.8946;
                        iNPUT_UNITS_TBL.ELASTIC_CONVF = 6.8946;
                        iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 0.02768;
                        iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 0.02768;
                        iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF= 0.02768;
                        iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.7512;
                        iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.11298;
                        iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.7512;
                        iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                        iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 6.8946;
                        iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                        iNPUT_UNITS_TBL.COMP_LEN_CONVF = 25.4;
                        iNPUT_UNITS_TBL.DIAMETER_CONVF= 25.4;
                        iNPUT_UNITS_TBL.WALL_THK_CONVF= 25.4;
                    }
                    else
                    {
                        // These longer factors match the force, moment, stress, pressure and
                        // density factors that the SI-KPA-INCH case uses.
                        iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                        iNPUT_UNITS_TBL.FORCE_CONVF = 4.448222;
                        iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4535924;
                        iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.1129848;
                        iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.1129848;
                        iNPUT_UNITS_TBL.STRESS_CONVF = 6.894757;
                        iNPUT_UNITS_TBL.TEMP_CONVF = 0.5555555;
                        iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.77778;
                        iNPUT_UNITS_TBL.PRESSURE_CONVF = 6.894757;
                        iNPUT_UNITS_TBL.ELASTIC_CONVF = 6.894757;
                        iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 0.0276799;
                        iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 0.0276799;
                        iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 0.0276799;
                        iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.751269;
                        iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.1129848;
                        iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.751269;
                        iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                        iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 6.894757;
                        iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                        iNPUT_UNITS_TBL.COMP_LEN_CONVF = 25.4;
                        iNPUT_UNITS_TBL.DIAMETER_CONVF = 25.4;
                        iNPUT_UNITS_TBL.WALL_THK_CONVF = 25.4;
                    }

                    // The labels are shared by both version branches; only the factors depend on
                    // c2_TARGET_VER.
                    iNPUT_UNITS_TBL.NAME = "     SI (mm)     ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  mm.";
                    iNPUT_UNITS_TBL.FORCE = "   N.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  Kg.";
                    iNPUT_UNITS_TBL.MOMENT_IN = "   N.m. ";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "   N.m. ";
                    iNPUT_UNITS_TBL.STRESS = "     KPa    ";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                    iNPUT_UNITS_TBL.PRESSURE = "     KPa    ";
                    iNPUT_UNITS_TBL.ELASTIC = "     KPa    ";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  N./cm. ";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "   N.m./deg ";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  N./cm. ";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "     KPa    ";
                    iNPUT_UNITS_TBL.ELEVATION = "   m.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  mm.";
                    iNPUT_UNITS_TBL.DIAMETER = "  mm.";
                    iNPUT_UNITS_TBL.WALL_THK = "  mm.";
                    break;
                // Ignores the version. Length, diameter and wall thickness stay in inches with
                // factor 1.0, and elevation and COMP_LEN are labelled ft. Forces, moments,
                // stresses and densities take the longer SI factors.
                case "SI-KPA-INCH":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 4.448222;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4535924;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.1129848;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.1129848;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 6.894757;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 0.5555555;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.77778;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 6.894757;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 6.894757;
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 0.0276799;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 0.0276799;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 0.0276799;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.751269;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.1129848;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.751269;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 6.894757;
                    // Both this factor and COMP_LEN_CONVF are close to 1/12, matching the ft.
                    // labels paired with them below; they differ in their last digit.
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.08333;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 1.0;


                    iNPUT_UNITS_TBL.NAME = "     SI (in)     ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  in.";
                    iNPUT_UNITS_TBL.FORCE = "   N.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  Kg.";
                    iNPUT_UNITS_TBL.MOMENT_IN = "   N.m. ";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "   N.m. ";
                    iNPUT_UNITS_TBL.STRESS = "     KPa    ";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                    iNPUT_UNITS_TBL.PRESSURE = "     KPa    ";
                    iNPUT_UNITS_TBL.ELASTIC = "     KPa    ";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  N./cm. ";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "   N.m./deg ";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  N./cm. ";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "     KPa    ";
                    iNPUT_UNITS_TBL.ELEVATION = "  ft.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  ft.";
                    iNPUT_UNITS_TBL.DIAMETER = "  in.";
                    iNPUT_UNITS_TBL.WALL_THK = "  in.";

                    break;
                // Ignores the version and uses the rounded SI-KPA factors, except that stress,
                // pressure and elastic are a thousandth of them (6.8946 becomes 0.0068946) and are
                // labelled MPa. The wind-load factor stays 6.8946 with a KPa label.
                case "SI-MPA":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 4.448;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4536;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.11298;
                    // One thousandth of the 6.8946 used by the pre-14 SI-KPA set, paired with the
                    // MPa label written further down.
                    iNPUT_UNITS_TBL.STRESS_CONVF = 0.0068946;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 0.5556;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 0.0068946;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 0.0068946;
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 0.02768;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 0.02768;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 0.02768;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.7512;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.7512;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 6.8946;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 25.4;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 25.4;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 25.4;

                    iNPUT_UNITS_TBL.NAME = "  SI (MPa)       ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  mm.";
                    iNPUT_UNITS_TBL.FORCE = "   N.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  Kg.";
                    iNPUT_UNITS_TBL.MOMENT_IN = "   N.m. ";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "   N.m. ";
                    iNPUT_UNITS_TBL.STRESS = "  MPa       ";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                    iNPUT_UNITS_TBL.PRESSURE = "  MPa       ";
                    iNPUT_UNITS_TBL.ELASTIC = "  MPa       ";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg./cu.cm.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  N./cm. ";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "   N.m./deg ";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  N./cm. ";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  KPa       ";
                    iNPUT_UNITS_TBL.ELEVATION = "   m.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  mm.";
                    iNPUT_UNITS_TBL.DIAMETER = "  mm.";
                    iNPUT_UNITS_TBL.WALL_THK = "  mm.";

                    break;
                // Pressure gets 0.068946 with a bar label, while stress and elastic get 0.006895
                // with N/mm2. Densities are already 27680 with kg/cu.m. here, which is why the
                // later density-flag check leaves out this code.
                case "SI-BAR":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 4.448;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4536;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 0.006895;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 0.5556;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                    // Pressure has its own factor, about ten times STRESS_CONVF (0.068946 against
                    // 0.006895), because it is labelled bar rather than N/mm2.
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 0.068946;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 0.006895;
                    // 27680 is the 0.02768 used by the rounded SI sets times 1,000,000, paired
                    // with kg/cu.m. instead of kg./cu.cm.
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 27680;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 27680;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 27680;
                    // One tenth of the 1.7512 used by the N./cm. sets, paired with an N/mm label;
                    // UNIFORM_LOAD_CONVF follows the same rule.
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 0.17512;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 0.17512;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 6894.7568;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                    // Passes through the COMP_LEN_CONVF setter unchanged, since only exactly 0.025
                    // is remapped. It pairs with an m label, unlike the 25.4 with mm in most SI
                    // sets.
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 0.0254;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 25.4;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 25.4;

                    iNPUT_UNITS_TBL.NAME = "  SI-Bar         ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  mm ";
                    iNPUT_UNITS_TBL.FORCE = "  N  ";
                    iNPUT_UNITS_TBL.MASS_DYN = "  kg ";
                    iNPUT_UNITS_TBL.MOMENT_IN = "  N.m   ";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "  N.m   ";
                    iNPUT_UNITS_TBL.STRESS = "  N/mm2     ";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    // Unlike SI-KPA and SI-MPA, the temperature-offset label here is "  C" rather
                    // than blank.
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "  C";
                    iNPUT_UNITS_TBL.PRESSURE = "  bar       ";
                    iNPUT_UNITS_TBL.ELASTIC = "  N/mm2     ";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  N/mm   ";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "  N.m./deg  ";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  N/mm   ";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  N/m2      ";
                    iNPUT_UNITS_TBL.ELEVATION = "  m  ";
                    iNPUT_UNITS_TBL.COMP_LEN = "  m  ";
                    iNPUT_UNITS_TBL.DIAMETER = "  mm ";
                    iNPUT_UNITS_TBL.WALL_THK = "  mm ";

                    break;
                // Stress, pressure, elastic and wind load share 0.07031 with Kgf./sq.cm labels.
                // Densities and stiffnesses match SI-BAR. Force stays in N unless the "KG"
                // override in the second switch applies.
                case "SI-KG":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 4.448;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 0.4536;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 0.07031;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 0.5556;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 0.07031;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 0.07031;
                    // Already in kg/cu.m., so SI-KG, like SI-BAR, is excluded from the
                    // density-flag override below.
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 27680;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 27680;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 27680;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 0.17512;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.11298;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 0.17512;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 0.07031;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 25.4;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 25.4;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 25.4;

                    iNPUT_UNITS_TBL.NAME = "     SI (KG)     ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  mm.";
                    iNPUT_UNITS_TBL.FORCE = "  N. ";
                    iNPUT_UNITS_TBL.MASS_DYN = "  kg.";
                    iNPUT_UNITS_TBL.MOMENT_IN = "  N.m.  ";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "  N.m.  ";
                    iNPUT_UNITS_TBL.STRESS = "  Kgf./sq.cm";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "  C";
                    iNPUT_UNITS_TBL.PRESSURE = "  Kgf./sq.cm";
                    iNPUT_UNITS_TBL.ELASTIC = "  Kgf./sq.cm";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg/cu.m.  ";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  N./mm. ";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "  N.m./deg ";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  N./mm. ";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  Kgf./sq.cm";
                    iNPUT_UNITS_TBL.ELEVATION = "  m. ";
                    iNPUT_UNITS_TBL.COMP_LEN = "  mm.";
                    iNPUT_UNITS_TBL.DIAMETER = "  mm.";
                    iNPUT_UNITS_TBL.WALL_THK = "  mm.";

                    break;
                // Keeps English force, moment, stress, density and Fahrenheit factors (1.0) but
                // puts every length-type quantity in mm with 25.4. Elevation is also 25.4 with an
                // mm label here, while the SI codes use 0.0254 with m. The second switch does not
                // touch this code.
                case "MIXED-1":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 25.4;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 1.0;
                    // 0.083333 is close to 1/12 and pairs with the ft.lb. output-moment label,
                    // while the input moment keeps in.lb. at 1.0. The same split appears in
                    // ENGLISH-C and the default set.
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = 0.0;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 1.0;
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    // 144.0 is 12 × 12, paired with the lb./sq.ft. wind-load label in all three
                    // English-force sets.
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 144.0;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 25.4;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 25.4;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 25.4;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 25.4;

                    iNPUT_UNITS_TBL.NAME = "  MIXED-1        ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  mm.";
                    iNPUT_UNITS_TBL.FORCE = "  lb.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  lbm";
                    iNPUT_UNITS_TBL.MOMENT_IN = "  in.lb.";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "  ft.lb.";
                    iNPUT_UNITS_TBL.STRESS = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.TEMP = "  F";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                    iNPUT_UNITS_TBL.PRESSURE = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.ELASTIC = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  lb./in.";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "  in.lb./deg";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  lb./in.";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  lb./sq.ft.";
                    iNPUT_UNITS_TBL.ELEVATION = "  mm.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  mm.";
                    iNPUT_UNITS_TBL.DIAMETER = "  mm.";
                    iNPUT_UNITS_TBL.WALL_THK = "  mm.";

                    break;
                // Identical to the default set except that the temperature factors are 0.5556 and
                // -17.7778 and the TEMP and TEMP_OFFSET labels are C. Not affected by the second
                // switch.
                case "ENGLISH-C":
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 0.5556;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 1.0;
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 144.0;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.08333;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 1.0;


                    iNPUT_UNITS_TBL.NAME = "  ENGLISH-C      ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  in.";
                    iNPUT_UNITS_TBL.FORCE = "  lb.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  lbm";
                    iNPUT_UNITS_TBL.MOMENT_IN = "  in.lb.";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "  ft.lb.";
                    iNPUT_UNITS_TBL.STRESS = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.TEMP = "  C";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "  C";
                    iNPUT_UNITS_TBL.PRESSURE = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.ELASTIC = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  lb./in.";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "  in.lb./deg";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  lb./in.";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  lb./sq.ft.";
                    iNPUT_UNITS_TBL.ELEVATION = "  ft.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  ft.";
                    iNPUT_UNITS_TBL.DIAMETER = "  in.";
                    iNPUT_UNITS_TBL.WALL_THK = "  in.";

                    break;
                // Reached by any code not listed above, including null and the empty string, so an
                // unrecognised code silently gives an English table rather than an error.
                default:
                    iNPUT_UNITS_TBL.LENGTH_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FORCE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MASS_DYN_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 1.0;
                    iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.STRESS_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TEMP_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TEMP_OFFSET_CONVF = 0.0;
                    iNPUT_UNITS_TBL.PRESSURE_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ELASTIC_CONVF = 1.0;
                    iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 1.0;
                    iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 1.0;
                    iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.G_LOAD_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WIND_LOAD_CONVF = 144.0;
                    iNPUT_UNITS_TBL.ELEVATION_CONVF = 0.08333;
                    iNPUT_UNITS_TBL.COMP_LEN_CONVF = 0.083333;
                    iNPUT_UNITS_TBL.DIAMETER_CONVF = 1.0;
                    iNPUT_UNITS_TBL.WALL_THK_CONVF = 1.0;

                    // The padded "  ENGLISH        " differs from the unpadded "English"
                    // initializer, so NAME alone cannot tell a fresh table from one assigned the
                    // default set.
                    iNPUT_UNITS_TBL.NAME = "  ENGLISH        ";
                    iNPUT_UNITS_TBL.NOMAUTOCONV = "  ON ";
                    iNPUT_UNITS_TBL.LENGTH = "  in.";
                    iNPUT_UNITS_TBL.FORCE = "  lb.";
                    iNPUT_UNITS_TBL.MASS_DYN = "  lbm";
                    iNPUT_UNITS_TBL.MOMENT_IN = "  in.lb.";
                    iNPUT_UNITS_TBL.MOMENT_OUT = "  ft.lb.";
                    iNPUT_UNITS_TBL.STRESS = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.TEMP = "  F";
                    iNPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                    iNPUT_UNITS_TBL.PRESSURE = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.ELASTIC = "  lb./sq.in.";
                    iNPUT_UNITS_TBL.PIPE_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.INSUL_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.FLUID_DENSITY = "  lb./cu.in.";
                    iNPUT_UNITS_TBL.TRANS_STIFF = "  lb./in.";
                    iNPUT_UNITS_TBL.ROTAT_STIFF = "  in.lb./deg";
                    iNPUT_UNITS_TBL.UNIFORM_LOAD = "  lb./in.";
                    iNPUT_UNITS_TBL.G_LOAD = "  g's";
                    iNPUT_UNITS_TBL.WIND_LOAD = "  lb./sq.ft.";
                    iNPUT_UNITS_TBL.ELEVATION = "  ft.";
                    iNPUT_UNITS_TBL.COMP_LEN = "  ft.";
                    iNPUT_UNITS_TBL.DIAMETER = "  in.";
                    iNPUT_UNITS_TBL.WALL_THK = "  in.";

                    break;
            }

            // Must run after the first switch because it overwrites values that switch wrote. Only
            // the five SI codes are matched; MIXED-1, ENGLISH-C and the default keep their
            // first-pass values.
            switch(uNITS_CII)
            {
                case "SI-KPA":
                case "SI-MPA":
                case "SI-KG":
                case "SI-BAR":
                case "SI-KPA-INCH":
                    // Exact, case-sensitive match: "kg" or null takes the else branch and leaves
                    // the newton-based values from the first pass.
                    if (pRJSPEC_UNIT_FORCE == "KG")
                    {
                        // Sets 0.4536 whatever the code or version, replacing for example the
                        // 4.448222 the SI-KPA case writes for version 14 and above.
                        iNPUT_UNITS_TBL.FORCE_CONVF = 0.4536;
                        // 0.4536 × 0.0254 = 0.01152144; the long literal is that product as a
                        // double. It pairs with the Kgf.m labels, and ROTAT_STIFF_CONVF gets the
                        // same value.
                        iNPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.011521439999999999;
                        iNPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.011521439999999999;
                        iNPUT_UNITS_TBL.FORCE = "  Kgf";
                        iNPUT_UNITS_TBL.MOMENT_IN = "  Kgf.m ";
                        iNPUT_UNITS_TBL.MOMENT_OUT = "  Kgf.m ";
                        // 0.4536 / 0.0254 = 17.858267716535433, paired with Kgf/m. For SI-BAR and
                        // SI-KG this replaces their 0.17512 N/mm value, and UNIFORM_LOAD_CONVF
                        // gets the same number.
                        iNPUT_UNITS_TBL.TRANS_STIFF_CONVF = 17.858267716535433;
                        iNPUT_UNITS_TBL.ROTAT_STIFF_CONVF = 0.011521439999999999;
                        iNPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = 17.858267716535433;
                        iNPUT_UNITS_TBL.TRANS_STIFF = "  Kgf/m ";
                        iNPUT_UNITS_TBL.ROTAT_STIFF = "  Kgf.m/deg ";
                        iNPUT_UNITS_TBL.UNIFORM_LOAD = "  Kgf/m ";
                    }
                    else
                    {
                        pRJSPEC_UNIT_FORCE = "N";
                    }

                    // Applies only to SI-KPA, SI-MPA and SI-KPA-INCH. Because && short-circuits,
                    // ToBool is not called at all for SI-BAR and SI-KG, which already have 27680
                    // with kg/cu.m.
                    if((uNITS_CII == "SI-KPA" || uNITS_CII == "SI-MPA" 
                        || uNITS_CII == "SI-KPA-INCH") &&
                        cHKDENSITYUNITKGPERCUM.ToBool())
                    {
                        // Overwrites the 0.02768 or 0.0276799 from the first pass with 27680
                        // whatever the version, so for version 14 and above the density factor is
                        // no longer the longer-digit value times 1,000,000.
                        iNPUT_UNITS_TBL.PIPE_DENSITY_CONVF = 27680;
                        iNPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 27680;
                        iNPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 27680;
                        iNPUT_UNITS_TBL.PIPE_DENSITY = "  kg/cu.m.  ";
                        iNPUT_UNITS_TBL.INSUL_DENSITY = "  kg/cu.m.  ";
                        iNPUT_UNITS_TBL.FLUID_DENSITY = "  kg/cu.m.  ";
                    }

                    break;
            }
        }

    }
}
