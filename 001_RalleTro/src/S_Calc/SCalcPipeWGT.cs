/*
 * Sizes a straight pipe span from its own weight. It sums the weight per length of steel wall,
 * contained fluid and insulation. From whichever of span, deflection or bending stress InputType
 * names as the input, it derives the other two and the load carried by one span. Setting UnitS
 * picks a unit index and a matching set of conversion factors. All arithmetic runs in inches,
 * feet, lbf and psi: shown values are divided by these factors on the way in and results are
 * multiplied on the way out. Calc first rescales the stored input when UnitS differs from
 * UnitS_Pre, then recomputes, so UnitS must be set before Calc runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalleTro.Extensions;
using RalleTro.Tools;
namespace RalleTro.S_Calc
{
    public class SCalcPipeWGT : IValidatableObject
    {
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // PSize returning "-1" is the same marker the OD getter treats as an unknown size.
            if (NPS.PSize() == "-1")
            {
                yield return new ValidationResult("You should input nominal pipe size.", new[] { nameof(NPS) });
            }
            // PThk yields "ERR" when neither the size/schedule lookup gives a positive thickness
            // nor PSch is itself a number; the message is attached to PSch because that is what
            // the user edits.
            if (PThk.IsNumeric() == false)
            {
                yield return new ValidationResult("You should input pipe schedule or thickness", new[] { nameof(PSch) });
            }
        }


        /// <summary>
        /// unitS and unitN start as SI and index 1, so they agree with the SI factors below before
        /// the UnitS setter ever runs.
        /// </summary>
        private string unitS = "SI";
        int unitN = 1;
        /// <summary>
        /// UnitS_Pre holds the unit system the stored inputs were last expressed in; Calc compares
        /// it with UnitS to decide whether to rescale them, then overwrites it.
        /// </summary>
        public string UnitS_Pre { get; set; }

        /// <summary>
        /// Each factor multiplies a base-unit value (ft, inch, lbf, psi, pcf, plf) to give the
        /// shown unit, and dividing by it goes back; the UnitS setter replaces all of them
        /// together.
        /// </summary>
        double conv_L1 = 0.304800; // ft --> m
        double conv_L2 = 25.4;  //inch --> mm
        double conv_A = 645.16;  //inch2 --> mm2
        double conv_F = 4.44822190946;  // lbf --> N
        double conv_M = 1.35581803800340820131907470142436; // kip*ft  --> kN*m
        double conv_P = 6.894923715109328382268387e0;
        double conv_S = 6.894923715109328382268387e0;  // psi --> kPa
        double conv_D = 16.018463;  //pcf(lbf/ft3) --> kg/m3
        double conv_UW = 14.59390390242782; //plf(lbf/ft) --> kN/m

        [Display(Name = "Nominal Pipe Size")]
        public string NPS { get; set; } = "10";
        [Display(Name = "Pipe Schedule/Thk. for NS")]
        public string PSch { get; set; } = "STD";
        [Display(Name = "Specific Gravity per Water")]
        public double SG { get; set; } = 1;
        
        public string InsulMatl { get; set; } = "CS";
        public string[] InsulMatls { get; set; } = { "CS", "MW" };
        [Display(Name = "Insul. Thk.")]
        public double InsulThk { get; set; } = 25;

        public string UnitS
        {
            get { return unitS; }
            set { unitS = value;
            unitN = SCalc_Units.GetUnitN(value);

                // Index 0 keeps base units, so every factor is 1; an index outside 0 to 2 changes
                // unitN but leaves the previous factors in place.
                switch (unitN)
                {
                    case 0:
                        {  // OU
                             conv_L1 = 1;  // ft --> m
                             conv_L2 = 1;  //inch --> mm
                             conv_A = 1;  //inch2 --> mm2
                             conv_F = 1;  // lbf --> N
                             conv_M = 1; // kip*ft  --> kN*m
                             conv_P = 1;
                             conv_S = 1;  // psi --> kPa
                             conv_D = 1;  //pcf(lbf/ft3) --> kg/m3
                             conv_UW = 1; //plf(lbf/ft) --> kN/m
                            break;
                        }
                    case 1:
                        {  // SI
                             conv_L1 = 0.304800; // ft --> m
                             conv_L2 = 25.4;  //inch --> mm
                             conv_A = 645.16;  //inch2 --> mm2
                             conv_F = 4.44822190946;  // lbf --> N
                             conv_M = 1.35581803800340820131907470142436; // kip*ft  --> kN*m
                             conv_P = 6.894923715109328382268387e0;
                             conv_S = 6.894923715109328382268387e0;  // psi --> kPa
                             conv_D = 16.018463;  //pcf(lbf/ft3) --> kg/m3
                             conv_UW = 14.59390390242782; //plf(lbf/ft) --> kN/m
                            break;
                        }
                    case 2:
                        {  // US
                            conv_L1 = 0.304800; // ft --> ft
                            conv_L2 = 25.4;  //inch --> in
                            conv_A = 645.16;  //inch2 --> in2
                            conv_F = 0.4535924;  // lbf --> kip
                            conv_M = 0.13825496352; // kip*ft  --> kip*ft
                            conv_P = 0.07030865499542993;
                            conv_S = 0.07030865499542993;  // psi --> ksi
                            conv_D = 16.018463;  //pcf(lbf/ft3) --> pcf
                            conv_UW = 1.48816404199475055; //plf(lbf/ft) --> plf
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Unit labels depend on unitN alone, so they follow the last UnitS assignment.
        /// </summary>
        public string show_unit_temp
        {
            get { return SCalc_Units.Get_unit_temp(unitN); }
        }
        public string show_unit_moment
        {
            get { return SCalc_Units.Get_unit_moment(unitN); }
        }
        public string show_unit_force
        {
            get { return SCalc_Units.Get_unit_force(unitN); }
        }

        public string show_unit_press
        {
            get { return SCalc_Units.Get_unit_press(unitN); }
        }
        
        public string show_unit_stress
        {
            get { return SCalc_Units.Get_unit_stress(unitN); }
        }





        public string show_unit_length1
        {
            get { return SCalc_Units.Get_unit_length1(unitN); }
        }
        public string show_unit_length2
        {
            get { return SCalc_Units.Get_unit_length2(unitN); }
        }

        public string show_unit_area
        {
            get { return SCalc_Units.Get_unit_area(unitN); }
        }
        public string show_unit_density
        {
            get { return SCalc_Units.Get_unit_density(unitN); }
        }
        public string show_unit_uw
        {
            get { return SCalc_Units.Get_unit_uw(unitN); }
        }






        public string OD
        {
            get
            {
                if (NPS.PSize() == "-1") return "ERR";
                double OD_out = NPS.OD_inch();
                if (OD_out > 0)
                {
                    // The size table works in inches, so multiplying by conv_L2 gives millimetres
                    // in SI; base units show three decimals instead of one.
                    return unitN == 0 ? (OD_out * conv_L2).ToString("0.000") : (OD_out * conv_L2).ToString("0.0");
                }
                else return "ERR";
            }
        }
        public string PThk
        {
            get
            {
                // A positive result is a wall thickness in inches from the schedule lookup;
                // outside base units it is shown in millimetres via the fixed 25.4.
                double pth = MyFunctions.PipeThk_inch(NPS, PSch);
                if (pth > 0)
                {
                    return unitN == 0 ? pth.ToString("0.0000") : (pth * 25.4).ToString("0.000");
                }
                else
                {
                    // A numeric PSch is taken as a thickness already in the current units and
                    // returned unchanged; Calc later divides it by conv_L2 like any shown
                    // thickness.
                    if (PSch.IsNumeric()) return PSch;
                    else return "ERR";
                }
            }
        }

        [Display(Name = "Inside Area")]
        public string PAreai { get; set; }
        public double FluidD
        {
            get
            {
                // One decimal in base units, whole numbers otherwise: with SG 1, SI gives 62.4 ×
                // 16.018463 ≈ 999.55, shown as 1000.
                int dx_d = unitN == 0 ? 1 : 0;
                return Math.Round(SG * 62.4 * conv_D, dx_d);
            }
        }
        public double InsulD
        {
            // 주의>>    ft^3, cm^3, m^3 단계 조심! ft --> m
            get
            {
                double d = 0;
                // Any material other than MW, including CS, takes the second constant; either is
                // scaled by 0.3048 cubed, then by conv_D, and rounded to two decimals.
                if (InsulMatl == "MW") d = 300.2645502645502 * Math.Pow(0.3048, 3);
                else d = 406.08465608465605 * Math.Pow(0.3048, 3);
                return Math.Round(d * conv_D, 2);
            }
        }
        [Display(Name = "Unit Weight")]
        public string UW { get; set; } = "";

        public string InputType { get; set; } = "Span";
        public string Span { get; set; } = "1";
        public string Defl { get; set; } = "";
        public string Stress { get; set; } = "";
        [Display(Name = "Support Loads")]
        public string SupportLoad { get; set; } = "";

        public void Calc()
        {
            // ---------------------------------------------------------------
            if (UnitS != UnitS_Pre)
            {
                // This block runs only when the unit system changed since the last call; UnitS_Pre
                // is updated at its end, so calling Calc again does not rescale twice.
                int unitN_Pre = SCalc_Units.GetUnitN(UnitS_Pre);
                int dx = SCalc_Units.GetUnitN(UnitS);
                int dx_d = dx == 0 ? 1 : 0;
                // The stored value is divided by the old system's factor, multiplied by the new
                // one and rounded to one decimal in base units or none otherwise.
                InsulThk = Math.Round(InsulThk / SCalc_Units.Get_covf_length2(unitN_Pre) * SCalc_Units.Get_covf_length2(dx), dx_d);

                // Only the field named by InputType is an input, so only it is rescaled; the other
                // two are recomputed from it below.
                if (InputType == "Span")
                {
                    dx_d = unitN == 0 ? 1 : 2;
                    Span = Math.Round(Span.ToDouble() / SCalc_Units.Get_covf_length1(unitN_Pre) * SCalc_Units.Get_covf_length1(dx), dx_d).ToString();
                }
                if (InputType == "Defl")
                {
                    dx_d = dx == 0 ? 3 : 2;
                    Defl = Math.Round(Defl.ToDouble() / SCalc_Units.Get_covf_length2(unitN_Pre) * SCalc_Units.Get_covf_length2(dx), dx_d).ToString();
                }
                if (InputType == "Stress")
                {
                    dx_d = 0;
                    Stress = Math.Round(Stress.ToDouble() / SCalc_Units.Get_covf_stress(unitN_Pre) * SCalc_Units.Get_covf_stress(dx), dx_d).ToString();
                }



                UnitS_Pre = UnitS;
            }
            // ---------------------------------------------------------------
            double InsulTh = InsulThk / conv_L2; // inch
            // PThk is a string in shown units; dividing by conv_L2 returns it to inches.
            double PipeTh = PThk.ToDouble() / conv_L2; // inch
            double OD_out = NPS.OD_inch(); //inch

            double OD_in = OD_out - 2 * PipeTh; //inch

            // 0.785398… is π/4: PAr is the steel annulus, PAr_in the fluid-filled bore, IAr the
            // insulation ring. With OD 10.75 in and wall 0.365 in, the bore is 10.02 in, PAr ≈
            // 11.91 in² and PAr_in ≈ 78.85 in².
            double PAr = 0.7853981633974483 * (Math.Pow(OD_out, 2) - Math.Pow(OD_in, 2)); // inch2
            double PAr_in = 0.7853981633974483 * Math.Pow(OD_in, 2); //inch2
            double IAr = 0.7853981633974483 * (Math.Pow(OD_out + 2 * InsulTh, 2) - Math.Pow(OD_out, 2)); // inch2

            PAreai = (PAr_in * conv_A).ToString(unitN == 0 ? "0.0" : "0");

            // 0.283 lb/in³ times 1728 in³ per ft³ gives 489.024 pcf.
            double dens_stl = 0.283 * 1728; //pcf

            // Shown densities go back to pcf; FluidD is already rounded, so that rounding carries
            // into the weight.
            double FlD = FluidD / conv_D; //pcf
            double InDen = InsulD / conv_D; //pcf

            // Density in pcf times area in in², divided by 144 in² per ft², gives lb per foot; the
            // example steel wall alone is 489.024 × 11.91 / 144 ≈ 40.4 plf.
            double win_ux = (dens_stl * PAr + FlD * PAr_in + InDen * IAr);
            double win_uy = (win_ux) / (Math.Pow(12.0, 2));    //pcf --> plf

            double EI = 29683000.0;
            // 0.0490873… is π/64, so IaxAll is the second moment of area of the steel annulus in
            // in⁴; fluid and insulation add weight but no stiffness.
            double IaxAll = (0.049087385212340517115046071533473 * (Math.Pow(OD_out, 4) - Math.Pow(OD_in, 4)));

            UW = (win_uy * conv_UW).ToString("0");
            double s_L = 0;
            double s_D = 0;
            double s_S = 0;

            string unit_len_Fm = unitN == 0 ? "0.0" : "0.00";
            string unit_Defl_Fm = unitN == 0 ? "0.000" : "0.0";
            string unit_S_Fm = "0";

            // All branches use the uniformly loaded fixed-end beam relations, with w = win_uy / 12
            // in lb/in and lengths in inches: deflection wL⁴/384·EI·I, and stress from end moment
            // wL²/12 at radius OD/2.
            switch (InputType)
            {
                case "Span":
                    {
                        s_L = Span.ToDouble() / conv_L1;
                        // 0.0026041666… is 1/384, and s_L × 12 turns feet into inches, so s_D
                        // comes out in inches.
                        s_D = 0.0026041666666666665 * (win_uy / 12.0) * Math.Pow(s_L * 12, 4) / (EI * IaxAll);
                        s_S = (win_uy / 12.0 * Math.Pow(s_L * 12, 2) / 12.0) * (OD_out / 2) / IaxAll;
                        Defl = (s_D * conv_L2).ToString(unit_Defl_Fm);
                        Stress = (s_S * conv_S).ToString(unit_S_Fm);
                        break;
                    }
                case "Defl":
                    {
                        s_D = Defl.ToDouble() / conv_L2;
                        // Inverts the deflection formula: L = (384·EI·I·δ/w)^¼ in inches, divided
                        // by 12 for feet.
                        s_L = Math.Pow(s_D * 384 * (EI * IaxAll) / (win_uy / 12.0), 1d / 4d) / 12;
                        s_S = (win_uy / 12.0 * Math.Pow(s_L * 12, 2) / 12.0) * (OD_out / 2) / IaxAll;
                        Span = (s_L * conv_L1).ToString(unit_len_Fm);
                        Stress = (s_S * conv_S).ToString(unit_S_Fm);
                        break;
                    }
                // Any InputType other than Span or Defl lands here and treats Stress as the input.
                default:  //"Stress"
                    {
                        s_S = Stress.ToDouble() / conv_S;
                        // Inverts σ = (wL²/12)(OD/2)/I to L² = 24σI/(OD·w), then divides by 12 for
                        // feet.
                        s_L = Math.Pow(24 * s_S * IaxAll / (OD_out * (win_uy / 12.0)), 1d / 2d) / 12.0;
                        s_D = 0.0026041666666666665 * (win_uy / 12.0) * Math.Pow(s_L * 12, 4) / (EI * IaxAll);
                        Span = (s_L * conv_L1).ToString(unit_len_Fm);
                        Defl = (s_D * conv_L2).ToString(unit_Defl_Fm);
                        break;
                    }
            }
            string unit_ld_Fm = unitN == 1 ? "0" : "0.0";
            // Weight per foot times span in feet is the load of one span in lbf before conv_F; the
            // format drops decimals only for unit index 1.
            SupportLoad = (win_uy*s_L*conv_F).ToString(unit_ld_Fm);
        }
    }
}
