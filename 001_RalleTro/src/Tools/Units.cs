/*
 * Turns free-text unit labels into unit enums and gives scale factors between units of length,
 * force, moment, pressure, stress and temperature, plus a formatter for inches in sixteenths. Each
 * Factor method returns how many of a unit make one base unit (inch, lbf, lbf-ft, psi, degree F).
 * Each ConvertF method divides the target factor by the source factor, so a value times the result
 * is in the target unit. The label parsers fall back to the base unit when nothing matches.
 */
using RalleTro.Extensions;
using System;
using System.Linq;

namespace RalleTro.Tools
{
    public static class Units
    {
        /// <summary>
        /// Compares the trimmed label exactly and case-sensitively against a few spellings, so
        /// "n/mm" falls through to lbf/in with lConv_SR set to 1. lConv_SR is assigned on every
        /// path, and the enum comes back boxed as Enum.
        /// </summary>
        public static Enum GetUnitN_SR(string st1, ref double lConv_SR)
        {
            st1 = st1.Trim();
            SpringUnits sUnit;
            if (st1 == "N/mm" || st1 == "N./mm.")
            {
                lConv_SR = 0.17512684682913388;
                sUnit = SpringUnits.N_Per_mm_1;
            } else if (st1 == "kg/mm" || st1 == "kg./mm." || st1 == "kgf/mm" || st1 == "kgf./mm.")
            {
                lConv_SR = 0.01785796850393701;
                sUnit = SpringUnits.kgf_Per_mm_2;
            } else if (st1 == "N/cm" || st1 == "N./cm" || st1 == "N/cm." || st1 == "N./cm.")
            {
                lConv_SR = 1.7512684682913386;
                sUnit = SpringUnits.N_Per_cm_3;
            } else
            {
                lConv_SR = 1;
                sUnit = SpringUnits.lbf_Per_in_0;
            }
            return sUnit;
        }
        /// <summary>
        /// Uses the same exact, case-sensitive matching as GetUnitN_SR. It has no kip spelling, so
        /// "kip" lands on lbf with factor 1, and its constants are kept apart from ForceFactor's.
        /// </summary>
        public static Enum GetUnitN_F(string st1, ref double lConv_F)
        {
            ForceUnits fUnit = ForceUnits.lbf_0;
            st1 = st1.Trim();
            if (st1 == "N" || st1 == "N.")
            {
                fUnit = ForceUnits.N_1;
                lConv_F = 4.44822190946;
            } else if (st1 == "kg" || st1 == "kg." || st1 == "kgf" || st1 == "kgf.")
            {
                fUnit = ForceUnits.kgf_2;
                lConv_F = 0.4535924;
            } else if (st1 == "kN" || st1 == "kN.")
            {
                fUnit = ForceUnits.kN_3;
                lConv_F = 0.00444822190946;
            } else
            {
                fUnit = ForceUnits.lbf_0;
                lConv_F = 1;
            }
            return fUnit;
        }
        /// <summary>
        /// Formats decimal inches as the whole part and the nearest sixteenth joined by a dot. For
        /// 2.3 the remainder is about 0.3, which misses the 1/4 band (0.05 away) and hits 5/16
        /// (0.0125 away), giving 2.5/16".
        /// </summary>
        public static string ShowInch(double inVal)
        {            
            string s1 = "";
            string s2 = "";
            string s3 = "";
            double dVal = 0;
            double v2 = 0;
            int v1=0;
            string s4 = "";
            // The sign is held in s3 and only the magnitude is split, so -1.5 becomes -1.1/2".
            if (inVal < 0)
            {
                s3 = "-";
                dVal = inVal * -1;
            }
            else if (inVal > 0)
            {
                dVal = inVal;
            }
            else if (inVal == 0)
            {
                s4 = "0\"";
                return s4;
            }
            // Truncation gives the whole part, and the fraction is what remains after subtracting
            // it.
            v1 =(int)dVal;
            s1 = v1.ToString();
            v2 = dVal - double.Parse(s1);
            // Each band is 1/32 either side of a sixteenth and neighbouring bands touch, so a
            // remainder of exactly 3/32 takes the first match, 1/16. A remainder under 1/32
            // matches nothing and prints as a whole number.
            if (v2 < 0)
            {
                s2 = "";
            }
            else if (Math.Abs(v2 - 0.0625) <= 0.03125)
            {
                s2 = "1/16";
            }
            else if (Math.Abs(v2 - 0.125) <= 0.03125)
            {
                s2 = "1/8";
            }
            else if (Math.Abs(v2 - 0.1875) <= 0.03125)
            {
                s2 = "3/16";
            }
            else if (Math.Abs(v2 - 0.25) <= 0.03125)
            {
                s2 = "1/4";
            }
            else if (Math.Abs(v2 - 0.3125) <= 0.03125)
            {
                s2 = "5/16";
            }
            else if (Math.Abs(v2 - 0.375) <= 0.03125)
            {
                s2 = "3/8";
            }
            else if (Math.Abs(v2 - 0.4375) <= 0.03125)
            {
                s2 = "7/16";
            }
            else if (Math.Abs(v2 - 0.5) <= 0.03125)
            {
                s2 = "1/2";
            }
            else if (Math.Abs(v2 - 0.5625) <= 0.03125)
            {
                s2 = "9/16";
            }
            else if (Math.Abs(v2 - 0.625) <= 0.03125)
            {
                s2 = "5/8";
            }
            else if (Math.Abs(v2 - 0.6875) <= 0.03125)
            {
                s2 = "11/16";
            }
            else if (Math.Abs(v2 - 0.75) <= 0.03125)
            {
                s2 = "3/4";
            }
            else if (Math.Abs(v2 - 0.8125) <= 0.03125)
            {
                s2 = "13/16";
            }
            else if (Math.Abs(v2 - 0.875) <= 0.03125)
            {
                s2 = "7/8";
            }
            else if (Math.Abs(v2 - 0.9375) <= 0.03125)
            {
                s2 = "15/16";
            }
            else if (v2 > 0.96875)
            {
                s1 = (double.Parse(s1) + 1).ToString();
                s2 =  "";
            }


            if (s2 != "")
            {
                s4 = s3 + s1 + "." + s2 + "\"";
            }
            else if (s2 == "")
            {
                // With no fraction and a zero whole part the sign is dropped, so -0.01 prints as
                // 0". A fraction with a zero whole part keeps the leading 0, so 0.25 gives 0.1/4".
                if (s1 == "0" && s2 == "")
                {
                    s4 = "0\"";
                }
                else
                {
                    s4 = s3 + s1 + "\"";
                }
            }

            return s4;
        }
        /// <summary>
        /// Compares case-insensitively against one label. Any other text, including other spellings
        /// of the same unit, gives kg per cubic metre.
        /// </summary>
        public static Unit_Ds GetDensityUnit(string unit_D)
        {
            if (unit_D.ToUpper() == "lb/cu.inch".ToUpper())
                return Unit_Ds.lb_cu_inch;
            else
                return Unit_Ds.kg_cu_m;
        }

