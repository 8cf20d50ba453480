/*
 * Selects a constant-support spring for one of three makers and then looks up its installed height
 * and base-flange size in fixed tables. DoCalculation2 takes the load hL and the movement vMove
 * and reads the maker's load and travel tables. It returns a figure name, a size and a total
 * travel tT through its ref parameters. ConstSpringHeight and ConstSpringBFlange take values of
 * that kind, with the load, as inputs. All three branch on the maker code sMaker. DoCalculation2
 * uses 0 for ANVIL, 4 for PTP and 3 for LISEGA, and returns false for any other code; the other
 * two methods treat every code except 3 and 4 as ANVIL.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleTro.S_Calc
{
    public partial class SCalcSpring
    {

        #region Private Methods

        // ____________________ #1_ ____________________
        // This is DoCalculation for C - SPRING
        private bool DoCalculation2(int sMaker, double hL, double vMove, ref string fig, ref string springSize, ref double tT)
        {
            // LMSE - Table 33.2 - Single Series
            // LISEGA - Design Chart - Single Series
            // LISEGA - Design Chart - Variable Series

            int i = 0;
            int j = 0;
            int k = 0;
            double delV = 0.0;

            int spring = 0;

            string rngAddress = "";
            double st1 = 0.0;
            double st2 = 0.0;
            bool doingAnyway = false;
            // Placeholder of length 1; the TotalTravelRead_* call replaces it through ref, and the
            // searches below read the array it leaves behind.
            double[] totshaft1 = new double[1];

            // Each maker branch writes fig, springSize and tT only on the paths shown. Where a
            // branch returns before assigning them, the caller's previous values stay in place.
            // The method returns true only when both a travel and a load fit were found.
            if (sMaker == 0)
            {

                // ANVIL
                double[,] constantSP1 = new double[1, 1];
                ConstantSpringRead_ANVIL(ref constantSP1);
                TotalTravelRead_ANVIL(ref totshaft1);

                // Required travel is the larger of |vMove| + 1 and 1.2 × |vMove|. For vMove = 3
                // that is max(4, 3.6) = 4; for vMove = -10 it is max(11, 12) = 12. The two terms
                // are equal at |vMove| = 5, where both give 6.
                delV = RalleTro.Extensions.DoubleExtensions.Abs(vMove) + 1.0;
                if (1.2 * RalleTro.Extensions.DoubleExtensions.Abs(vMove) > delV)
                    delV = 1.2 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);

                // Finds the first travel row, from index 1 upward, whose total travel covers delV;
                // index 0 of totshaft1 is never considered. The -1 sentinel stays when no row is
                // long enough.
                spring = -1;
                for (i = 1; i < totshaft1.Length; i++)
                {
                    if (delV <= totshaft1[i])
                    {
                        spring = i;
                        break;
                    }
                }
                // No row can take the movement, so the method returns false without touching fig,
                // springSize or tT.
                if (spring < 0)
                    return false;

                // "-1" marks "no size found yet"; the break test after each row treats it as not
                // found because its value is not above 0.
                springSize = "-1";
                // Starts at the shortest adequate travel row and moves to longer-travel rows only
                // when no column in the current row can carry hL.
                for (i = spring; i < totshaft1.Length; i++)
                {
                    // Columns are scanned from 1, so column 0 of the load table is skipped. The
                    // first column whose capacity is at least hL wins, and its column index
                    // becomes the size text. For example, a hit in column 12 gives springSize
                    // "12".
                    for (j = 1; j <= constantSP1.GetUpperBound(1); j++)
                    {
                        if (hL <= constantSP1[i, j])
                        {
                            spring = i;
                            tT = totshaft1[i];
                            springSize = j.ToString();
                            // Set only on a load hit, so it becomes the method's result. tT
                            // receives the travel of the row where the hit happened, which may be
                            // longer than the first adequate row.
                            doingAnyway = true;
                            break;
                        }
                    }

                    // Leaves the row loop after the first row that produced a size; without this,
                    // later rows would overwrite the size with larger-travel choices.
                    if (RalleTro.Extensions.StringExtensions.IsNumeric(springSize) && RalleTro.Extensions.StringExtensions.ToInt32(springSize) > 0)
                    {
                        break;
                    }
                }
                // The figure name is written even when no row carried the load, in which case the
                // method still returns false and springSize remains "-1".
                fig = "81-H";

                return doingAnyway;
            }
            else if (sMaker == 4)
            {
                // PTP
                double[,] constantSP1 = new double[1, 1];
                // Same two-step search as the ANVIL branch, but on the PTP tables. Travel is
                // chosen first with the same delV margin, then the first column carrying hL is
                // chosen, starting at that row.
                ConstantSpringRead_PTP(ref constantSP1);
                TotalTravelRead_PTP(ref totshaft1);

                // Same margin rule as ANVIL: max(|vMove| + 1, 1.2 × |vMove|).
                delV = RalleTro.Extensions.DoubleExtensions.Abs(vMove) + 1.0;
                if (1.2 * RalleTro.Extensions.DoubleExtensions.Abs(vMove) > delV)
                    delV = 1.2 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);

                spring = -1;
                for (i = 1; i < totshaft1.Length; i++)
                {
                    if (delV <= totshaft1[i])
                    {
                        spring = i;
                        break;
                    }
                }
                if (spring < 0)
                    return false;


                springSize = "-1";
                for (i = spring; i < totshaft1.Length; i++)
                {
                    for (j = 1; j <= constantSP1.GetUpperBound(1); j++)
                    {
                        if (hL <= constantSP1[i, j])
                        {
                            spring = i;
                            tT = totshaft1[i];
                            springSize = j.ToString();
                            doingAnyway = true;
                            break;
                        }
                    }

                    if (RalleTro.Extensions.StringExtensions.IsNumeric(springSize) && RalleTro.Extensions.StringExtensions.ToInt32(springSize) > 0)
                    {
                        break;
                    }
                }
                // Written regardless of success, as in the ANVIL branch; ConstSpringBFlange
                // recognises this exact text for maker 4.
                fig = "PTP-200";
                return doingAnyway;
            }
            else if (sMaker == 3)
            {
                // LISEGA

                double[,,] W_Cons = new double[1, 1, 1];
                string[,] W_String = new string[1, 1];
                double[,] totalW1 = new double[1, 1];

                // Fills a three-index load table W_Cons, a figure-name table W_String and a travel
                // table totalW1. Indexing below assumes that W_Cons[i, j, k] and totalW1[i, k]
                // line up on i and k.
                ConstantSpringRead_LISEGA(ref W_Cons, ref W_String, ref totalW1);
                rngAddress = "";
                // Cleared first, so a LISEGA search that finds nothing leaves fig as an empty
                // string while springSize and tT keep their earlier values.
                fig = "";
                // Rows start at index 2. Both j and k are bounded by totalW1's second dimension,
                // and k stops one short so that k + 1 stays within range.
                for (i = 2; i <= totalW1.GetUpperBound(0); i++)
                {
                    for (j = 1; j <= totalW1.GetUpperBound(1); j++)
                    {
                        // Looks for the pair of neighbouring load breakpoints with W_Cons[k] ≤ hL
                        // < W_Cons[k + 1]. The upper bound is exclusive, so a load equal to a
                        // breakpoint falls into the interval that starts at it.
                        for (k = 1; k <= totalW1.GetUpperBound(1) - 1; k++)
                        {
                            if (hL >= W_Cons[i, j, k] && hL < W_Cons[i, j, k + 1])
                            {
                                // Fraction of the interval still remaining above hL: 1 at the
                                // lower breakpoint, approaching 0 near the upper one. With
                                // breakpoints 100 and 200 and hL = 150, st1 = 0.5.
                                st1 = (W_Cons[i, j, k + 1] - hL) / (W_Cons[i, j, k + 1] - W_Cons[i, j, k]);
                                // Linear interpolation of available travel at load hL. Continuing
                                // the example with travels 50 and 100, st2 = 0.5 × 50 + 0.5 × 100
                                // = 75; at hL = 100 it would be exactly 50.
                                st2 = st1 * totalW1[i, k] + (1.0 - st1) * totalW1[i, k + 1];
                                // The LISEGA test has no extra margin: the raw |vMove| only has to
                                // be within the interpolated travel. An interval that fits the
                                // load but not the movement is skipped, and the search goes on.
                                if (RalleTro.Extensions.DoubleExtensions.Abs(vMove) <= st2)
                                {
                                    doingAnyway = true;
                                    fig = W_String[i, j];
                                    springSize = "na";
                                    tT = st2;
                                    // The first match in i, j, k order is returned. springSize
                                    // becomes "na" because the figure name in W_String already
                                    // identifies the unit, and tT holds the interpolated travel,
                                    // not a table value.
                                    return doingAnyway;
                                }
                            }
                        }
                    }
                }

                // Reached only when no interval matched both load and movement; doingAnyway is
                // still false here.
                return doingAnyway;
            }

            // Any maker code other than 0, 3 or 4 ends here with no ref parameter changed.
            return false;
        }

        // ____________________ #2 ____________________
        // This is ConstantSpringHeight for C - SPRING
        private double ConstSpringHeight(int sMaker, double vMove, string sIZE, double tT, string type1, ref string type2, double loads)
        {
            // hT is the total travel, normally the tT produced by DoCalculation2; it selects the
            // travel band in the PTP and ANVIL branches.
            double hT = tT;
            double uL = 0.0;
            // -1 is the "no match" result, returned whenever no table entry fits the inputs.
            double constSpringHeight = -1.0;
            
            // Maker 3 keys on the figure text and PTP (4) on travel, movement and load. Every
            // other code uses the ANVIL formula keyed on size and travel.
            switch (sMaker)
            {
                case 3:
                    // LISEGA

                    type1 = type1.Trim();
                    // type1 is passed by value, so trimming affects only this call. A value of two
                    // characters or fewer skips the lookup, returning -1 and leaving type2 as the
                    // caller had it.
                    if (type1.Length > 2)
                    {
                        // Only the last two characters decide the entry. For example, a type1
                        // ending in "D3" gives height 47.5 and type2 "16 D3 19". Each type2 value
                        // written here is one of the figure keys that ConstSpringBFlange matches
                        // for maker 3.
                        switch (RalleTro.Extensions.StringExtensions.Right(type1, 2))
                        {
                            case "D2":
                                constSpringHeight = 28.0;
                                type2 = "16 D2 19";
                                break;
                            case "D3":
                                constSpringHeight = 47.5;
                                type2 = "16 D3 19";
                                break;
                            case "12":
                                constSpringHeight = 28.75;
                                type2 = "16 12 15";
                                break;
                            case "13":
                                constSpringHeight = 51.25;
                                type2 = "16 13 15";
                                break;
                            case "22":
                                constSpringHeight = 29.0;
                                type2 = "16 22 15";
                                break;
                            case "23":
                                constSpringHeight = 51.25;
                                type2 = "16 23 15";
                                break;
                            case "32":
                                constSpringHeight = 29.25;
                                type2 = "16 32 15";
                                break;
                            case "33":
                                constSpringHeight = 52.25;
                                type2 = "16 33 15";
                                break;
                            case "42":
                                constSpringHeight = 31.75;
                                type2 = "16 42 15";
                                break;
                            case "43":
                                constSpringHeight = 55.25;
                                type2 = "16 43 15";
                                break;
                            case "52":
                                constSpringHeight = 32.75;
                                type2 = "16 52 15";
                                break;
                            case "53":
                                constSpringHeight = 56.5;
                                type2 = "16 53 15";
                                break;
                            case "62":
                                constSpringHeight = 36.25;
                                type2 = "16 62 15";
                                break;
                            case "63":
                                constSpringHeight = 61.5;
                                type2 = "16 63 15";
                                break;
                            case "72":
                                constSpringHeight = 39.0;
                                type2 = "16 72 15";
                                break;
                            case "73":
                                constSpringHeight = 64.0;
                                type2 = "16 73 15";
                                break;
                            case "82":
                                constSpringHeight = 43.25;
                                type2 = "16 82 15";
                                break;
                            case "83":
                                constSpringHeight = 72.25;
                                type2 = "16 83 15";
                                break;
                            case "92":
                                constSpringHeight = 46.0;
                                type2 = "16 92 15";
                                break;
                            case "93":
                                constSpringHeight = 74.5;
                                type2 = "16 93 15";
                                break;
                            // An unknown ending clears type2 as well as returning -1, unlike the
                            // short-input case, which leaves type2 alone.
                            default:
                                constSpringHeight = -1.0;
                                type2 = "";
                                break;
                        }
                    }

                    break;
                case 4:
                    // PTP
                    uL = loads;
                    // Three travel bands: 1.5 ≤ hT < 4.25, 4.25 ≤ hT < 6.25 and 6.25 ≤ hT ≤ 8.0.
                    // Travel outside them returns -1. The same bands and load ranges appear in the
                    // PTP branch of ConstSpringBFlange.
                    if (hT >= 1.5 && hT < 4.25)
                    {
                        // Positive movement takes the lower height set; zero or negative movement
                        // takes the set below. In this band every height there is 4.0 higher (10 →
                        // 14, 15.5 → 19.5). Load ranges are whole-number intervals with gaps, so a
                        // load of 243.5 matches none and yields -1.
                        if (vMove > 0.0)
                        {
                            if (uL >= 44.0 && uL <= 243.0)
                            {
                                constSpringHeight = 10.0;
                            }
                            else if (uL >= 244.0 && uL <= 1018.0)
                            {
                                constSpringHeight = 11.5;
                            }
                            else if (uL >= 1019.0 && uL <= 3516.0)
                            {
                                constSpringHeight = 12.5;
                            }
                            else if (uL >= 3517.0 && uL <= 7538.0)
                            {
                                constSpringHeight = 15.5;
                            }
                        }
                        else
                        {
                            if (uL >= 44.0 && uL <= 243.0)
                            {
                                constSpringHeight = 14.0;
                            }
                            else if (uL >= 244.0 && uL <= 1018.0)
                            {
                                constSpringHeight = 15.5;
                            }
                            else if (uL >= 1019.0 && uL <= 3516.0)
                            {
                                constSpringHeight = 16.5;
                            }
                            else if (uL >= 3517.0 && uL <= 7538.0)
                            {
                                constSpringHeight = 19.5;
                            }
                        }
                    }
                    else if (hT >= 4.25 && hT < 6.25)
                    {
                        // In this band, the zero-or-negative-movement heights are 6.0 above the
                        // positive ones, e.g. 21.5 becomes 27.5 for loads 5664 to 12140.
                        if (vMove > 0.0)
                        {
                            if (uL >= 34.0 && uL <= 183.0)
                            {
                                constSpringHeight = 10.0;
                            }
                            else if (uL >= 184.0 && uL <= 765.0)
                            {
                                constSpringHeight = 11.5;
                            }
                            else if (uL >= 766.0 && uL <= 2402.0)
                            {
                                constSpringHeight = 12.5;
                            }
                            else if (uL >= 2403.0 && uL <= 5663.0)
                            {
                                constSpringHeight = 15.5;
                            }
                            else if (uL >= 5664.0 && uL <= 12140.0)
                            {
                                constSpringHeight = 21.5;
                            }
                        }
                        else
                        {
                            if (uL >= 34.0 && uL <= 183.0)
                            {
                                constSpringHeight = 16.0;
                            }
                            else if (uL >= 184.0 && uL <= 765.0)
                            {
                                constSpringHeight = 17.5;
                            }
                            else if (uL >= 766.0 && uL <= 2402.0)
                            {
                                constSpringHeight = 18.5;
                            }
                            else if (uL >= 2403.0 && uL <= 5663.0)
                            {
                                constSpringHeight = 21.5;
                            }
                            else if (uL >= 5664.0 && uL <= 12140.0)
                            {
                                constSpringHeight = 27.5;
                            }
                        }
                    }
                    else if (hT >= 6.25 && hT <= 8.0)
                    {
                        // In the longest-travel band, the zero-or-negative-movement heights are
                        // 8.0 above the positive ones, e.g. 25.0 becomes 33.0 for loads 10034 to
                        // 19552.
                        if (vMove > 0.0)
                        {
                            if (uL >= 25.0 && uL <= 151.0)
                            {
                                constSpringHeight = 10.0;
                            }
                            else if (uL >= 152.0 && uL <= 632.0)
                            {
                                constSpringHeight = 11.5;
                            }
                            else if (uL >= 633.0 && uL <= 1985.0)
                            {
                                constSpringHeight = 12.5;
                            }
                            else if (uL >= 1986.0 && uL <= 4680.0)
                            {
                                constSpringHeight = 18.0;
                            }
                            else if (uL >= 4681.0 && uL <= 10033.0)
                            {
                                constSpringHeight = 22.0;
                            }
                            else if (uL >= 10034.0 && uL <= 19552.0)
                            {
                                constSpringHeight = 25.0;
                            }
                        }
                        else
                        {
                            if (uL >= 25.0 && uL <= 151.0)
                            {
                                constSpringHeight = 18.0;
                            }
                            else if (uL >= 152.0 && uL <= 632.0)
                            {
                                constSpringHeight = 19.5;
                            }
                            else if (uL >= 633.0 && uL <= 1985.0)
                            {
                                constSpringHeight = 20.5;
                            }
                            else if (uL >= 1986.0 && uL <= 4680.0)
                            {
                                constSpringHeight = 26.0;
                            }
                            else if (uL >= 4681.0 && uL <= 10033.0)
                            {
                                constSpringHeight = 30.0;
                            }
                            else if (uL >= 10034.0 && uL <= 19552.0)
                            {
                                constSpringHeight = 33.0;
                            }
                        }
                    }

                    // A PTP input that misses every band or load range leaves constSpringHeight at
                    // -1.
                    break;
                default:
                    // ANVIL
                    if (!RalleTro.Extensions.StringExtensions.IsNumeric(sIZE))
                        return -1.0;

                    // ANVIL sizes form four groups (10–18, 19–34, 35–49, 50–63), each with two
                    // travel ranges. Within a group the ranges do not touch, so for sizes 10–18 a
                    // travel of 3.75 matches neither and gives -1.
                    if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 10 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 18 && hT >= 2.0 && hT <= 3.5)
                    {
                        // Both formulas in each pair reduce to base − 0.5 × vMove. For size 20 and
                        // hT 4.0 the base is 23.125, so vMove 2 gives 22.125 and vMove -2 gives
                        // 24.125.
                        if (vMove > 0.0)
                            constSpringHeight = 16.125 - 0.5 * vMove;
                        else
                            constSpringHeight = 16.125 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 10 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 18 && hT >= 4.0 && hT <= 6.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 19.875 - 0.5 * vMove;
                        else
                            constSpringHeight = 19.875 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 19 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 34 && hT >= 2.0 && hT <= 5.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 23.125 - 0.5 * vMove;
                        else
                            constSpringHeight = 23.125 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 19 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 34 && hT >= 5.5 && hT <= 8.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 27.5 - 0.5 * vMove;
                        else
                            constSpringHeight = 27.5 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 35 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 49 && hT >= 2.5 && hT <= 6.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 25.75 - 0.5 * vMove;
                        else
                            constSpringHeight = 25.75 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 35 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 49 && hT >= 6.5 && hT <= 10.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 31.625 - 0.5 * vMove;
                        else
                            constSpringHeight = 31.625 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 50 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 63 && hT >= 3.0 && hT <= 6.5)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 28.5 - 0.5 * vMove;
                        else
                            constSpringHeight = 28.5 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else if (RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 50 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 63 && hT >= 7.0 && hT <= 10.0)
                    {
                        if (vMove > 0.0)
                            constSpringHeight = 34.0 - 0.5 * vMove;
                        else
                            constSpringHeight = 34.0 + 0.5 * RalleTro.Extensions.DoubleExtensions.Abs(vMove);
                    }
                    else
                        constSpringHeight = -1.0;

                    // Sizes below 10 or above 63 also land on the -1 assignment above, because
                    // every range test requires the size to lie within a group.
                    break;
            }

            // Callers can detect that no table entry fitted by checking for the -1 result.
            return constSpringHeight;
        }

        // ____________________ #3 ____________________
        // This is ConstantSpring Flange for C - Spring
        private string ConstSpringBFlange(int sMaker, string sIZE, string fig, int uN, double loads, double tT)
        {
            // The load and travel are copied into the same local names ConstSpringHeight uses, so
            // the PTP bands below read the same way. The ANVIL and LISEGA branches do not read
            // them.
            double uL = loads;
            double hT = tT;
            // "na" is returned whenever nothing matches: an unknown figure, a PTP load or travel
            // outside the table, or an ANVIL size or figure that does not fit.
            string constSpringBFlange = "na";

            // fig is passed by value, so trimming only normalises it for the string comparisons
            // here; the caller's text is unchanged.
            fig = fig.Trim();

            // Every result is flange text in two forms: uN values 1 and 2 select the millimetre
            // string, and any other value selects the inch string.
            switch (sMaker)
            {
                case 3:
                    // LISEGA
                    switch (fig) // LISEGA ALSO KNOWN AS "C - SPRING"
                    {
                        // Keys are the type2 strings produced by ConstSpringHeight for maker 3.
                        // The two "D" figures each have their own flange, while each "x2"/"x3"
                        // pair after them shares one flange.
                        case "16 D2 19":
                            if (uN == 1 || uN == 2)
                            {
                                return "241mm x 70mm";
                            }
                            else
                            {
                                return "9.1/2\" x 2.3/4\"";
                            }
                        case "16 D3 19":
                            if (uN == 1 || uN == 2)
                            {
                                return "260mm x 70mm";
                            }
                            else
                            {
                                return "10.1/4\" x 2.3/4\"";
                            }
                        case "16 12 15":
                        case "16 13 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "273mm x 114mm";
                            }
                            else
                            {
                                return "10.3/4\" x 4.1/2\"";
                            }
                        case "16 22 15":
                        case "16 23 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "343mm x 140mm";
                            }
                            else
                            {
                                return "13.1/2\" x 5.1/2\"";
                            }
                        case "16 32 15":
                        case "16 33 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "349mm x 140mm";
                            }
                            else
                            {
                                return "13.3/4\" x 5.1/2\"";
                            }
                        case "16 42 15":
                        case "16 43 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "387mm x 159mm";
                            }
                            else
                            {
                                return "15.1/4\" x 6.1/4\"";
                            }
                        case "16 52 15":
                        case "16 53 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "483mm x 197mm";
                            }
                            else
                            {
                                return "19\" x 7.3/4\"";
                            }
                        case "16 62 15":
                        case "16 63 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "572mm x 248mm";
                            }
                            else
                            {
                                return "22.1/2\" x 9.3/4\"";
                            }
                        case "16 72 15":
                        case "16 73 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "641mm x 273mm";
                            }
                            else
                            {
                                return "25.1/4\" x 10.3/4\"";
                            }
                        case "16 82 15":
                        case "16 83 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "641mm x 279mm";
                            }
                            else
                            {
                                return "25.1/4\" x 11\"";
                            }
                        case "16 92 15":
                        case "16 93 15":
                            if (uN == 1 || uN == 2)
                            {
                                return "743mm x 298mm";
                            }
                            else
                            {
                                return "29.1/4\" x 11.3/4\"";
                            }
                    }

                    // Reached only when fig matched none of the listed figures, so the method
                    // returns "na".
                    break;
                case 4:
                    // PTP
                    if (fig == "PTP-200")
                    {
                        // The PTP result depends on travel and load only, through the same bands
                        // and ranges as ConstSpringHeight. A load falling in a gap between ranges,
                        // such as 243.5, returns "na".
                        if (hT >= 1.5 && hT < 4.25)
                        {
                            if (uL >= 44.0 && uL <= 243.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    // Each millimetre figure equals the inch figure × 25.4,
                                    // rounded to a whole number by the "0" format; 393.7 becomes
                                    // "394" and 304.8 becomes "305", giving "394mm x 305mm".
                                    return 393.7.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "15.1/2\" x 10\"";
                                }
                            }
                            else if (uL >= 244.0 && uL <= 1018.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 393.7.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "15.1/2\" x 10\"";
                                }
                            }
                            else if (uL >= 1019.0 && uL <= 3516.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 444.5.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "17.1/2\" x 12\"";
                                }
                            }
                            else if (uL >= 3517.0 && uL <= 7538.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 495.3.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "19.1/2\" x 12\"";
                                }
                            }
                        }
                        else if (hT >= 4.25 && hT < 6.25)
                        {
                            if (uL >= 34.0 && uL <= 183.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 476.25.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "18.3/4\" x 10\"";
                                }
                            }
                            else if (uL >= 184.0 && uL <= 765.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 482.6.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "19\" x 10\"";
                                }
                            }
                            else if (uL >= 766.0 && uL <= 2402.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 546.1.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "21.1/2\" x 12\"";
                                }
                            }
                            else if (uL >= 2403.0 && uL <= 5663.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 590.55.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "23.1/4\" x 12\"";
                                }
                            }
                            else if (uL >= 5664.0 && uL <= 12140.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 692.15.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "27.1/4\" x 12\"";
                                }
                            }
                        }
                        else if (hT >= 6.25 && hT <= 8.0)
                        {
                            if (uL >= 25.0 && uL <= 151.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 558.8.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "22\" x 10\"";
                                }
                            }
                            else if (uL >= 152.0 && uL <= 632.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 584.2.ToString("0") + "mm x " + 254.0.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "23\" x 10\"";
                                }
                            }
                            else if (uL >= 633.0 && uL <= 1985.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 647.7.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "25.1/2\" x 12\"";
                                }
                            }
                            else if (uL >= 1986.0 && uL <= 4680.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 711.2.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "28\" x 12\"";
                                }
                            }
                            else if (uL >= 4681.0 && uL <= 10033.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    return 787.4.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                }
                                else
                                {
                                    return "31\" x 12\"";
                                }
                            }
                            else if (uL >= 10034.0 && uL <= 19552.0)
                            {
                                if (uN == 1 || uN == 2)
                                {
                                    // The second dimension here uses ToString() with no format, so
                                    // it keeps its decimal part and the current culture's decimal
                                    // separator, giving "895mm x 355.6mm" under a culture that
                                    // uses a point.
                                    return 895.35.ToString("0") + "mm x " + 355.6.ToString() + "mm";
                                }
                                else
                                {
                                    return "35.1/4\" x 14\"";
                                }
                            }
                        }
                    }

                    // Reached when fig is not "PTP-200" or when travel or load fell outside every
                    // PTP range.
                    break;
                default:
                    // sIZE must be numeric before it is converted; a non-numeric value, such as
                    // the "na" size the LISEGA search produces, returns "na" directly.
                    if (!RalleTro.Extensions.StringExtensions.IsNumeric(sIZE))
                        return "na";

                    // Only the "81-H" figure written by the ANVIL search is recognised. The size
                    // groups match those in ConstSpringHeight, and travel and load play no part.
                    if (fig == "81-H" && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 10 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 18)
                    {
                        if (uN == 1 || uN == 2)
                        {
                            return "356mm x 305mm";
                        }
                        else
                        {
                            return "14\" x 12\"";
                        }
                    }
                    else if (fig == "81-H" && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 19 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 34)
                    {
                        if (uN == 1 || uN == 2)
                        {
                            return "438mm x 356mm";
                        }
                        else
                        {
                            return "17.1/4\" x 14\"";
                        }
                    }
                    else if (fig == "81-H" && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 35 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 49)
                    {
                        if (uN == 1 || uN == 2)
                        {
                            return "533mm x 432mm";
                        }
                        else
                        {
                            return "21\" x 17\"";
                        }
                    }
                    else if (fig == "81-H" && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) >= 50 && RalleTro.Extensions.StringExtensions.ToInt32(sIZE) <= 63)
                    {
                        if (uN == 1 || uN == 2)
                        {
                            return "654mm x 483mm";
                        }
                        else
                        {
                            return "25.3/4\" x 19\"";
                        }
                    }

                    // Reached for any other figure or for a size outside 10–63, so "na" is
                    // returned.
                    break;
            }

            // Only fall-through paths reach this point; every successful match has already
            // returned its text.
            return constSpringBFlange;
        }

        #endregion
    }
}
