/*
 * Computes how much a straight pipe run grows between an ambient and a design temperature, the
 * minimal leg length needed to absorb that growth, and the end force for that minimal leg and for
 * a given actual leg. Inputs and outputs are held in the display unit set chosen through UnitS,
 * whose setter refreshes the conversion factors. Calc first rescales stored temperatures and
 * lengths when UnitS differs from UnitS_Pre. It then works internally in feet, inches, pounds and
 * degrees F and converts the results back. Expansion comes from per-material tables in GetAlpa,
 * interpolated by BoganY2, and Validate flags an unknown pipe size or thickness.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_Calc;
public class SCalcPipeEXP : IValidatableObject
{
    /// <summary>Unit sets of this class, by the codes SCalc_Units.GetUnitN gives: 0 US (in, ft, lb, F), 1 metric SI, 2 metric MKS.</summary>
    private enum Units { SI = 0, Metric_SI = 1, Metric_MKS = 2 }
    /// <summary>
    /// Reports the size as missing when PSize gives the sentinel "-1", the same one the OD getter
    /// checks, and the schedule as bad when PThk is not numeric, as when it falls back to "ERR".
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (NPS.PSize() == "-1")
            yield return new ValidationResult("You should input nominal pipe size.", new[] { "NPS" });
        if (!PThk.IsNumeric())
            yield return new ValidationResult("You should input pipe schedule or thickness", new[] { "PSch" });
    }
    #region Units for Output
    private string? unitS = "SI";
    /// <summary>
    /// Starts at code 1, and the factor fields below start with the Metric_SI values, so outputs
    /// use that set until UnitS is assigned.
    /// </summary>
    private int unitN = (int) Units.Metric_SI;
    /// <summary>
    /// Each conv_ field multiplies a value in US base units into the current display unit; Calc
    /// divides by conv_L1 and conv_L2 to bring inputs back to feet and inches.
    /// </summary>
    private double conv_L1 = 0.3048;
    private double conv_L2 = 25.4;
    private double conv_A = 645.16;
    private double conv_F = 4.44822190946;
    private double conv_M = 1.3558180380034082;
    private double conv_P = 6.8949237151093286;
    private double conv_S = 6.8949237151093286;
    private double conv_D = 16.018463;
    private double conv_UW = 14.59390390242782;
    /// <summary>
    /// Calc compares this with UnitS to decide whether stored inputs must be rescaled, then sets it
    /// equal to UnitS, so the rescale runs once per change.
    /// </summary>
    public string? UnitS_Pre { get; set; }//이전 사용 단위
    public string? UnitS
    {
        get => unitS;
        // Assigning UnitS only swaps the factors; stored input values stay as they are until Calc
        // runs. A code matching none of the cases leaves the previous factors in place.
        set
        {
            unitS = value;
            unitN = SCalc_Units.GetUnitN(value);
            //temperature related unit has exception in conversion factor
            switch (unitN)
            {
                // Code 0 keeps everything in the US base units, so every factor is 1.
                case (int) Units.SI:
                    conv_L1 = 1;
                    conv_L2 = 1;
                    conv_A = 1;
                    conv_F = 1;
                    conv_M = 1;
                    conv_P = 1;
                    conv_S = 1;
                    conv_D = 1;
                    conv_UW = 1;
                    break;
                case (int) Units.Metric_SI:
                    conv_L1 = 0.3048; //1 foot = 0.3048 (meter)
                    conv_L2 = 25.4; //1 inch = 25.4 (mm)
                    conv_A = 645.16; //1 inch^2 = 645.16 (mm^2)
                    conv_F = 4.44822190946;
                    conv_M = 1.3558180380034082;
                    conv_P = 6.8949237151093286;
                    conv_S = 6.8949237151093286; //1 ksi = 6.8949237151093286 (Mpa)
                    conv_D = 16.018463;
                    conv_UW = 14.59390390242782;
                    break;
                // Shares the length, area and density factors with Metric_SI, but force is in
                // kilogram-force (1 lb = 0.4535924 kgf) instead of newtons, and the moment,
                // pressure, stress and unit-weight factors differ with it.
                case (int) Units.Metric_MKS:
                    conv_L1 = 0.3048;
                    conv_L2 = 25.4;
                    conv_A = 645.16;
                    conv_F = 0.4535924;
                    conv_M = 0.13825496352;
                    conv_P = 0.07030865499542993;
                    conv_S = 0.07030865499542993;
                    conv_D = 16.018463;
                    conv_UW = 1.4881640419947506;
                    break;
            }
        }
    }
    #region show_unit string -> public presentation purposed
    /// <summary>
    /// Labels are picked by the same unitN as the factors, so shown units and numbers switch
    /// together.
    /// </summary>
    public string show_unit_temp => SCalc_Units.Get_unit_temp(unitN);
    public string show_unit_moment => SCalc_Units.Get_unit_moment(unitN);
    public string show_unit_force => SCalc_Units.Get_unit_force(unitN);
    public string show_unit_press => SCalc_Units.Get_unit_press(unitN);
    public string show_unit_stress => SCalc_Units.Get_unit_stress(unitN);
    public string show_unit_length1 => SCalc_Units.Get_unit_length1(unitN);
    public string show_unit_length2 => SCalc_Units.Get_unit_length2(unitN);
    public string show_unit_area => SCalc_Units.Get_unit_area(unitN);
    public string show_unit_density => SCalc_Units.Get_unit_density(unitN);
    public string show_unit_uw => SCalc_Units.Get_unit_uw(unitN);
    #endregion
    #endregion

    #region 2. Pipe Spec.
    /// <summary>
    /// Held in degrees F under code 0 and degrees C under the metric sets; Calc converts it when
    /// the unit set changes.
    /// </summary>
    [Display(Name = "Ambient Temp.")]
    [Required]
    public double AmbTemp { get; set; } = 21.1;
    [Display(Name = "Design Temp.")]
    [Required]
    public double DTemp { get; set; } = 200;
    [Display(Name = "Material")]
    public string Matl { get; set; } = "Carbon Steel/Carbon-Moly/3% Low-Chrome";
    /// <summary>
    /// The position of each name is the case number GetAlpa uses, so the order here must match the
    /// switch there; a Matl not found in this array gives index -1.
    /// </summary>
    public string[] Matls = new string[] { "Carbon Steel/Carbon-Moly/3% Low-Chrome", "5 Cr Mo thru 9 Cr Mo 18", "Aust. Stainless Steels 18 Cr 8 Ni", "12 Cr/17 Cr/27 Cr", "25 Cr 20 Ni", "Monel 67 Ni 30 Cr", "3 1/2 Nickel", "Aluminum" };
    /// <summary>
    /// In display length units; Calc divides by conv_L1 to get feet.
    /// </summary>
    [Display(Name = "Pipe Length")]
    public double PLen { get; set; } = 25;
    /// <summary>
    /// Written by Calc as text: the expansion in inches under code 0, otherwise in whole mm.
    /// </summary>
    [Display(Name = "Thermally Expanded Length")]
    public string Delta { get; set; } = "";
    [Display(Name = "Nominal Pipe Size")]
    public string NPS { get; set; } = "10";
    /// <summary>
    /// Converts the table OD in inches with conv_L2, giving 3 decimals under code 0 and 1 decimal
    /// in mm otherwise; "ERR" for an unknown size or a non-positive OD.
    /// </summary>
    [Display(Name = "Pipe Outer Diameter")]
    public string OD
    {
        get
        {
            if (NPS.PSize() != "-1")
            {
                var tempDbl = NPS.OD_inch();
                return tempDbl > 0 ? (unitN == (int) Units.SI ? (tempDbl * conv_L2).ToString("0.000") : (tempDbl * conv_L2).ToString("0.0")) : "ERR";
            }
            else
            {
                return "ERR";
            }
        }
    }
    [Display(Name = "Pipe Schedule/Thk. for NS")]
    public string PSch { get; set; } = "STD";
    /// <summary>
    /// A table thickness for NPS and PSch is shown in inches with 4 decimals, or in mm with 3; the
    /// literal 25.4 equals conv_L2 in both metric sets. With no table value, a numeric PSch is
    /// taken as a thickness already in display units, otherwise "ERR".
    /// </summary>
    [Display(Name = "Pipe Thickness")]
    public string PThk
    {
        get
        {
            double tbl_Pipe_thick = MyFunctions.PipeThk_inch(NPS, PSch);
            return tbl_Pipe_thick > 0 ? (unitN == (int) Units.SI ? tbl_Pipe_thick.ToString("0.0000") : (tbl_Pipe_thick * 25.4).ToString("0.000")) : (PSch.IsNumeric() ? PSch : "ERR");
        }
    }
    #endregion
    #region for calc output
    /// <summary>
    /// Input in display length units, rescaled with PLen on a unit change; 0 leaves AForce blank.
    /// </summary>
    [Display(Name = "Actual Leg Length")]
    public double ALegL { get; set; }
    [Display(Name = "Minimal Leg Length")]
    public string MLegL { get; set; }
    [Display(Name = "Actual Force")]
    public string AForce { get; set; }
    [Display(Name = "Force for Min. Length")]
    public string MForce { get; set; }
    #endregion
    /// <summary>
    /// Must run after UnitS is set, since it reads the factors and unitN chosen by the setter.
    /// </summary>
    public void Calc()
    {
        #region unit conversion
        // After this block UnitS_Pre equals UnitS, so repeated Calc calls do not rescale again.
        if (UnitS! != UnitS_Pre)
        {
            int tmpN1 = SCalc_Units.GetUnitN(UnitS_Pre);
            int tmpN2 = SCalc_Units.GetUnitN(UnitS);
            //Metric -> U.S
            if ((tmpN1 == (int) Units.Metric_SI || tmpN1 == (int) Units.Metric_MKS) && tmpN2 == (int) Units.SI)
            {
                // Temperatures are rounded to whole degrees, so a round trip can drift: 21.1 C
                // becomes 70 F and back 21 C. Between the two metric sets no branch runs, as both
                // keep degrees C.
                DTemp = Math.Round(DTemp * 9 / 5 + 32, 0); //degree C to F
                AmbTemp = Math.Round(AmbTemp * 9 / 5 + 32, 0);//degree C to F
            }
            else if (tmpN1 == (int) Units.SI && (tmpN2 == (int) Units.Metric_SI || tmpN2 == (int) Units.Metric_MKS))
            {
                DTemp = Math.Round(((DTemp - 32) * 5) / 9, 0); //degree F to C
                AmbTemp = Math.Round(((AmbTemp - 32) * 5) / 9, 0); //degree F to C
            }

            // Divides by the old set's length factor and multiplies by the new one, rounding to 1
            // decimal for code 0 and to whole units otherwise.
            PLen = Math.Round(PLen / SCalc_Units.Get_covf_length1(tmpN1) * SCalc_Units.Get_covf_length1(tmpN2),
                tmpN2 == (int) Units.SI ? 1 : 0);
            ALegL = Math.Round(ALegL / SCalc_Units.Get_covf_length1(tmpN1) * SCalc_Units.Get_covf_length1(tmpN2),
                tmpN2 == (int) Units.SI ? 1 : 0);

            UnitS_Pre = UnitS;
        }
        #endregion
        // Decimal places: dc1 for MLegL (1 under code 0, else 2), dc2 for Delta (1 under code 0,
        // else 0), dc3 for the forces (1 under MKS, else 0).
        int dc1 = unitN == (int) Units.SI ? 1 : 2; //for decimal unit for ault term
        int dc2 = unitN == (int) Units.SI ? 1 : 0; //for decimal unit for ault term
        int dc3 = unitN == (int) Units.Metric_MKS ? 1 : 0;

        // From here on the work is in feet, inches, pounds and degrees F.
        double l1 = PLen / conv_L1; //runner leg length, foot
        double t2 = DTemp;
        double t1 = AmbTemp;
        // Metric inputs are in degrees C while the expansion tables are keyed in degrees F.
        if (unitN == (int) Units.Metric_SI || unitN == (int) Units.Metric_MKS) //to F
        {
            t2 = t2 * 9.0 / 5 + 32;
            t1 = t1 * 9.0 / 5 + 32;
        }

        int i_TemP = Matls.ToList().IndexOf(Matl);
        // Table values are growth relative to 70 F per 100 ft, so the design-minus-ambient
        // difference scaled by l1/100 is the run's expansion in inches; for example 2.65 - 0.00
        // over 100 ft gives 2.65 in. It is negative when the design temperature is below ambient.
        double e1 = (GetAlpa(i_TemP, t2) - GetAlpa(i_TemP, t1)) * l1 / 100;
        double OD1 = NPS.PSize().PSize_NPS().OD_inch(); //inch
        double l2 = ALegL / conv_L1; //applied leg length, foot
        // With OD and e1 in inches: for OD 10 in and e1 2.5 in, sqrt(25) = 5 and m1 = 65 * 5 / 12,
        // about 27.1 ft. Abs keeps the root defined for contraction.
        double m1 = 65 * Math.Pow(OD1 * e1.Abs(), 0.5) / 12; //required length, foot
        // Brings PThk back to inches, since it is shown in mm outside code 0.
        double t = PThk.ToDouble() / conv_L2;

        Delta = Math.Round(e1 * conv_L2, dc2).ToString();
        MLegL = Math.Round(m1 * conv_L1, dc1).ToString();
        // Zero expansion, from equal temperatures or zero length, leaves both forces blank instead
        // of computed.
        if (e1 != 0)
        {
            // 0.049087375 is close to pi/64, so the bracket is the moment of inertia of the wall
            // in in^4 from the OD and the bore OD - 2t. The force rises with expansion and falls
            // with the cube of the leg in inches, and conv_F turns pounds into N or kgf. A
            // negative e1 gives a negative force.
            MForce = Math.Round(177000000 * (0.049087375 * (Math.Pow(OD1, 4) - Math.Pow(OD1 - (2 * t), 4))) * e1 / Math.Pow(m1 * 12, 3) * conv_F, dc3).ToString();
            // A zero actual leg would put zero in the denominator, so AForce stays blank instead.
            if (l2 != 0)
                AForce = Math.Round(177000000 * (0.049087375 * (Math.Pow(OD1, 4) - Math.Pow(OD1 - (2 * t), 4))) * e1 / Math.Pow(l2 * 12, 3) * conv_F, dc3).ToString();
            else
                AForce = "";
        }
        else
        {
            MForce = "";
            AForce = "";
        }
    }
    /// <summary>
    /// Builds the table for the material index and interpolates it at t in degrees F. Tables are
    /// 1-based: index 0 stays 0 and unused, and the ub passed on is the last filled index, 20 for
    /// carbon steel. Ranges differ: 25 Cr 20 Ni starts at 70 F, austenitic stainless reaches 1500
    /// F, aluminum stops at 600 F, and outside a range BoganY2 extrapolates.
    /// </summary>
    private double GetAlpa(int mCase, double t)
    {
        double[] xx = new double[1];
        double[] yy = new double[1];
        switch (mCase)
        {
            case 0: //Carbon Steel/Carbon-Moly/3% Low-Chrome
                xx = new double[21];
                yy = new double[21];
                xx[1] = -325.0; yy[1] = -2.37;
                xx[2] = -300.0; yy[2] = -2.24;
                xx[3] = -200.0; yy[3] = -1.71;
                xx[4] = -100.0; yy[4] = -1.15;
                xx[5] = 0.0; yy[5] = -0.49;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.23;
                xx[8] = 200.0; yy[8] = 0.99;
                xx[9] = 300.0; yy[9] = 1.82;
                xx[10] = 400.0; yy[10] = 2.7;
                xx[11] = 500.0; yy[11] = 3.62;
                xx[12] = 600.0; yy[12] = 4.6;
                xx[13] = 700.0; yy[13] = 5.63;
                xx[14] = 800.0; yy[14] = 6.7;
                xx[15] = 900.0; yy[15] = 7.81;
                xx[16] = 1000.0; yy[16] = 8.89;
                xx[17] = 1100.0; yy[17] = 10.04;
                xx[18] = 1200.0; yy[18] = 11.1;
                xx[19] = 1300.0; yy[19] = 12.22;
                xx[20] = 1400.0; yy[20] = 13.34;
                break;
            case 1: //5 Cr Mo thru 9 Cr Mo
                xx = new double[21];
                yy = new double[21];
                xx[1] = -325.0; yy[1] = -2.22;
                xx[2] = -300.0; yy[2] = -2.1;
                xx[3] = -200.0; yy[3] = -1.62;
                xx[4] = -100.0; yy[4] = -1.08;
                xx[5] = 0.0; yy[5] = -0.46;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.22;
                xx[8] = 200.0; yy[8] = 0.94;
                xx[9] = 300.0; yy[9] = 1.71;
                xx[10] = 400.0; yy[10] = 2.5;
                xx[11] = 500.0; yy[11] = 3.35;
                xx[12] = 600.0; yy[12] = 4.24;
                xx[13] = 700.0; yy[13] = 5.14;
                xx[14] = 800.0; yy[14] = 6.1;
                xx[15] = 900.0; yy[15] = 7.07;
                xx[16] = 1000.0; yy[16] = 8.06;
                xx[17] = 1100.0; yy[17] = 9.05;
                xx[18] = 1200.0; yy[18] = 10.0;
                xx[19] = 1300.0; yy[19] = 11.06;
                xx[20] = 1400.0; yy[20] = 12.05;
                break;
            case 2: //Aust.Stainless Steels 18 Cr 8 Ni
                xx = new double[22];
                yy = new double[22];
                xx[1] = -325.0; yy[1] = -3.85;
                xx[2] = -300.0; yy[2] = -3.63;
                xx[3] = -200.0; yy[3] = -2.73;
                xx[4] = -100.0; yy[4] = -1.75;
                xx[5] = 0.0; yy[5] = -0.72;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.34;
                xx[8] = 200.0; yy[8] = 1.46;
                xx[9] = 300.0; yy[9] = 2.61;
                xx[10] = 400.0; yy[10] = 3.8;
                xx[11] = 500.0; yy[11] = 5.01;
                xx[12] = 600.0; yy[12] = 6.24;
                xx[13] = 700.0; yy[13] = 7.5;
                xx[14] = 800.0; yy[14] = 8.8;
                xx[15] = 900.0; yy[15] = 10.12;
                xx[16] = 1000.0; yy[16] = 11.48;
                xx[17] = 1100.0; yy[17] = 12.84;
                xx[18] = 1200.0; yy[18] = 14.2;
                xx[19] = 1300.0; yy[19] = 15.56;
                xx[20] = 1400.0; yy[20] = 16.92;
                xx[21] = 1500.0; yy[21] = 18.47;
                break;
            case 3: //12 Cr/17 Cr/27 Cr
                xx = new double[21];
                yy = new double[21];
                xx[1] = -325.0; yy[1] = -2.04;
                xx[2] = -300.0; yy[2] = -1.92;
                xx[3] = -200.0; yy[3] = -1.46;
                xx[4] = -100.0; yy[4] = -0.98;
                xx[5] = 0.0; yy[5] = -0.42;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.2;
                xx[8] = 200.0; yy[8] = 0.86;
                xx[9] = 300.0; yy[9] = 1.56;
                xx[10] = 400.0; yy[10] = 2.3;
                xx[11] = 500.0; yy[11] = 3.08;
                xx[12] = 600.0; yy[12] = 3.9;
                xx[13] = 700.0; yy[13] = 4.73;
                xx[14] = 800.0; yy[14] = 5.6;
                xx[15] = 900.0; yy[15] = 6.49;
                xx[16] = 1000.0; yy[16] = 7.4;
                xx[17] = 1100.0; yy[17] = 8.31;
                xx[18] = 1200.0; yy[18] = 9.2;
                xx[19] = 1300.0; yy[19] = 10.11;
                xx[20] = 1400.0; yy[20] = 11.01;
                break;
            case 4: //25 Cr 20 Ni
                xx = new double[16];
                yy = new double[16];
                xx[1] = 70.0; yy[1] = 0;
                xx[2] = 100.0; yy[2] = 0.32;
                xx[3] = 200.0; yy[3] = 1.37;
                xx[4] = 300.0; yy[4] = 2.45;
                xx[5] = 400.0; yy[5] = 3.53;
                xx[6] = 500.0; yy[6] = 4.61;
                xx[7] = 600.0; yy[7] = 5.69;
                xx[8] = 700.0; yy[8] = 6.77;
                xx[9] = 800.0; yy[9] = 7.85;
                xx[10] = 900.0; yy[10] = 9.05;
                xx[11] = 1000.0; yy[11] = 10.25;
                xx[12] = 1100.0; yy[12] = 11.45;
                xx[13] = 1200.0; yy[13] = 12.77;
                xx[14] = 1300.0; yy[14] = 14.09;
                xx[15] = 1400.0; yy[15] = 15.29;
                break;
            case 5: //Monel 67 Ni 30 Cr
                xx = new double[21];
                yy = new double[21];
                xx[1] = -325.0; yy[1] = -2.62;
                xx[2] = -300.0; yy[2] = -2.5;
                xx[3] = -200.0; yy[3] = -2.02;
                xx[4] = -100.0; yy[4] = -1.38;
                xx[5] = 0.0; yy[5] = -0.57;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.28;
                xx[8] = 200.0; yy[8] = 1.22;
                xx[9] = 300.0; yy[9] = 2.21;
                xx[10] = 400.0; yy[10] = 3.25;
                xx[11] = 500.0; yy[11] = 4.33;
                xx[12] = 600.0; yy[12] = 5.46;
                xx[13] = 700.0; yy[13] = 6.64;
                xx[14] = 800.0; yy[14] = 7.85;
                xx[15] = 900.0; yy[15] = 9.12;
                xx[16] = 1000.0; yy[16] = 10.42;
                xx[17] = 1100.0; yy[17] = 11.77;
                xx[18] = 1200.0; yy[18] = 13.15;
                xx[19] = 1300.0; yy[19] = 14.58;
                xx[20] = 1400.0; yy[20] = 16.02;
                break;
            case 6: //3 1/2 Nikel
                xx = new double[17];
                yy = new double[17];
                xx[1] = -325.0; yy[1] = -2.25;
                xx[2] = -300.0; yy[2] = -2.17;
                xx[3] = -200.0; yy[3] = -1.76;
                xx[4] = -100.0; yy[4] = -1.17;
                xx[5] = 0.0; yy[5] = -0.5;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.23;
                xx[8] = 200.0; yy[8] = 1.01;
                xx[9] = 300.0; yy[9] = 1.84;
                xx[10] = 400.0; yy[10] = 2.69;
                xx[11] = 500.0; yy[11] = 3.58;
                xx[12] = 600.0; yy[12] = 4.5;
                xx[13] = 700.0; yy[13] = 5.46;
                xx[14] = 800.0; yy[14] = 6.43;
                xx[15] = 900.0; yy[15] = 7.43;
                xx[16] = 1000.0; yy[16] = 8.41;
                break;
            case 7: //Aluminum
                xx = new double[13];
                yy = new double[13];
                xx[1] = -325.0; yy[1] = -4.68;
                xx[2] = -300.0; yy[2] = -4.46;
                xx[3] = -200.0; yy[3] = -3.44;
                xx[4] = -100.0; yy[4] = -2.27;
                xx[5] = 0.0; yy[5] = -0.97;
                xx[6] = 70.0; yy[6] = 0;
                xx[7] = 100.0; yy[7] = 0.46;
                xx[8] = 200.0; yy[8] = 2.0;
                xx[9] = 300.0; yy[9] = 3.67;
                xx[10] = 400.0; yy[10] = 5.39;
                xx[11] = 500.0; yy[11] = 7.17;
                xx[12] = 600.0; yy[12] = 9.03;
                break;
        }

        return BoganY2(xx.Length - 1, xx, yy, t);
    }
    /// <summary>
    /// Interpolates over points x[1..ub] in ascending order: linear from the first two points below
    /// x[1], linear from the last two at or above x[ub], and a quadratic step between. A value
    /// equal to x[ub] takes the upper branch and returns y[ub] exactly.
    /// </summary>
    private double BoganY2(int ub, double[] x, double[] y, double x1)
    {
        int i = 0;
        int l = 0;
        double dx1;
        double dx2;
        if (x1 < x[1])//if lower than lowest temperatue data
            return y[1] + (y[2] - y[1]) / (x[2] - x[1]) * (x1 - x[1]);
        else if (x[1] <= x1 && x1 < x[ub]) //if within the those of all
        {
            // Finds i with x[i] <= x1 < x[i+1]; the range check above guarantees one exists.
            for (l = 1; l <= ub - 1; l++) //to find range
            {
                if (x[l] <= x1 && x1 < x[l + 1])
                {
                    i = l;
                    break;
                }
            }

            //'NOTE : lesson 17/Chapter6 p107. this reference uses ' C = 0.5
            if (i == ub - 1) //in case of last data
            {
                // The last interval has no following point for a curvature term, so it stays
                // linear.
                dx1 = x[i + 1] - x[i];
                return y[i] + (y[i + 1] - y[i]) / dx1 * (x1 - x[i]);
            }
            else //in case of following case i < ub - 1
            {
                //determine dx1 and dx2 in figure 6-9
                dx1 = x[i + 1] - x[i];
                dx2 = x[i + 2] - x[i + 1];
                // Adds half the change of slope from this interval to the next, over dx1, times
                // (x1 - x[i])^2, so the curve starts at y[i] with this interval's slope. Carbon
                // steel at 392 F: i = 9, linear part 1.82 + 0.88/100 * 92 = 2.6296, correction
                // 0.5/100 * (0.0092 - 0.0088) * 92^2 = 0.0169, about 2.6465 in total.
                return y[i] + (y[i + 1] - y[i]) / dx1 * (x1 - x[i]) + 1.0 / 2 / dx1 * ((y[i + 2] - y[i + 1]) / dx2 - (y[i + 1] - y[i]) / dx1) * Math.Pow(x1 - x[i], 2);
            }
        }
        else //if upper than upper temperature data
            return y[ub - 1] + (y[ub] - y[ub - 1]) / (x[ub] - x[ub - 1]) * (x1 - x[ub - 1]);
    }
}