        public static double GetLengthConvertF(Unit_Ls lengthUnits_From, Unit_Ls lengthUnits_To)
        {
            if (lengthUnits_From == lengthUnits_To)
                return 1;
            else
            {
                // For example, mm to m is 0.0254 / 25.4 = 0.001.
                return LengthFactor(lengthUnits_To) / LengthFactor(lengthUnits_From);
            }
        }
        public static ForceUnits GetForceUnit(string unit_F)
        {
            unit_F = unit_F.ToUpper();
            // The tests run in order on the upper-cased label: a leading N means newtons, then KG,
            // KN and KIP, and anything else is lbf. "kN" reaches the KN test because it starts
            // with K.
            if (unit_F.StartsWith("N"))
                return ForceUnits.N_1;
            else if (unit_F.Contains("KG"))
                return ForceUnits.kgf_2;
            else if (unit_F.Contains("KN"))
                return ForceUnits.kN_3;
            else if (unit_F.Contains("KIP"))
                return ForceUnits.kip_4;
            else
                return ForceUnits.lbf_0;
        }
        public static double GetForceConvertF(ForceUnits forceUnits_From, ForceUnits forceUnits_To)
        {
            if (forceUnits_From == forceUnits_To)
                return 1;
            else
            {
                return ForceFactor(forceUnits_To) / ForceFactor(forceUnits_From);
            }
        }
        public static MomentUnits GetMomentUnit(string unit_M)
        {
            unit_M = unit_M.ToUpper();
            // The first three tests reject labels containing MM so that N-mm is not read as N-m,
            // and N-MM then matches the fifth test. KN-MM matches none and falls back to lbf-ft,
            // as does FT-LB because it has no IN.
            if (unit_M.StartsWith("N") && unit_M.Contains("M") && !unit_M.Contains("MM"))
                return MomentUnits.N_m_1;
            else if (unit_M.Contains("KG") && unit_M.Contains("M") && !unit_M.Contains("MM"))
                return MomentUnits.kgf_m_2;
            else if (unit_M.Contains("KN") && unit_M.Contains("M") && !unit_M.Contains("MM"))
                return MomentUnits.kN_m_3;
            else if (unit_M.Contains("LB") && unit_M.Contains("IN"))
                return MomentUnits.lbf_in_4;
            else if (unit_M.StartsWith("N") && unit_M.Contains("MM"))
                return MomentUnits.N_mm_5;
            else
                return MomentUnits.lbf_ft_0;
        }
        public static double GetMomentConvertF(MomentUnits momentUnits_From, MomentUnits momentUnits_To)
        {
            if (momentUnits_From == momentUnits_To)
                return 1;
            else
            {
                return MomentFactor(momentUnits_To) / MomentFactor(momentUnits_From);
            }
        }

