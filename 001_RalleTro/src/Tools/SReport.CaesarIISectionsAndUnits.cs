/*
 * Splits a CAESAR II text report into titled sections and then parses its input-units section into
 * a table of unit names and conversion factors. TableFill_Ready_CAESARII runs first: it strips
 * header and blank lines from the caller's list, records each recognised title's code number and
 * start line in CAESARIICates, and derives each section's end line. TableFill_INPUT_UNITS_CAESARII
 * gets p1 and p2 from _ReturnRange for code 18 and reads one unit row per line into
 * INPUT_UNITS_TBL. It also sets shared unit fields such as COOR_UNIT_L, FUNITS and STUNITS.
 * Factors printed with too few digits are then snapped to fixed full values through
 * AssignTargetValIfNear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RalleTro.Extensions;
using Xbim.Ifc4.Kernel;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Changes the caller's list in place, because RemoveAll works on the passed List object.
        /// As a result, every SLN and ELN stored in CAESARIICates is an index into the filtered
        /// list, not into the raw file.
        /// </summary>
        public void TableFill_Ready_CAESARII(List<String> textlines, ref String errMsg)
        {

            //檔案內容資訊確認
            var vcada = from r in textlines where r.Trim().StartsWith("CAESAR II ") && r.Contains("Ver") && r.Contains("(Build ") select r;
            // Only the first matching header line supplies the version. If there is none,
            // C2_SOURCE_VER keeps whatever value it already had.
            if (vcada.Count() > 0)
            {
                // Takes the text between "Ver." and "(Build", then keeps only the part before its
                // first dot. For example, a version text of 2019.00 yields 2019.
                String pv = vcada.First().EXTBETWEEN("Ver.", "(Build");
                pv=pv.Split2(".")[0]; 
                // A non-numeric result leaves C2_SOURCE_VER unchanged instead of failing.
                if (pv.IsNumeric()) C2_SOURCE_VER= pv.ToDouble();

            
                           
            }

            // This removal must come after the version lookup above, since the version is read
            // from these very header lines.
            textlines.RemoveAll(r => r.Trim().StartsWith("CAESAR II ") && r.Contains("Ver") && r.Contains("(Build "));
            textlines.RemoveAll(r => r.Trim().StartsWith("Jobname: "));
            textlines.RemoveAll(r => r.Trim().StartsWith("Licensed To: "));
            // Blank lines are dropped too, so section start lines count only non-blank, non-header
            // lines.
            textlines.RemoveAll(r => r.Trim() == "");


            // LCodeNO holds the code of the last recorded section, so a title is added only when
            // its code differs from the previous one.
            int LCodeNO = 0;
            // CodeNO is not reset on each line. It keeps the last title's code until another title
            // appears, so the check below is true only on the title line itself.
            int CodeNO = 0;
            // Clearing first means a repeated call builds a fresh section list rather than
            // appending to an old one.
            CAESARIICates.Clear();
            // Indices here are into the already filtered list, which is what makes SLN consistent
            // with later range lookups.
            for (int i = 0; i < textlines.Count; i++)
            {

                // PGMVer is set only once, from the first remaining line that contains "Ver."
                // somewhere past its first character. The CAESAR II header lines were removed
                // above, so they cannot supply it. Four characters after "Ver." are kept.
                if (String.IsNullOrEmpty(PGMVer))
                {
                    //* CAESAR II PROGRAM VERSION 2014 R 2   (Build 14.00.00.00)
                    if (textlines[i].IndexOf("Ver.") > 0) PGMVer = (textlines[i].EXTAFTER("Ver.").Left(4));
                }

                // Titles are matched against the whole trimmed line, so a title with any extra
                // text on the same line is not recognised. The numbers assigned are the keys later
                // used to look a section up by code.
                switch (textlines[i].Trim())
                {
                    case "DISPLACEMENTS REPORT: Nodal Movements":
                        CodeNO = 1; break;
                    case "RESTRAINTS REPORT: Loads On Restraints":
                        CodeNO = 2; break;
                    case "RESTRAINTS EXTENDED REPORT: Loads On Restraints":
                        CodeNO = 3; break;
                    //RESTRAINT SUMMARY REPORT: Loads On Restraints
                    case "RESTRAINT SUMMARY REPORT: Loads On Restraints":
                        CodeNO = 4; break;
                    //Restraint Summary Extended Report
                    case "RESTRAINT SUMMARY EXTENDED REPORT: Loads On Restraints":
                        CodeNO = 5; break;
                    //RESTRAINT-DISPLACEMENT REPORT, Loads on Restraints
                    case "RESTRAINT-DISPLACEMENT REPORT, Loads on Restraints":
                        // Shares code 5 with the summary extended report. If both titles occur
                        // with no other title between them, only the first is recorded as a
                        // section.
                        CodeNO = 5; break;
                    case "GLOBAL ELEMENT FORCES REPORT: Forces on Elements":
                        CodeNO = 6; break;
                    case "GLOBAL ELEMENT FORCES EXTENDED REPORT: Forces on Elements":
                        CodeNO = 7; break;
                    case "LOCAL ELEMENT FORCES REPORT: Forces on Elements":
                        CodeNO = 8; break;
                    case "STRESSES REPORT: Stresses on Elements":
                        CodeNO = 9; break;
                    case "STRESSES EXTENDED REPORT: Stresses on Elements":
                        CodeNO = 10; break;
                    case "STRESS SUMMARY REPORT: Highest Stresses Mini Statement":
                    case "STRESS SUMMARY (LEGACY) REPORT: Highest Stresses Mini Statement":
                        // Both stress summary title variants map to the same code 11.
                        CodeNO = 11; break;
                    case "CODE COMPLIANCE REPORT: Code Stresses on Elements":
                        CodeNO = 12; break;
                    case "HANGER REPORT":
                        CodeNO = 121; break;
                    case "Job Description:":
                        CodeNO = 131; break;
                    case "PIPE DATA":
                        CodeNO = 13; break;
                    case "NODENAMES":
                        CodeNO = 132; break;
                    case "MATERIAL Changes:":
                        CodeNO = 14; break;
                    case "BEND ELEMENTS":
                        CodeNO = 15; break;
                    case "RIGIDS":
                        CodeNO = 16; break;
                    case "REDUCERS":
                        CodeNO = 161; break;
                    // Matched with its exact inner spacing, including the column headers on the
                    // same line.
                    case "RESTRAINTS                               Len        MU":
                        CodeNO = 17; break;
                    case "HANGER CONTROL AND LOCATION DATA":
                        CodeNO = 171; break;
                    case "WRC 297  FLEXIBLE NOZZLES":
                        CodeNO = 172; break;
                    case "INPUT UNITS USED...":
                        CodeNO = 18; break;
                    case "EXECUTION CONTROL PARAMETERS":
                        CodeNO = 19; break;
                    case "COORDINATE REPORT":
                        CodeNO = 20; break;
                    // The two spaces between "II" and "LOAD" are part of the match.
                    case "CAESAR II  LOAD CASE REPORT":
                        CodeNO = 201; break;
                    case "LISTING OF STATIC LOAD CASES FOR THIS ANALYSIS":
                        CodeNO = 21; break;
                    case "TABLE OF CONTENTS -- STATIC OUTPUT":
                        CodeNO = 22; break;

                }


                //紀錄 title 所在行數 ，並確認最後一行
                if (CodeNO != 0 && CodeNO != LCodeNO)
                {
                    // SLN is the title's index in the filtered list. ELN is filled in after the
                    // scan, once all start lines are known.
                    CAESARIICates.Add(new CAESARIICate { CodeNO = CodeNO, SLN = i });
                    // Updating LCodeNO here stops the same section from being added again on every
                    // following line.
                    LCodeNO = CodeNO;
                }



            }


            //建立區域
            if (CAESARIICates != null)
            {
                // LELN carries the end line for the next section visited. A value of 0 marks that
                // no section has been visited yet.
                int LELN = 0;
                // Walking sections from the highest start line down lets each one take its end
                // from the section that follows it. Example with starts 10, 50, 90 in a 120-line
                // list: 90 gets ELN 119, 50 gets 91, and 10 gets 51.
                foreach (CAESARIICate CAi in CAESARIICates.OrderByDescending(r => r.SLN))
                {
                    // LELN is SLN + 1, which is at least 1, so this branch is taken only for the
                    // last-starting section, which runs to the final line.
                    if (LELN == 0) CAi.ELN = textlines.Count - 1;
                    else CAi.ELN = LELN;
                    // Each earlier section therefore ends one line past the next section's title
                    // line.
                    LELN = CAi.SLN + 1;
                }
            }


        }



        /// <summary>
        /// Reads the rows of the input units section into a new INPUT_UNITS_TBL. As side effects it
        /// sets COOR_UNIT_L, DISUNITS, DIS_NUM_FORMAT, FUNITS, MUNITS, STUNITS, TUNITS and PUNITS.
        /// textlines must be indexed the same way as the range _ReturnRange gives for code 18.
        /// </summary>
        public void TableFill_INPUT_UNITS_CAESARII(List<String> textlines, ref String errMsg)
        {
            // Code 18 is the key TableFill_Ready_CAESARII assigns to the "INPUT UNITS USED..."
            // title.
            int CodeNO = 18;
            int p1 = 0; // p1 開始位置
            int p2 = 0; // p2 結束位置
            String stemp = "";

            //[INPUT_UNITS_TBL]
            //        JOBNAME text     
            //        NAME text     
            //        UNIT_L text     
            //        LENGTH text     
            //        LENGTH_CONVF float     
            //        FORCE text     
            //        FORCE_CONVF float     
            //        MASS_DYN text     
            //        MASS_DYN_CONVF float     
            //        MOMENT_IN text     
            //        MOMENT_IN_CONVF float     
            //        MOMENT_OUT text     
            //        MOMENT_OUT_CONVF float     
            //        STRESS text     
            //        STRESS_CONVF float     
            //        TEMP text     
            //        TEMP_CONVF float     
            //        PRESSURE text     
            //        PRESSURE_CONVF float     
            //        ELASTIC text     
            //        ELASTIC_CONVF float     
            //        PIPE_DENSITY text     
            //        PIPE_DENSITY_CONVF float     
            //        INSUL_DENSITY text     
            //        INSUL_DENSITY_CONVF float     
            //        FLUID_DENSITY text     
            //        FLUID_DENSITY_CONVF float     
            //        TRANS_STIFF text     
            //        TRANS_STIFF_CONVF float     
            //        ROTAT_STIFF text     
            //        ROTAT_STIFF_CONVF float     
            //        UNIFORM_LOAD text     
            //        UNIFORM_LOAD_CONVF float     
            //        G_LOAD text     
            //        G_LOAD_CONVF float     
            //        WIND_LOAD text     
            //        WIND_LOAD_CONVF float     
            //        ELEVATION text     
            //        ELEVATION_CONVF float     
            //        COMP_LEN text     
            //        COMP_LEN_CONVF float     
            //        DIAMETER text     
            //        DIAMETER_CONVF float     
            //        WALL_THK text     
            //        WALL_THK_CONVF float     

            this.INPUT_UNITS_TBL = new INPUT_UNITS_TBL();
            // _ReturnRange fills p1 and p2 for code 18, and the loop below reads from p1 up to but
            // not including p2. If p1 stays 0, no row is parsed, but the correction pass at the
            // end still runs.
            _ReturnRange(CodeNO, ref p1, ref p2);


            //1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890
            //                                UNITS= kN C (Nominal Pipe Schedule Values)
            //                                NOM/SCH INPUT=CURRENT
            //                                LENGTH             mm
            //                                LENGTH     .0254 x mm
            //                                FORCE              newtons
            //                                FORCE         .1339483 x newtons
            //                                MASS(dynamics)     kg
            //                                MASS(dynamics) .0012 x kg
            //                                MOMENTS(INPUT)     foot-newtons
            //                                MOMENTS(INPUT) .00423339 x foot-newtons
            //                                MOMENTS(OUTPUT)    foot-newtons
            //                                MOMENTS(OUTPUT) .00423339 x foot-newtons
            //                                STRESS             kg./sq.mm.
            //                                STRESS       9.80665 x kg./sq.mm.
            //                                TEMP. SCALE        degrees K.
            //                                TEMP. SCALE degrees K. x 1.8
            //                                PRESSURE           kpa
            //                                PRESSURE           psig
            //                                ELASTIC MODULUS    kg./sq.mm.
            //                                ELASTIC MODULUS      9.80665 x kg./sq.mm.
            //                                PIPE DENSITY       kg./cu.mm.
            //                                PIPE DENSITY        27.68 x kg./cu.mm.
            //                                INSUL. DENS.       kg./cu.mm.
            //                                INSUL. DENS.        27.68 x kg./cu.mm.
            //                                FLUID DENSITY      kg./cu.mm.
            //                                FLUID DENSITY       27.68 x kg./cu.mm.
            //                                TRANSL. STIF       kn/mm
            //                                TRANSL. STIF      175.127 x kn/mm
            //                                ROTATIONAL STIF    in.lb./deg.
            //                                ROTATIONAL STIF     .11298 x in.lb./deg.
            //                                UNIFORM LOAD       kg./mm
            //                                UNIFORM LOAD       1.75127 x kg./mm
            //                                G LOAD             g's
            //                                G LOAD             g's
            //                                WIND LOAD          kpa
            //                                WIND LOAD            6.89476 x kpa
            //                                ELEVATION          inches
            //                                ELEVATION         8.33333E-2 x inches
            //                                COMPOUND LENGTH    inches
            //                                COMPOUND LENGTH   8.33333E-2 x inches
            //                                DIAMETER           mm
            //                                WALL THICKNESS     mm

            //SN   U                        S             CONVF         US           US_CONVF           US*CONVF
            //1    UNITS=                   N                C  (Nominal P
            //2    NOM / SCH INPUT =        Nominal          (Nomin
            //3    LENGTH                   mm                           LENGTH                                       .0254 x mm
            //4    FORCE                    newtons                      FORCE                                        .1339483 x n
            //5    MASS(dynamics)           kg                           MASS(dynamics)                               .0012 x kg.
            //6    MOMENTS(INPUT)           foot - newtons               MOMENTS(INPUT)                               .00423339 x f
            //7    MOMENTS(OUTPUT)          foot - newtons               MOMENTS(OUTPUT)                              .00423339 x f
            //8    STRESS                   kg./ sq.mm.                  STRESS                                    9.80665 x
            //9    TEMP.SCALE               degrees C.                   TEMP.SCALE                               1.8 x degrees K.
            //10   PRESSURE                 kpa                           PRESSURE                                         psig
            //11   ELASTIC MODULUS          kg./ sq.mm.                  ELASTIC MODULUS                           9.80665 x
            //12   PIPE DENSITY             kg./ cu.mm.                  PIPE DENSITY                            27.68 x
            //13   INSUL.DENS.              kg./ cu.mm.                   INSUL.DENS.                            27.68 x
            //14   FLUID DENSITY            kg./ cu.mm.                  FLUID DENSITY                           27.68 x
            //15   TRANS.STIF               kn / mm
            //16   ROTATIONAL STIF          in.lb./ deg.                  ROTATIONAL STIF                         .11298 x
            //17   UNIFORM LOAD             kg./ mm
            //18   G LOAD                   g's
            //19   WIND LOAD                kpa
            //20   ELEVATION                inches                        ELEVATION                            8.33333E - 2
            //21   COMPOUND LENGTH          inches                      COMPOUND LENGTH                          8.33333E - 2
            //22   DIAMETER                 mm
            //23   WALL THICKNESS           mm

            if (p1 > 0)
            {

                // JOBNAME is copied only when the section was found.
                INPUT_UNITS_TBL.JOBNAME = this.JOBNAME;
                // Each line is tested against the branches in order and handled by at most one of
                // them, so a line matching two patterns goes to the first.
                for (int i = p1; i < p2; i++)
                {
                    // The UNITS= line carries the name of the unit set.
                    if (textlines[i].Trim().StartsWith("UNITS= "))
                    {
                        // Splitting on the literal "NOM/SCH INPUT=" drops that trailing text when
                        // it shares the line. When it is absent, Split returns one element, so
                        // TA[0] is the whole remainder.
                        String[] TA = textlines[i].Replace("UNITS= ", "").Trim().Split(new string[] { "NOM/SCH INPUT=" }, StringSplitOptions.None);
                        INPUT_UNITS_TBL.NAME = TA[0];
                        //有括號未封閉的，後面加上括號
                        if (INPUT_UNITS_TBL.NAME.Contains("(") && !INPUT_UNITS_TBL.NAME.EndsWith(")")) { INPUT_UNITS_TBL.NAME += ")"; }
                        // NOMAUTOCONV is set to ON whenever a UNITS= line is seen, whatever the
                        // name says.
                        INPUT_UNITS_TBL.NOMAUTOCONV = "ON";
                    }
                    else if ((textlines[i].InStr("LENGTH             inches") > 0) || textlines[i].InStr("LENGTH inches x ") == 1)
                    {
                        // Each row is accepted either in its padded column form anywhere in the
                        // line or in compact form where InStr returns 1. The unit name is the text
                        // after "=", and the factor is the text after " x ".
                        INPUT_UNITS_TBL.LENGTH = textlines[i].EXTAFTER("=");
                        // Dots are stripped and the case is folded before an exact comparison.
                        // "in." becomes "IN" and selects inches; any other text, including longer
                        // spellings or text with surrounding spaces, selects millimetres.
                        stemp = INPUT_UNITS_TBL.LENGTH.ToUpper().Replace(".", "");
                        if (stemp == "INCH" || stemp == "IN")
                        {
                            this.COOR_UNIT_L = Unit_Ls.inch;
                            DISUNITS = "in";
                            // Inch distances are shown with one decimal, millimetres as whole
                            // numbers.
                            DIS_NUM_FORMAT = "0.0";
                        }
                        else
                        {
                            this.COOR_UNIT_L = Unit_Ls.mm;
                            DISUNITS = "mm";
                            DIS_NUM_FORMAT = "0";
                        }
                        stemp = textlines[i].EXTAFTER(" x ");
                        // A missing or non-numeric factor is treated as 1, meaning no conversion.
                        // The same fallback is used for every row below.
                        INPUT_UNITS_TBL.LENGTH_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("FORCE              pounds") > 0) || textlines[i].InStr("FORCE pounds x ") == 1)
                    {
                        // FUNITS is shared with other report code, and the table stores the same
                        // text.
                        this.FUNITS = textlines[i].EXTAFTER("=");
                        INPUT_UNITS_TBL.FORCE = this.FUNITS;
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.FORCE_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("MASS(dynamics)     pounds") > 0) || textlines[i].InStr("MASS(dynamics) pounds") == 1)
                    {
                        INPUT_UNITS_TBL.MASS_DYN = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.MASS_DYN_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("MOMENTS(INPUT)     inch-pounds") > 0) || textlines[i].InStr("MOMENTS(INPUT) inch-pounds x ") == 1)
                    {
                        this.MUNITS = textlines[i].EXTAFTER("=");
                        INPUT_UNITS_TBL.MOMENT_IN = this.MUNITS;
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.MOMENT_IN_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // A factor printed as exactly 0.012 for a KG-based moment unit is replaced
                        // by 0.01152144, which equals 0.4536 × 0.0254. Any other printed value is
                        // left as read.
                        if (INPUT_UNITS_TBL.MOMENT_IN.ToUpper().Contains("KG") && INPUT_UNITS_TBL.MOMENT_IN_CONVF == 0.012) INPUT_UNITS_TBL.MOMENT_IN_CONVF = 0.011521439999999999;
                    }
                    else if ((textlines[i].InStr("MOMENTS(OUTPUT)    inch-pounds") > 0) || textlines[i].InStr("MOMENTS(OUTPUT) inch-pounds x ") == 1)
                    {
                        INPUT_UNITS_TBL.MOMENT_OUT = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.MOMENT_OUT_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // Same exact-match replacement as for input moments.
                        if (INPUT_UNITS_TBL.MOMENT_OUT.ToUpper().Contains("KG") && INPUT_UNITS_TBL.MOMENT_OUT_CONVF == 0.012) INPUT_UNITS_TBL.MOMENT_OUT_CONVF = 0.011521439999999999;
                    }
                    else if ((textlines[i].InStr("STRESS             lbs./sq.in.") > 0) || textlines[i].InStr("STRESS lbs./sq.in. x ") == 1)
                    {
                        this.STUNITS = textlines[i].EXTAFTER("=");
                        INPUT_UNITS_TBL.STRESS = this.STUNITS;
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.STRESS_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // 0.4536 / 2.54² is about 0.070308, the full value behind a printed 0.07
                        // for a KG stress unit. The correction pass below then snaps it to
                        // 0.07031, which lies within 1.5%.
                        if (INPUT_UNITS_TBL.STRESS.ToUpper().Contains("KG") && INPUT_UNITS_TBL.STRESS_CONVF == 0.07) INPUT_UNITS_TBL.STRESS_CONVF = 0.4536 / Math.Pow(2.54, 2);
                    }
                    else if ((textlines[i].InStr("TEMP. SCALE        degrees F.") > 0) || textlines[i].InStr("TEMP. SCALE degrees F. x ") == 1)
                    {
                        TUNITS = textlines[i].EXTAFTER("=");
                        INPUT_UNITS_TBL.TEMP = TUNITS;
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.TEMP_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // Only a factor of exactly 1 is treated as Fahrenheit with no offset. Any
                        // other factor, including a parsed 1.8, takes the Celsius branch.
                        if (INPUT_UNITS_TBL.TEMP_CONVF == 1)//Fahrenheit:  y=x
                        {
                            INPUT_UNITS_TBL.TEMP_OFFSET_CONVF = 0;
                            INPUT_UNITS_TBL.TEMP_OFFSET = "   ";
                        }
                        else //Centigrade:  y=1.8x+32
                        {
                            // -17.7778 is (0 − 32) / 1.8. TEMP is overwritten with a fixed "  C"
                            // label, so the unit text read from the file is discarded in this
                            // branch.
                            INPUT_UNITS_TBL.TEMP_OFFSET_CONVF = -17.7778;
                            INPUT_UNITS_TBL.TEMP = "  C";
                        }
                    }
                    else if ((textlines[i].InStr("PRESSURE           psig") > 0) || textlines[i].InStr("PRESSURE psig x ") == 1)
                    {
                        PUNITS = textlines[i].EXTAFTER("=");
                        INPUT_UNITS_TBL.PRESSURE = PUNITS;
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.PRESSURE_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("ELASTIC MODULUS    lbs./sq.in.") > 0) || textlines[i].InStr("ELASTIC MODULUS lbs./sq.in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.ELASTIC = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.ELASTIC_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("PIPE DENSITY       lbs./cu.in.") > 0) || textlines[i].InStr("PIPE DENSITY lbs./cu.in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.PIPE_DENSITY = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.PIPE_DENSITY_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("INSULATION DENS.   lbs./cu.in.") > 0) || textlines[i].InStr("INSULATION DENS. lbs./cu.in. x") == 1)
                    {
                        INPUT_UNITS_TBL.INSUL_DENSITY = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.INSUL_DENSITY_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // The factor is compared after rounding to three decimals, so anything
                        // from 0.0275 up to just under 0.0285 becomes 0.4536 / 2.54³, about
                        // 0.027680.
                        if (INPUT_UNITS_TBL.INSUL_DENSITY_CONVF.ToString("0.000") == "0.028") INPUT_UNITS_TBL.INSUL_DENSITY_CONVF = 0.4536 / Math.Pow(2.54, 3);

                    }
                    else if ((textlines[i].InStr("FLUID DENSITY      lbs./cu.in.") > 0) || textlines[i].InStr("FLUID DENSITY lbs./cu.in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.FLUID_DENSITY = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.FLUID_DENSITY_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // Same three-decimal check and replacement as for insulation density.
                        if (INPUT_UNITS_TBL.FLUID_DENSITY_CONVF.ToString("0.000") == "0.028") INPUT_UNITS_TBL.FLUID_DENSITY_CONVF = 0.4536 / Math.Pow(2.54, 3);

                    }
                    else if ((textlines[i].InStr("TRANSL. STIF       lbs./in.") > 0) || textlines[i].InStr("TRANSL. STIF lbs./in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.TRANS_STIFF = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.TRANS_STIFF_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        // 0.017858267716535436 equals 0.4536 / 25.4. It replaces only an exact
                        // printed 0.018 with a KG unit.
                        if (INPUT_UNITS_TBL.TRANS_STIFF.ToUpper().Contains("KG") && INPUT_UNITS_TBL.TRANS_STIFF_CONVF == 0.018) INPUT_UNITS_TBL.TRANS_STIFF_CONVF = 0.017858267716535436;
                    }
                    else if ((textlines[i].InStr("ROTATIONAL STIF    in.lb./deg.") > 0) || textlines[i].InStr("ROTATIONAL STIF in.lb./deg. x ") == 1)
                    {
                        INPUT_UNITS_TBL.ROTAT_STIFF = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.ROTAT_STIFF_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("UNIFORM LOAD       lb./in.") > 0) || textlines[i].InStr("UNIFORM LOAD lb./in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.UNIFORM_LOAD = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("G LOAD             g's") > 0) || textlines[i].InStr("G LOAD g's x ") == 1)
                    {
                        INPUT_UNITS_TBL.G_LOAD = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.G_LOAD_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("WIND LOAD          lbs./sq.in.") > 0) || textlines[i].InStr("WIND LOAD lbs./sq.in. x ") == 1)
                    {
                        INPUT_UNITS_TBL.WIND_LOAD = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.WIND_LOAD_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("ELEVATION          inches") > 0) || textlines[i].InStr("ELEVATION inches x ") == 1)
                    {
                        INPUT_UNITS_TBL.ELEVATION = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.ELEVATION_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                        //0.025 => 0.0254
                        if (INPUT_UNITS_TBL.ELEVATION_CONVF == 0.025) INPUT_UNITS_TBL.ELEVATION_CONVF = 0.0254;
                    }
                    else if ((textlines[i].InStr("COMPOUND LENGTH    inches") > 0) || textlines[i].InStr("COMPOUND LENGTH inches x ") == 1)
                    {
                        INPUT_UNITS_TBL.COMP_LEN = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.COMP_LEN_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("DIAMETER           inches") > 0) || textlines[i].InStr("DIAMETER inches x ") == 1)
                    {
                        INPUT_UNITS_TBL.DIAMETER = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        // Diameter and wall thickness factors get no later correction, so they
                        // stay exactly as parsed.
                        INPUT_UNITS_TBL.DIAMETER_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }
                    else if ((textlines[i].InStr("WALL THICKNESS     inches") > 0) || textlines[i].InStr("WALL THICKNESS inches x ") == 1)
                    {
                        INPUT_UNITS_TBL.WALL_THK = textlines[i].EXTAFTER("=");
                        stemp = textlines[i].EXTAFTER(" x ");
                        INPUT_UNITS_TBL.WALL_THK_CONVF = stemp.IsNumeric() ? stemp.ToDouble() : 1;
                    }




                }



            }

            //近似數字轉換校正

            double vv = 0.0;
            //1              force (N)           4.448              LB
            vv = 4.448;
            // From here on, each factor is snapped to a known full value when it lies within 1.5%
            // of it. For example, a parsed 4.45 differs from 4.448 by about 0.045%, so FORCE_CONVF
            // becomes 4.448, while 0.1339483 is far off and is kept.
            INPUT_UNITS_TBL.FORCE_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.FORCE_CONVF, vv);

            //2              mass_dycm(KG)       .4536              MASS (DYN) 
            vv = 0.4536;
            INPUT_UNITS_TBL.MASS_DYN_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.MASS_DYN_CONVF, vv);

            //3              moment(N-M)         .11298             FOOT-POUNDS
            vv = 0.11298;
            INPUT_UNITS_TBL.MOMENT_IN_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.MOMENT_IN_CONVF, vv);
            INPUT_UNITS_TBL.MOMENT_OUT_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.MOMENT_OUT_CONVF, vv);

            //4              moment(N-M)         8.3333e-02         INCH-POUNDS
            vv = 0.083333;
            // MOMENT_OUT_CONVF is checked against two targets in turn. They are far more than 1.5%
            // apart, so at most one of them can match.
            INPUT_UNITS_TBL.MOMENT_OUT_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.MOMENT_OUT_CONVF, vv);

            //5              stress (kpa)        6.8946             POUNDS/SQR.I
            vv = 6.8946;
            INPUT_UNITS_TBL.STRESS_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.STRESS_CONVF, vv);

            //6              stress (kpa)        .07031             KG/SQR.MM
            vv = 0.07031;
            // Stress, pressure, modulus and wind factors are each tried against two widely
            // separated targets, so the order of the two checks does not change the result.
            INPUT_UNITS_TBL.STRESS_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.STRESS_CONVF, vv);

            //7              temperature (cel)   .5556              DEG F
            vv = 0.5556;
            INPUT_UNITS_TBL.TEMP_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.TEMP_CONVF, vv);

            //8              pressure (kpa)      6.8946             PSIG
            vv = 6.8946;
            INPUT_UNITS_TBL.PRESSURE_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.PRESSURE_CONVF, vv);

            //9              pressure (kpa)      .07031             KG/SQR.MM
            vv = 0.07031;
            INPUT_UNITS_TBL.PRESSURE_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.PRESSURE_CONVF, vv);

            //10             modulus (kpa)       6.8946             PSI               
            vv = 6.8946;
            INPUT_UNITS_TBL.ELASTIC_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.ELASTIC_CONVF, vv);

            //11             modulus (kpa)       .07031             KG/SQR.MM
            vv = .07031;
            INPUT_UNITS_TBL.ELASTIC_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.ELASTIC_CONVF, vv);

            //12             pdensity (kg/dm3)   .02768             POUNDS/CU.IN.     
            vv = .02768;
            INPUT_UNITS_TBL.PIPE_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.PIPE_DENSITY_CONVF, vv);

            //13             pdensity (kg/dm3)   27680              KG/CU.MM
            vv = 27680;
            // Because the tolerance is relative, the matching band around 27680 is about ±415
            // wide.
            INPUT_UNITS_TBL.PIPE_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.PIPE_DENSITY_CONVF, vv);

            //14             idensity (kg/dm3)   .02768             POUNDS/CU.IN.  
            vv = .02768;
            INPUT_UNITS_TBL.INSUL_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.INSUL_DENSITY_CONVF, vv);

            //15             idensity (kg/dm3)   27680              KG/CU.MM
            vv = 27680;
            INPUT_UNITS_TBL.INSUL_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.INSUL_DENSITY_CONVF, vv);



            //16             fdensity (kg/dm3)   .02768             POUNDS/CU.IN.       
            vv = .02768;
            INPUT_UNITS_TBL.FLUID_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.FLUID_DENSITY_CONVF, vv);

            //17             fdensity (kg/dm3)   27680              KG/CU.MM
            vv = 27680;
            INPUT_UNITS_TBL.FLUID_DENSITY_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.FLUID_DENSITY_CONVF, vv);


            //18             transKSTIFF (kn/mm)  1.7512            LB/IN
            vv = 1.7512;
            INPUT_UNITS_TBL.TRANS_STIFF_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.TRANS_STIFF_CONVF, vv);

            //19             transKSTIFF (kn/mm)  .17512            KG/MM
            vv = .17512;
            INPUT_UNITS_TBL.TRANS_STIFF_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.TRANS_STIFF_CONVF, vv);

            //20             rotKSTIFF (N-M/DEG)  .11298            IN-LB/DEG
            vv = .11298;
            INPUT_UNITS_TBL.ROTAT_STIFF_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.ROTAT_STIFF_CONVF, vv);



            //21             uniform load (kg/m)      1.75127       LB/IN     
            vv = 1.75127;
            INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF, vv);

            //22             uniform load (kg/m)      .17512        KG/MM 
            vv = .17512;
            INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF, vv);



            //23             wind(kpa)            6.89476           LB/SQ.IN
            vv = 6.89476;
            INPUT_UNITS_TBL.WIND_LOAD_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.WIND_LOAD_CONVF, vv);

            //24             wind(kpa)            .07031           KG/SQ.MM
            vv = .07031;
            INPUT_UNITS_TBL.WIND_LOAD_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.WIND_LOAD_CONVF, vv);

            //25             ELEVATION (M)        .0833333         INCH


            vv = .0833333;
            // .0833333 is 1/12 to seven decimal places, the same target used for compound length
            // below.
            INPUT_UNITS_TBL.ELEVATION_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.ELEVATION_CONVF, vv);



            //26             COMPOUND LENGTH (M)  .0833333         INCH

            vv = .0833333;
            INPUT_UNITS_TBL.COMP_LEN_CONVF = AssignTargetValIfNear(INPUT_UNITS_TBL.COMP_LEN_CONVF, vv);




        }

        /// <summary>
        /// Returns targetVal when orginalVal lies within 1.5% of it, measured relative to
        /// targetVal; otherwise it returns orginalVal unchanged. targetVal must be non-zero, and
        /// every target passed above is. A NaN input fails the comparison and comes back as is.
        /// </summary>
        private static double AssignTargetValIfNear(double orginalVal, double targetVal)
        {
            // Example with target 0.07031: an input of 0.0700 gives 0.00031 / 0.07031, about
            // 0.0044, so 0.07031 is returned. An input of 0.0760 gives about 0.081 and is kept.
            if (Math.Abs((orginalVal - targetVal) / targetVal) < 0.015) { return targetVal; } else { return orginalVal; }
        }

    }
}
