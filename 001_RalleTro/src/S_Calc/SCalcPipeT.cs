/*
 * Computes the minimum required wall thickness of a pipe from design pressure, design temperature
 * and corrosion allowance, using a loaded material table, then recommends the thinnest listed
 * schedule that meets it. The UnitS setter fixes unitN and the conversion factors that every
 * displayed value and Calc depend on. DTemp, DPress and CA are held in the current units and are
 * converted back to °F, psi and inches inside the calculation. Material properties come from the
 * pipeMatl chosen through PMatl_MDESC. Calc first rescales the inputs if UnitS changed since
 * UnitS_Pre, then interpolates allowable stress, gathers the Y, E and W factors, applies mill
 * tolerance and picks a schedule through MinPipeSch and ReadPipeSch, storing results in BAStress,
 * PMatl_MinT and RecomSch.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RalleTro.S_Calc
{
    public class SCalcPipeT: IValidatableObject
    {
        /// <summary>
        /// Descriptions of every loaded material, in table order, filled by the constructor for
        /// selection lists; a chosen entry is fed back through PMatl_MDESC.
        /// </summary>
        public List<string> PMatl_MDESCs;
        /// <summary>
        /// Currently selected material row; every PMatl_* property reads from it, and the
        /// constructor sets it to the first table entry.
        /// </summary>
        private PipeMatl pipeMatl;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // PSize returns "-1" for a size it cannot interpret, so an unusable NPS is reported
            // against the NPS member.
            if (NPS.PSize() == "-1") { yield return new ValidationResult("You should input nominal pipe size.", new[] { nameof(NPS) }); }
        }

        /// <summary>
        /// Unit system name the current DTemp, DPress and CA were entered in; Calc compares it with
        /// UnitS to decide whether those inputs must be rescaled, then sets it equal to UnitS.
        /// </summary>
        public string UnitS_Pre { get; set; }
        public string UnitS
        {
            get
            {
                return this.unitS;
            }
            set
            {
                // Setting the unit name also resets unitN and all conversion factors, so it must
                // happen before reading any converted property or calling Calc.
                this.unitS = value;
                this.unitN = SCalc_Units.GetUnitN(value);
                switch (this.unitN)
                {
                    //Imperial
                    case 0:
                        // Imperial values are already in inches and psi, so every factor is 1.
                        this.conv_L2 = 1.0;
                        this.conv_A = 1.0;
                        this.conv_F = 1.0;
                        this.conv_M = 1.0;
                        this.conv_P = 1.0;
                        this.conv_S = 1.0;
                        break;
                    //SI
                    case 1:
                        // 25.4 mm per inch and 645.16 mm² per in² (25.4²); the remaining factors
                        // scale pound-force, foot-pound and psi values into this system's units.
                        this.conv_L2 = 25.4;
                        this.conv_A = 645.16;
                        this.conv_F = 4.44822190946;
                        this.conv_M = 1.3558180380034082;
                        this.conv_P = 6.8949237151093286;
                        this.conv_S = 6.8949237151093286;
                        break;
                    //MKS
                    case 2:
                        // MKS shares the millimetre length and area factors with SI but uses its
                        // own force, moment and pressure factors.
                        this.conv_L2 = 25.4;
                        this.conv_A = 645.16;
                        this.conv_F = 0.4535924;
                        this.conv_M = 0.13825496352;
                        this.conv_P = 0.07030865499542993;
                        this.conv_S = 0.07030865499542993;
                        break;
                }
            }
        }
        public string show_unit_temp
        {
            get
            {
                // Each show_unit_* property returns only the unit label for the current unitN and
                // does no conversion.
                return SCalc_Units.Get_unit_temp(this.unitN);
            }
        }
        public string show_unit_moment
        {
            get
            {
                return SCalc_Units.Get_unit_moment(this.unitN);
            }
        }
        public string show_unit_force
        {
            get
            {
                return SCalc_Units.Get_unit_force(this.unitN);
            }
        }
        public string show_unit_press
        {
            get
            {
                return SCalc_Units.Get_unit_press(this.unitN);
            }
        }
        public string show_unit_stress
        {
            get
            {
                return SCalc_Units.Get_unit_stress(this.unitN);
            }
        }
        public string show_unit_length2
        {
            get
            {
                return SCalc_Units.Get_unit_length2(this.unitN);
            }
        }
        public string show_unit_area
        {
            get
            {
                return SCalc_Units.Get_unit_area(this.unitN);
            }
        }
        /// <summary>
        /// Setting this selects the loaded material whose MDESC equals the value; all later PMatl_*
        /// reads and Calc use that row.
        /// </summary>
        [Display(Name = "Pipe Mat'l")]


        public string PMatl_MDESC
        {
            set { this.pipeMatl = pipeMatls.Find(r => r.MDESC == value); }
            get{return this.pipeMatl.MDESC;}
        }
        public string PMatl_Class
        {
            get { return this.pipeMatl.Class; }
        }
        public string PMatl_Notes
        {
            get { return this.pipeMatl.Notes; }
        }

        public string PMatl_Notes_Contents
        {
            get
            { 
                // Keeps each note whose number appears as a substring of the material's Notes
                // text.
                var r_Notes = b313Notes.Where(r => pipeMatl.Notes.Contains(r.No));
                int r_Count = r_Notes.Count();
                if (r_Notes.Count() > 0)
                {
                    string s = "";
                    string pre_No = "";
                    foreach (var r in r_Notes)
                    {
                        // Consecutive notes with the same number are joined so that only the first
                        // line shows the number and the rest are tab-indented beneath it; every
                        // entry begins with a line break.
                        if (pre_No == r.No) s += "\r\n\t" + r.Desc;
                        else s += "\r\n" + r.No + "\t" + r.Desc;
                        pre_No = r.No;
                    }
                    return s;
                }
                else return "";
            }
        }


        [Display(Name = "Title")]
        public string PMatl_Title
        {
            get { return this.pipeMatl.Title; }
        }
        [Display(Name = "Material")]
        public string PMatl_Material
        {
            get { return this.pipeMatl.Material; }
        }
        [Display(Name = "Category-1")]
        public string PMatl_Cate1
        {
            get { return this.pipeMatl.Cate1; }
        }
        [Display(Name = "Category-2")]
        public string PMatl_Cate2
        {
            get { return this.pipeMatl.Cate2; }
        }
        [Display(Name = "Description")]
        public string PMatl_Descr
        {
            get { return this.pipeMatl.Descr; }
        }
        [Display(Name = "P-No or S-No")]
        public string PMatl_PNO
        {
            get { return this.pipeMatl.PNO; }
        }

        [Display(Name = "Min. Temp.")]
        public string PMatl_MINTEMP
        {
            get
            {
                // Numeric minimum temperatures are stored in °F and are shown in °C rounded to
                // whole degrees for SI and MKS; for example 32 becomes 0. Non-numeric entries are
                // passed through unchanged.
                if (this.pipeMatl.MINTEMP.IsNumeric())
                {
                    if (unitN == 0) return this.pipeMatl.MINTEMP;
                    else
                    {
                        return ((this.pipeMatl.MINTEMP.ToDouble() - 32.0) * 5.0 / 9.0).ToString("0");
                    }
                }
                else return this.pipeMatl.MINTEMP;
            }
        }

        [Display(Name = "SMS-Tensile")]
        public double PMatl_SMTS
        {
            get
            {
                // Table strengths are multiplied by 1000 before the stress factor is applied; for
                // imperial units a stored 60 gives 60000.
                return Math.Round(this.pipeMatl.SMTS * 1000 * conv_S, 0);
            }
        }

        [Display(Name = "SMS-Yield")]
        public double PMatl_SMYS
        {
            get
            {
                return Math.Round(this.pipeMatl.SMYS  * conv_S * 1000, 0);
            }
        }

        [Display(Name = "Basic Quality Factor")]
        public double PMatl_E
        {
            get
            {
                return this.pipeMatl.E;
            }
        }

        /// <summary>
        /// Raw mill tolerance from the table, unaffected by IsZeroMT.
        /// </summary>
        public string PMatl_MT_DB{
            get
            {
                return this.pipeMatl.MT;
            }
        }
        [Display(Name = "Mill Tolerance")]
        public string PMatl_MT
        {
            get
            {
                // When IsZeroMT is set, this returns "0", which makes Calc take its branch without
                // mill tolerance.
                if (IsZeroMT) return "0";
                else return this.pipeMatl.MT;
            }
        }

        
        /// <summary>
        /// Basic Allowable Stress [PSI]
        /// </summary>
        private double Get_BA_PSI()
        {
            // DTemp is in °C for SI and MKS, so it is converted to °F to match the table's
            // temperature column.
            double d_gage_TempF = this.DTemp;
            if (unitN == 1 || unitN == 2)
            {
                d_gage_TempF = (d_gage_TempF * 9.0 / 5.0) + 32.0;
            }
            double tem = -1;
            // Temps and BAS are parallel comma-separated lists; BAS values are multiplied by 1000
            // to give psi.
            List<double> temps = this.pipeMatl.Temps.Split(',').Select(r => r.ToDouble()).ToList();
            List<double> bass = this.pipeMatl.BAS.Split(',').Select(r => r == null ? 0.0 : r.ToDouble()).ToList();
            // At or below the first tabulated temperature, the first stress is used with no
            // interpolation.
            if (d_gage_TempF <= temps[0]) tem = 1000 * bass[0];
            else
            {
                // Finds the first bracket whose upper temperature reaches the design temperature
                // and interpolates linearly. With temps 100,200 and stresses 20,18.9, 150 °F gives
                // d_fac 0.5 and 1000*(0.5*20+0.5*18.9) = 19450. Above the last temperature no
                // bracket matches, so -1 is returned, and Calc reports ERR for that case.
                for (int i = 1; i < temps.Count; i++)
                {
                    if (d_gage_TempF <= temps[i])
                    {
                        double d_fac = (d_gage_TempF - temps[i-1])/(temps[i]-temps[i-1]);
                        tem = 1000 * ((1- d_fac)*bass[i-1] +  d_fac* bass[i]);
                        break;
                    }
                }
            }
            return tem;
        }

        [Display(Name = "Allow. Stress")]
        public string BAStress
        {
            // Written by Calc with the interpolated stress in current units: whole numbers for
            // imperial and SI, two decimals for MKS.
            get;set;
        }
        public List<string> TempBAs
        {
            get
            {
                string tmp = "";
                string tem = "";
                List<string> ss = new List<string>();
                string temp = "Temp. (" + this.show_unit_temp + ")";
                string tmpr = "Stress (" + this.show_unit_press + ")";
                // Right-aligns the temperature in an 18-character column and the stress in a
                // 20-character column. Spaces become non-breaking so the padding is not collapsed
                // or wrapped when displayed.
                string s = new string(' ', 18 - temp.Length) + temp + new string(' ', 20 - tmpr.Length) + tmpr;
                s = s.Replace(" ", "\u00A0");
                ss.Add(s);

                // Splits the same parallel Temps and BAS lists used by Get_BA_PSI, one row per
                // tabulated temperature.
                string[] temps = this.pipeMatl.Temps.Split2(",");
                string[] tems = this.pipeMatl.BAS.Split2(",");
                string s_fm = "0";
                switch (this.unitN)
                {
                    case 0:
                        s_fm = "0";
                        break;
                    case 1:
                        s_fm = "0";
                        break;
                    case 2:
                        s_fm = "0.00";
                        break;
                }
                for(int i = 0; i < temps.Length; i++)
                {
                    switch (this.unitN)
                    {
                        //Imperial
                        case 0:
                            tmp = temps[i];
                            break;
                        //SI
                        case 1:
                            // Table temperatures are in °F and are shown in whole °C for SI and
                            // MKS.
                            tmp = ((temps[i].ToDouble() - 32.0) * 5.0 / 9.0).ToString("0");
                            break;
                        //MKS
                        case 2:
                            tmp = ((temps[i].ToDouble() - 32.0) * 5.0 / 9.0).ToString("0");
                            break;
                    }
                    // Stress is shown as BAS*1000 psi scaled by conv_P, with two decimals only for
                    // MKS.
                    tem = (tems[i].ToDouble()*1000 * conv_P).ToString(s_fm);
                    s = new string(' ', 18-tmp.Length) + tmp + new string(' ', 20 - tem.Length) + tem;
                    s = s.Replace(" ", "\u00A0");
                    ss.Add(s);
                }
                // A fixed closing line is appended after the rows.
                ss.Add("** END **");
                return ss;
            }
        }

        [Display(Name = "Y Factor")]
        public double PMatl_Y
        {
            get
            {
                double tmp = 0.0;
                // The Y coefficient depends on the material category and on design temperature.
                // DTemp is compared in °F for imperial and in °C otherwise, with paired limits
                // 900/482, 950/510, 1050/566 and 1100/593.
                switch (this.pipeMatl.Cate2)
                {
                    case "Ferritic Steels":
                        switch (unitN)
                        {
                            case 0:
                                // Ferritic: 0.4 up to 900 °F, 0.5 up to 950 °F, 0.7 above that.
                                if (DTemp <= 900) tmp = 0.4;
                                else if (DTemp > 900 && DTemp <= 950) tmp = 0.5;
                                else if (DTemp > 950 && DTemp <= 1000) tmp = 0.7;
                                else if (DTemp > 1000 && DTemp <= 1050) tmp = 0.7;
                                else if (DTemp > 1050 && DTemp <= 1100) tmp = 0.7;
                                else if (DTemp > 1100) tmp = 0.7;
                                break;
                            default:
                                if (DTemp <= 482) tmp = 0.4;
                                else if (DTemp > 482 && DTemp <= 510) tmp = 0.5;
                                else if (DTemp > 510 && DTemp <= 538) tmp = 0.7;
                                else if (DTemp > 538 && DTemp <= 566) tmp = 0.7;
                                else if (DTemp > 566 && DTemp <= 593) tmp = 0.7;
                                else if (DTemp > 593) tmp = 0.7;
                                break;

                        }
                        break;
                    case "Austenitic Steels":
                        switch (unitN)
                        {
                            case 0:
                                // Austenitic: 0.4 up to 1050 °F, 0.5 up to 1100 °F, 0.7 above
                                // that.
                                if (DTemp <= 900) tmp = 0.4;
                                else if (DTemp > 900 && DTemp <= 950) tmp = 0.4;
                                else if (DTemp > 950 && DTemp <= 1000) tmp = 0.4;
                                else if (DTemp > 1000 && DTemp <= 1050) tmp = 0.4;
                                else if (DTemp > 1050 && DTemp <= 1100) tmp = 0.5;
                                else if (DTemp > 1100) tmp = 0.7;
                                break;
                            default:
                                if (DTemp <= 482) tmp = 0.4;
                                else if (DTemp > 482 && DTemp <= 510) tmp = 0.4;
                                else if (DTemp > 510 && DTemp <= 538) tmp = 0.4;
                                else if (DTemp > 538 && DTemp <= 566) tmp = 0.4;
                                else if (DTemp > 566 && DTemp <= 593) tmp = 0.5;
                                else if (DTemp > 593) tmp = 0.7;
                                break;
                        }

                        break;
                    default:
                        // Every other category uses 0.4 regardless of temperature.
                        tmp = 0.4;
                        break;
                }
                return tmp;

            }
        }

        [Display(Name = "Weld J. Red. Factor")]
        public double PMatl_W
        {
            get
            {
                double tmp = 0.0;
                switch (unitN)
                {
                    case 0:
                        // Weld joint factor is 1.0 up to 950 °F (510 °C) and falls linearly to 0.5
                        // at 1500 °F (815 °C). For example, 1225 °F gives 275/550 + 0.5*275/550 =
                        // 0.75. Above the range, -1.0 is returned.
                        if (DTemp <= 950) tmp = 1.0;
                        else if (DTemp > 950 && DTemp <= 1500) tmp = 1.0*(1500-DTemp)/550 + 0.5*(DTemp - 950)/550;
                        else tmp = -1.0;
                        break;
                    default:
                        // Same interpolation in °C: 662.5 °C gives 152.5/305 + 0.5*152.5/305 =
                        // 0.75.
                        if (DTemp <= 510) tmp = 1.0;
                        else if (DTemp > 510 && DTemp <= 815) tmp = 1.0 * (815 - DTemp) / 305 + 0.5 * (DTemp - 510) / 305;
                        else tmp = -1.0;
                        break;
                }
                return tmp;

            }
        }
        
        /// <summary>
        /// Written by Calc: required thickness in mm (two decimals) or inches (three decimals), or
        /// "ERR".
        /// </summary>
        [Display(Name = "Min. Thk.")]
        public string PMatl_MinT{get;set;}
        /// <summary>
        /// Written by Calc as "schedule / thickness", "NA" when no listed schedule is thick enough,
        /// or empty when no thickness was computed.
        /// </summary>
        [Display(Name = "Recomm. Sch./Thk.")]
        public string RecomSch { get; set; }


        public string OD
        {
            get
            {
                // OD_inch gives the outside diameter in inches; it is shown to three decimals in
                // inches for imperial and to one decimal in mm otherwise, and "ERR" is returned
                // for an unrecognised size or a non-positive diameter.
                if (NPS.PSize() != "-1")
                {
                    double r = NPS.OD_inch();
                    if (r > 0)
                    {
                        if (this.unitN == 0) return (r * this.conv_L2).ToString("0.000");
                        else return (r * this.conv_L2).ToString("0.0");
                    }
                    else return "ERR";
                }
                else return "ERR";
            }
        }
        /// <summary>
        /// Defaults describe SI and match the SI case of the UnitS setter, so the factors are
        /// consistent before UnitS is ever assigned.
        /// </summary>
        private string unitS = "SI";
        private int unitN = 1;//0: imperial, 1: SI, 2: MKS

        //Converting

        private double conv_L2 = 25.4;
        /// <summary>
        /// Fields stay at these SI values until the UnitS setter overwrites them.
        /// </summary>
        private double conv_A = 645.16;
        private double conv_F = 4.44822190946;
        private double conv_M = 1.3558180380034082;
        private double conv_P = 6.8949237151093286;
        private double conv_S = 6.8949237151093286;

        /// <summary>
        /// Construction codes offered for selection; only one is listed.
        /// </summary>
        public List<string> Codes = new List<string>() { "B31.3"  };
        [Display(Name = "Construction Code")]
        public string Code { get; set; } = "B31.3";
        List<B313Note> b313Notes = new List<B313Note>();
        [Display(Name = "Design Temp.")]
        [Required]
        public double DTemp { get; set; } = 200;
        [Display(Name = "Design Press.")]
        [Required]
        public double DPress { get; set; } = 1000;
        [Display(Name = "Zero MT")]
        public bool IsZeroMT { get; set; } = false;
        /// <summary>
        /// Nominal size text, interpreted through the PSize, OD_inch and PSize_NPS extensions.
        /// </summary>
        public string NPS { get; set; } = "10";
        [Display(Name = "Corr. Allow.")]
        public double CA { get; set; } = 1.5;
        List<PipeMatl> pipeMatls = new List<PipeMatl>();
        public SCalcPipeT()
        {
            // Loads the material table and notes; selecting the first row ensures the PMatl_*
            // getters have a row to read before any selection is made.
            PipeMatl.ReadB313Matls_2010(pipeMatls);
            pipeMatl = pipeMatls.First();
            PMatl_MDESCs = pipeMatls.Select(r => r.MDESC).ToList();
            B313Note.ReadB313Notes(this.b313Notes);
        }
        private void ReadPipeSch(string nPS, ref string[] schs, ref bool nA)
        {
            // Normalises the size to a canonical text; several case labels accept alternative
            // spellings of the same size, such as "1-1/2", "1.5" and "1 1/2".
            nPS = nPS.PSize().PSize_NPS();
            switch (nPS)
            {
                case "1/8":
                    // Each entry is ordered from thinnest to thickest; an entry with commas lists
                    // designations that share one wall thickness.
                    schs = new string[] { "10S", "STD, 40, 40S", "XS, 80, 80S" };
                    break;
                case "1/4":
                    schs = new string[] { "10S", "STD, 40, 40S", "XS, 80, 80S" };
                    break;
                case "3/8":
                    schs = new string[] { "10S", "STD, 40, 40S", "XS, 80, 80S" };
                    break;
                case "1/2":
                case "0.5":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "3/4":
                case "0.75":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "1":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "1.1/4":
                case "1-1/4":
                case "1 1/4":
                    schs = new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "1.1/2":
                case "1-1/2":
                case "1.5":
                case "1 1/2":
                    schs = new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "2":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "2.1/2":
                case "2-1/2":
                case "2 1/2":
                    schs = new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "3":
                    schs = new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "160", "XXS" };
                    break;
                case "3.1/2":
                case "3-1/2":
                case "3 1/2":
                    schs = new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S" };
                    break;
                case "4":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "120", "160", "XXS" };
                    break;
                case "5":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "120", "160", "XXS" };
                    break;
                case "6":
                    schs =        new string[] { "5S", "10S", "STD, 40, 40S", "XS, 80, 80S", "120", "160", "XXS" };
                    break;
                case "8":
                    schs =        new string[] { "5S", "10S", "20", "30", "STD, 40, 40S", "60", "XS, 80, 80S", "100", "120", "140", "XXS", "160" };
                    break;
                case "10":
                    schs =        new string[] { "5S", "10S", "20", "30", "STD, 40, 40S", "60, 80S, XS","80", "100", "120", "140, XXS", "160" };
                    break;
                case "12":
                    schs =        new string[] { "5S", "10S", "20", "30", "STD, 40S", "40", "XS", "60", "80", "100", "120, XXS", "140", "160" };
                    break;
                case "14":
                    schs =        new string[] { "5S", "10S", "20", "STD, 30", "40", "XS", "60", "80", "100", "120", "140", "160" };
                    break;
                case "16":
                    schs =        new string[] { "5S", "10S", "10", "20", "STD, 30", "40, XS", "60", "80", "100", "120", "140", "160" };
                    break;
                case "18":
                    schs =        new string[] { "5S", "10S", "10", "20", "STD", "30", "XS", "40", "60", "80", "100", "120", "140", "160" };
                    break;
                case "20":
                    schs =        new string[] { "5S", "10S", "10", "STD, 20", "30, XS", "40", "60", "80", "100", "120", "140", "160" };
                    break;
                case "22":
                    schs =        new string[] { "5S", "10S", "10", "STD, 20", "30, XS", "60", "80", "100", "120", "140", "160" };
                    break;
                case "24":
                    schs = new string[] { "5S", "10, 10S", "STD, 20", "XS", "30", "40", "60", "80", "100", "120", "140", "160" };
                    break;
                case "26":
                    schs =        new string[] { "10", "STD", "20, XS" };
                    break;
                case "28":
                    schs =        new string[] { "10", "STD", "20, XS", "30" };
                    break;
                case "30":
                    schs =        new string[] { "5S", "10, 10S", "STD", "20, XS", "30" };
                    break;
                case "32":
                    schs =        new string[] { "10", "STD", "20, XS", "30", "40" };
                    break;
                case "34":
                    schs =        new string[] { "10", "STD", "20, XS", "30", "40" };
                    break;
                case "36":
                    schs =        new string[] { "10", "STD", "20, XS", "30", "40" };
                    break;
                case "42":
                    schs =        new string[] { "STD", "20, XS" };
                    break;
                default:
                    // Unknown sizes leave schs untouched and set nA so the caller reports "NA".
                    nA = true;
                    break;
            }
        }

        private void MinPipeSch(string lNPS, double lPthk, ref string lPSch, ref double lPthk2)
        {
            bool d_CheckFail = false;
            // An empty size returns without touching lPSch or lPthk2, so the caller keeps its
            // initial values.
            if (lNPS == "") return;
            string[] ss = new string[] { "0" };
            ReadPipeSch(lNPS, ref ss, ref d_CheckFail);
            lPSch = "NA";
            if (d_CheckFail == false)
            {
                // Checks schedules thinnest first and keeps the first whose tabulated thickness
                // for the first designation in its group reaches the required thickness. For
                // example, with a required 0.30 in, a 0.25 in schedule is skipped and a 0.365 in
                // schedule is taken. If none is thick enough, lPSch stays "NA" and lPthk2 holds
                // the last thickness checked.
                for (int y = 0; y < ss.Length; y++)
                {
                    string[] s2 = ss[y].Split2(",");
                    lPthk2 = MyFunctions.PipeThk_inch(lNPS, s2[0]);
                    if (lPthk2 >= lPthk)
                    {
                        lPSch = ss[y];
                        return;
                    }
                }
            }
            else
            {
                lPSch = "NA";
            }
        }
        public void Calc()
        {
            // Rescales the inputs once when the unit system changed since the last run; setting
            // UnitS_Pre at the end stops the next Calc from converting them again.
            if (this.UnitS != this.UnitS_Pre)
            {
                int lUnitN_pre = SCalc_Units.GetUnitN(this.UnitS_Pre);
                int lUnitN = SCalc_Units.GetUnitN(this.UnitS);
                int lega = lUnitN == 2 ? 2 : 0;//MKS
                // Pressure is divided by the previous system's factor and multiplied by the new
                // one, then rounded to two decimals for MKS and to whole numbers otherwise.
                DPress = Math.Round((DPress / SCalc_Units.Get_covf_press(lUnitN_pre) * SCalc_Units.Get_covf_press(lUnitN)), lega);
                if ((lUnitN_pre == 1 || lUnitN_pre == 2) && lUnitN == 0)
                {
                    // °C to °F when moving to imperial and °F to °C when leaving it; SI and MKS
                    // both use °C, so switching between them leaves DTemp unchanged.
                    DTemp = Math.Round((DTemp * 9.0 / 5.0) + 32.0, 0);
                }
                else if (lUnitN_pre == 0 && (lUnitN == 1 || lUnitN == 2))
                {
                    DTemp = Math.Round((DTemp - 32.0) * 5.0 / 9.0, 0);
                }
                // Corrosion allowance keeps three decimals in inches and two in mm.
                int lega2 = lUnitN == 0 ? 3 : 2;
                //CA input in this.UnitS_Pre
                CA = Math.Round((CA / SCalc_Units.Get_covf_length2(lUnitN_pre) * SCalc_Units.Get_covf_length2(lUnitN)), lega2);
                this.UnitS_Pre = this.UnitS;
            }

            string pSch;
            double pthk;
            double cCorr;
            double Basic_Stress_PSI;
            double pipe_DP;
            double y_Fac;
            double E_Fac;
            double wFac;
            double pipe_OD;
            double mT;
            pSch = "";
            pthk = 0;
            cCorr = 0;
            mT = 0;
            // Everything below works in psi, inches and °F; results are multiplied back by conv_S
            // or conv_L2 only when formatted.
            Basic_Stress_PSI = Get_BA_PSI();
            if (unitN == 0 || unitN == 1) this.BAStress = (Basic_Stress_PSI * conv_S).ToString("0");
            else this.BAStress = (Basic_Stress_PSI * conv_S).ToString("0.00");
            pipe_DP = DPress/conv_P;
            y_Fac = this.PMatl_Y;
            E_Fac = this.PMatl_E;
            wFac = this.PMatl_W;
            pipe_OD = NPS.OD_inch();
            // Converts the corrosion allowance to inches to match pipe_OD from OD_inch.
            cCorr = this.CA/conv_L2;

            // A non-positive stress, including the -1 returned above the table range, produces
            // "ERR" and leaves mT at 0.
            if (Basic_Stress_PSI > 0)
            {
                switch (this.PMatl_MT)
                {
                    case "12.5%":
                        // Pressure thickness P·D/(2(S·E·W + P·Y)) plus corrosion allowance,
                        // grossed up for a 12.5% under-tolerance. With P 1000 psi, D 10.75 in, S
                        // 20000, E and W 1, Y 0.4 and no allowance: 5375/20400 = 0.2635 in, and
                        // 0.2635/0.875 = 0.3011 in.
                        mT = (pipe_DP * pipe_OD / 2.0 / (Basic_Stress_PSI * E_Fac * wFac + pipe_DP * y_Fac) + cCorr) / (1.0 - 0.125);
                        break;
                    case "0":
                        mT = (pipe_DP * pipe_OD / 2.0 / (Basic_Stress_PSI * E_Fac * wFac + pipe_DP * y_Fac) + cCorr);
                        break;
                    default:
                        // Absolute tolerances are written as "inches/millimetres" with unit
                        // suffixes. "0.02in/0.5mm" becomes ["0.02", "0.5"]: imperial adds 0.02 in,
                        // while SI and MKS add 0.5/25.4 = 0.0197 in.
                        string[] ss = this.PMatl_MT.Replace("in.", "").Replace("mm.", "").Replace("in", "").Replace("mm", "").Split('/');
                        if (ss.Length == 2)
                        {
                            double tmp = 0.0;
                            switch (unitN)
                            {
                                case 0:                                    
                                    tmp = ss[0].ToDouble();
                                    break;
                                default:
                                    tmp = ss[1].ToDouble() / 25.4;//inch;
                                    break;
                            }
                            mT = pipe_DP * pipe_OD / 2.0 / (Basic_Stress_PSI * E_Fac * wFac + pipe_DP * y_Fac) + cCorr + tmp;
                        }
                        else
                        {
                            // A tolerance that does not split into two parts leaves mT at 0, so no
                            // schedule is recommended.
                            this.PMatl_MinT = "ERR";
                        }
                        break;
                }
            }
            else
            {
                this.PMatl_MinT = "ERR";
            }
            //SI mm, MKS mm, Imperial inch
            if (mT > 0)
            {
                string CCorr_fm = "0.00";
                if (this.unitN == 0) CCorr_fm = "0.000";
                // A positive result overwrites any earlier "ERR" and is shown in mm for SI and MKS
                // and in inches for imperial.
                this.PMatl_MinT = (mT * conv_L2).ToString(CCorr_fm);
                // mT is still in inches here, matching the inch thicknesses MinPipeSch compares
                // against.
                MinPipeSch(NPS, mT, ref pSch, ref pthk);
                if (pSch != "NA")
                {
                    this.RecomSch = pSch + " / " + (pthk * conv_L2).ToString(CCorr_fm);
                }
                else
                {
                    this.RecomSch = pSch;
                }
            }
            else
            {
                // Clears the previous recommendation when no thickness was computed.
                RecomSch = "";
            }
        }
    }

}