        public static PressureUnits GetPressureUnit(string unit_P)
        {
            unit_P = unit_P.ToUpper();
            // KPA is tested before MPA. A label that starts with N and contains SQ and MM is read
            // as MPa, and anything else is psi.
            if (unit_P.Contains("KPA"))
                return PressureUnits.kPa_1;
            else if (unit_P.Contains("KG"))
                return PressureUnits.KG_2;
            else if (unit_P.Contains("BAR"))
                return PressureUnits.bar_3;
            else if (unit_P.Contains("MPA"))
                return PressureUnits.MPa_4;
            else if (unit_P.StartsWith("N") && unit_P.Contains("SQ") && unit_P.Contains("MM"))
                return PressureUnits.MPa_4;
            else
                return PressureUnits.psi_0;
        }
        public static double GetPressureConvertF(PressureUnits pressureUnits_From, PressureUnits pressureUnits_To)
        {
            if (pressureUnits_From == pressureUnits_To)
                return 1;
            else
            {
                return PressureFactor(pressureUnits_To) / PressureFactor(pressureUnits_From);
            }
        }

        public static StressUnits GetStressUnit(string unit_ST)
        {
            unit_ST = unit_ST.ToUpper();
            // Follows the same rules and order as GetPressureUnit, returning the StressUnits
            // counterpart.
            if (unit_ST.Contains("KPA"))
                return StressUnits.kPa_1;
            else if (unit_ST.Contains("KG"))
                return StressUnits.KG_2;
            else if (unit_ST.Contains("BAR"))
                return StressUnits.bar_3;
            else if (unit_ST.Contains("MPA"))
                return StressUnits.MPa_4;
            else if (unit_ST.StartsWith("N") && unit_ST.Contains("SQ") && unit_ST.Contains("MM"))
                return StressUnits.MPa_4;
            else
                return StressUnits.psi_0;
        }
        public static double GetStressConvertF(StressUnits stressUnits_From, StressUnits stressUnits_To)
        {
            if (stressUnits_From == stressUnits_To)
                return 1;
            else
            {
                return StressFactor(stressUnits_To) / StressFactor(stressUnits_From);
            }
        }
        public static TemperatureUnits GetTemperatureUnit(string unit_T)
        {
            unit_T = unit_T.ToUpper();
            // Any label containing C counts as Celsius, and everything else is Fahrenheit.
            if (unit_T.Contains("C"))
                return TemperatureUnits.C_1;
            else
                return TemperatureUnits.F_0;
        }

        public static double GetTemperatureConvertF(TemperatureUnits temperatureUnits_From, TemperatureUnits temperatureUnits_To)
        {
            if (temperatureUnits_From == temperatureUnits_To)
                return 1;
            else
            {
                // The result is a pure ratio with no offset: F to C gives 0.5555555555555556, and
                // C to F gives about 1.8.
                return TemperatureFactor(temperatureUnits_To) / TemperatureFactor(temperatureUnits_From);
            }
        }
        /// <summary>
        /// Returns units per inch: 25.4 mm, 0.0254 m or 1/12 ft. Unlisted values are treated like
        /// inch.
        /// </summary>
        internal static double LengthFactor(Unit_Ls unit)
        {
            switch (unit)
            { 
                case Unit_Ls.mm:
                    return 25.4;
                case Unit_Ls.m:
                    return 0.0254;
                case Unit_Ls.ft:
                    return 0.08333333333333333;
                case Unit_Ls.inch:
                    return 1;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Returns units per lbf, where kip is 0.001 because a kip is 1000 lbf.
        /// GetForceConvertF(lbf_0, kN_3) therefore returns 0.004448221615.
        /// </summary>
        internal static double ForceFactor(ForceUnits unit)
        { 
            switch (unit) 
            {
                case ForceUnits.lbf_0:
                    return 1;
                case ForceUnits.N_1:
                    return 4.448221615;
                case ForceUnits.kgf_2:
                    return 0.4535923699734364;
                case ForceUnits.kN_3:
                    return 0.004448221615;
                case ForceUnits.kip_4:
                    return 0.001;
                default:
                    return 1;
            }        
        }
        /// <summary>
        /// Returns units per lbf-ft: lbf-in is 12, and N-mm is 1000 times the N-m value.
        /// </summary>
        internal static double MomentFactor(MomentUnits unit)
        { 
            switch (unit)
            {
                case MomentUnits.lbf_ft_0:
                    return 1;
                case MomentUnits.N_m_1:
                    return 1.3558179483314;
                case MomentUnits.kgf_m_2:
                    return 0.138254954376;
                case MomentUnits.kN_m_3:
                    return 0.001355817948;
                case MomentUnits.lbf_in_4:
                    return 12;
                case MomentUnits.N_mm_5:
                    return 1355.8179483314;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Returns units per psi; bar is the kPa value over 100 and MPa is the kPa value over 1000.
        /// StressFactor repeats this table for StressUnits.
        /// </summary>
        internal static double PressureFactor(PressureUnits unit)
        {
            switch (unit)
            {
                case PressureUnits.psi_0:
                    return 1;
                case PressureUnits.kPa_1:
                    return 6.894757;
                case PressureUnits.KG_2:
                    return 0.0703069;
                case PressureUnits.bar_3:
                    return 0.06894757;
                case PressureUnits.MPa_4:
                    return 0.006894757;
                default:
                    return 1;
            }
        }
        internal static double StressFactor(StressUnits unit)
        {
            switch (unit)
            {
                case StressUnits.psi_0:
                    return 1;
                case StressUnits.kPa_1:
                    return 6.894757;
                case StressUnits.KG_2:
                    return 0.0703069;
                case StressUnits.bar_3:
                    return 0.06894757;
                case StressUnits.MPa_4:
                    return 0.006894757;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Fahrenheit is the base at 1 and Celsius is 5/9. Any other value gets 1 from the return
        /// after the switch.
        /// </summary>
        internal static double TemperatureFactor(TemperatureUnits unit)
        {
            switch (unit)
            {
                case TemperatureUnits.F_0:
                    return 1;
                case TemperatureUnits.C_1:
                    return 0.5555555555555556;

            }
            return 1;
        }

    }
}
