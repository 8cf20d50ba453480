/*
 * Sizes constant-support spring hangers for three makers, chosen by the integer sMaker: 0 for
 * ANVIL, 3 for LISEGA and 4 for Penn Troll Peerless, with codes other than 3 and 4 taking the
 * ANVIL branch in the two lookup methods. DoCalculation2 searches the maker's load and travel
 * tables, filled by the read routines, and hands back a figure, a size column and a total travel
 * through its ref parameters. ConstSpringHeight turns maker, size or type, travel, movement and
 * load into a height value, with -1 when no band matches. ConstSpringBFlange gives back-flange
 * dimensions as text, metric or imperial by uN, or "na". The figure strings "81-H" and "PTP-200"
 * set by DoCalculation2, and the LISEGA type2 strings set by ConstSpringHeight, are the keys that
 * ConstSpringBFlange switches on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Common.Step21;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationDefinitionResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.IO;
using Xbim.Common.Geometry;
using Xbim.Common;
using RalleTro.Extensions;

namespace RalleTro.S_Calc
{
    public partial class SCalcSpring
    {
        /// <summary>
        /// Returns true when a spring fits, with fig, springSize and tT set through the ref
        /// parameters. For ANVIL and Penn Troll it first finds the smallest tabulated travel that
        /// covers the movement plus margin, then takes the first size column whose load entry is at
        /// least hL. LISEGA goes the other way: it brackets hL between two tabulated loads and
        /// interpolates the travel that load allows. When it returns false early, the ref
        /// parameters keep their incoming values.
        /// </summary>
        private bool DoCalculation2(int sMaker, double hL, double vMove, ref string fig, ref string springSize, ref double tT)
        // **********************************************************************************************************************
        {
            // **********************************************************
            // *         Header  for  Subroutine  DoCalculation2        *
            // *                                                        *
            // *                                                        *
            // *  Function To Do Spring Calculations Required By Params *
            // *  (Handles Case Of Constant Springs)                    *
            // *                                                        *
            // **********************************************************

            int i;
            int j;
            int k;
            double x = 0d;
            int mIndex;
            string tmpSpringSize;
            double hx;
            // f stays false until a table entry matches, so every branch that finds nothing
            // returns false.
            bool f = false;

            // A one-element placeholder. The read routines take it by ref, and the loops below
            // read it from index 1 onward, so they depend on those routines supplying a larger
            // array.
            double[] tT0 = new double[1];

            if (sMaker == 0)
            {
                // ANVIL
                double[,] aNS = new double[1, 1];
                // aNS is read as rows of travel index against columns of spring size. Each cell is
                // compared with the hanger load hL.
                ConstantSpringRead_ANVIL(ref aNS);
                TotalTravelRead_ANVIL(ref tT0);

                // The required travel is the larger of |vMove| + 1 and 1.2 × |vMove|. With vMove =
                // 3 that gives max(4, 3.6) = 4, and with vMove = -10 it gives max(11, 12) = 12.
                // The 20% margin takes over once |vMove| exceeds 5.
                x = vMove.Abs() + 1d;
                if (1.2 * vMove.Abs() > x) x = 1.2 * vMove.Abs();
                mIndex = -1;
                // The search starts at 1, so element 0 of the travel table is never used. The
                // first travel that is at least x gives the starting row.
                for (i = 1; i < tT0.Length; i++)
                {
                    if (x <= tT0[i])
                    {
                        mIndex = i;
                        break;
                    }
                }

                // No tabulated travel covers x, so the movement is too large for this maker. fig,
                // springSize and tT are left as they came in.
                if (mIndex < 0)
                {
                    return false;
                }
                else
                {
                    // The "-1" sentinel lets the outer loop tell whether the inner scan has
                    // recorded a size column yet.
                    springSize = "-1";
                    for (i = mIndex; i < tT0.Length; i++)
                    {
                        // Columns are scanned in ascending j, so the first column whose load entry
                        // is at least hL is taken. For example, with row entries 0, 80, 150, 300
                        // at j = 0 to 3 and hL = 120, j = 2 is chosen and springSize becomes "2".
                        for (j = 1; j <= aNS.GetUpperBound(1); j++)
                        {
                            if (hL <= aNS[i, j])
                            {
                                mIndex = i; tT = tT0[i]; springSize = j.ToString();
                                f = true; break;
                            }
                        }
                        // Once a column has been recorded, the search stops. Otherwise it moves to
                        // the next, larger travel row, and tT then reports that larger travel.
                        if (springSize.IsNumeric() && springSize.ToInt32() > 0) { break; }
                    }

                    // fig is assigned even when no column matched and f is false, so callers must
                    // check the return value before using fig.
                    fig = "81-H";
                    return f;
                }
            }
            else if (sMaker == 4)
            {
                // Penn Troll Peerless PTP-200
                double[,] aNS = new double[1, 1];
                ConstantSpringRead_PTP(ref aNS);
                TotalTravelRead_PTP(ref tT0);
                // The Penn Troll search uses the same travel margin as ANVIL: the larger of
                // |vMove| + 1 and 1.2 × |vMove|.
                x = vMove.Abs() + 1d; if (1.2 * vMove.Abs() > x) x = 1.2 * vMove.Abs();
                mIndex = -1;
                // Index 0 is skipped here too. mIndex becomes the first row whose tabulated travel
                // reaches x.
                for (i = 1; i < tT0.Length; i++)
                {
                    if (x <= tT0[i])
                    {
                        mIndex = i; break;
                    }
                }
                // No travel row is large enough, so it returns false with the ref parameters
                // untouched.
                if (mIndex < 0) { return false; }
                else
                {
                    springSize = "-1";
                    // Starting from the first adequate travel row, the inner loop picks the
                    // smallest size column whose load entry is at least hL.
                    for (i = mIndex; i < tT0.Length; i++)
                    {
                        for (j = 1; j <= aNS.GetUpperBound(1); j++)
                        {
                            if (hL <= aNS[i, j])
                            { mIndex = i; tT = tT0[i]; springSize = j.ToString(); f = true; break; }
                        }
                        // This stops at the first row that produced a size. Otherwise springSize
                        // is still "-1" and the next travel row is tried.
                        if (springSize.IsNumeric() && springSize.ToInt32() > 0) { break; }
                    }

                    // As with ANVIL, fig is set whether or not f became true.
                    fig = "PTP-200";
                    return f;
                }
            }
            else if (sMaker == 3)
            {
                // LISEGA
                double[,,] aNS = new double[1, 1, 1];
                // For LISEGA, aNS is indexed by [k, i, j], and aNSHmax[k, j] supplies the travel
                // paired with load column j. lgListNo[k, i] holds the figure text returned for a
                // match.
                string[,] lgListNo = new string[1, 1]; double[,] aNSHmax = new double[1, 1];
                ConstantSpringRead_LISEGA(ref aNS, ref lgListNo, ref aNSHmax);
                tmpSpringSize = "";
                // fig is cleared first, so a LISEGA search that finds nothing leaves fig empty but
                // springSize and tT unchanged.
                fig = "";
                // k starts at 2. All three bounds come from aNSHmax, so aNS must be at least as
                // large in each index used.
                for (k = 2; k <= aNSHmax.GetUpperBound(0); k++)
                {
                    for (i = 1; i <= aNSHmax.GetUpperBound(1); i++)
                    {
                        // j stops one short of the upper bound so that j + 1 stays inside the
                        // column range.
                        for (j = 1; j <= aNSHmax.GetUpperBound(1) - 1; j++)
                        {
                            // The lower bound is inclusive and the upper exclusive. Two equal
                            // adjacent loads can never satisfy both tests, so the divisor below is
                            // never zero.
                            if (hL >= aNS[k, i, j] && hL < aNS[k, i, j + 1])
                            {
                                // frac is 1 at the lower load and falls toward 0 at the upper.
                                // With loads 100 and 200 and hL = 150, frac = (200 - 150) / (200 -
                                // 100) = 0.5.
                                double frac = (aNS[k, i, j + 1] - hL) / (aNS[k, i, j + 1] - aNS[k, i, j]); // convert loads list to total travel with interpolation
                                // Continuing that example with aNSHmax values 300 and 400, hx =
                                // 0.5 × 300 + 0.5 × 400 = 350. At hL = 100, hx is exactly
                                // aNSHmax[k, j].
                                hx = frac * aNSHmax[k, j] + (1d - frac) * aNSHmax[k, j + 1];
                                // The first bracket in k, i, j order whose interpolated travel
                                // covers |vMove| wins, and the method returns at once. springSize
                                // is "na" because LISEGA identifies the unit by the figure text
                                // alone.
                                if (vMove.Abs() <= hx)
                                {
                                    f = true; fig = lgListNo[k, i];
                                    springSize = "na";
                                    tT = hx;
                                    return f;
                                }
                            }
                        }
                    }
                }
                // This point is reached only when no bracket allowed enough travel, so f is false
                // here.
                return f;
            }
            else
            {
                // Any maker code other than 0, 3 or 4 has no constant-spring tables, and it
                // returns false without touching the ref parameters.
                return false;
            }
        }

        /// <summary>
        /// Returns a height for the selected unit, or -1 when no band or type matches. For LISEGA
        /// it also writes the type-16 designation into type2. tT is the travel from DoCalculation2,
        /// and loads is used only by the Penn Troll bands.
        /// </summary>
        private double ConstSpringHeight(int sMaker, double vMove, string sIZE, double tT, string type1, ref string type2, double loads)
        // **************************************************************************************
        {
            // cSH is the total travel. The Penn Troll and ANVIL bands below are chosen by it.
            double cSH = tT;
            double id = 0; // 12 Jul 2014 - Added for PTP #
            // -1 is the "no match" result that every branch falls back to.
            double tmpCSH = -1;

            switch (sMaker)
            {
                case 3:
                    // LISEGA
                    type1 = type1.Trim();
                    // Only strings longer than two characters after trimming are looked at.
                    // Shorter ones return -1 and leave type2 as the caller passed it.
                    if (type1.Length > 2)
                    {
                        // The two-character suffix from Right(2) selects both the height and the
                        // "16 …" designation. That designation is the key ConstSpringBFlange uses
                        // for its LISEGA dimensions.
                        switch (type1.Right(2))
                        {
                            case "D2": { tmpCSH = 28d; type2 = "16 D2 19"; } break;
                            case "D3": { tmpCSH = 47.5; type2 = "16 D3 19"; } break;
                            // SS2017.1 using Type 16 splits now Added "15" suffix to cautiousness sake
                            case "12": { tmpCSH = 28.75d; type2 = "16 12 15"; } break;
                            case "13": { tmpCSH = 51.25d; type2 = "16 13 15"; } break;
                            case "22": { tmpCSH = 29d; type2 = "16 22 15"; } break;
                            case "23": { tmpCSH = 51.25d; type2 = "16 23 15"; } break;
                            case "32": { tmpCSH = 29.25d; type2 = "16 32 15"; } break;
                            case "33": { tmpCSH = 52.25d; type2 = "16 33 15"; } break;
                            case "42": { tmpCSH = 31.75d; type2 = "16 42 15"; } break;
                            case "43": { tmpCSH = 55.25d; type2 = "16 43 15"; } break;
                            case "52": { tmpCSH = 32.75d; type2 = "16 52 15"; } break;
                            case "53": { tmpCSH = 56.5d; type2 = "16 53 15"; } break;
                            case "62": { tmpCSH = 36.25d; type2 = "16 62 15"; } break;
                            case "63": { tmpCSH = 61.5d; type2 = "16 63 15"; } break;
                            case "72": { tmpCSH = 39d; type2 = "16 72 15"; } break;
                            case "73": { tmpCSH = 64d; type2 = "16 73 15"; } break;
                            case "82": { tmpCSH = 43.25d; type2 = "16 82 15"; } break;
                            case "83": { tmpCSH = 72.25d; type2 = "16 83 15"; } break;
                            case "92": { tmpCSH = 46d; type2 = "16 92 15"; } break;
                            case "93": { tmpCSH = 74.5d; type2 = "16 93 15"; } break;
                            // An unknown suffix clears type2 as well as returning -1, so callers
                            // cannot reuse a stale designation.
                            default: { tmpCSH = -1.0; type2 = ""; } break;
                        }
                    }
                    break;
                case 4:
                    // Penn Troll Peerless
                    id = loads;
                    // Travel bands are [1.5, 4.25), [4.25, 6.25) and [6.25, 8]. A travel outside
                    // all three leaves -1.
                    if (cSH >= 1.5d && cSH < 4.25d)
                    {
                        // For a positive vMove the smaller heights apply. Zero or negative
                        // movement takes the else branch, which in this band is 4 higher in every
                        // load range.
                        if (vMove > 0d)
                        {
                            // Load ranges are tested in ascending order with whole-number bounds.
                            // A load between two ranges, such as 243.5, or above 7538 matches none
                            // and keeps -1.
                            if (id >= 44d && id <= 243d) tmpCSH = 10d; else if (id >= 244d && id <= 1018d) tmpCSH = 11.5d; else if (id >= 1019d && id <= 3516d) tmpCSH = 12.5d; else if (id >= 3517d && id <= 7538d) tmpCSH = 15.5d;
                        }
                        else
                        {
                            if (id >= 44d && id <= 243d) tmpCSH = 14d; else if (id >= 244d && id <= 1018d) tmpCSH = 15.5d; else if (id >= 1019d && id <= 3516d) tmpCSH = 16.5d; else if (id >= 3517d && id <= 7538d) tmpCSH = 19.5d;
                        }
                    }
                    else if (cSH >= 4.25d && cSH < 6.25d)
                    {
                        // In the middle travel band, the heights for zero or negative movement are
                        // 6 above those for positive movement.
                        if (vMove > 0d)
                        {
                            if (id >= 34d && id <= 183d) tmpCSH = 10d; else if (id >= 184d && id <= 765d) tmpCSH = 11.5d; else if (id >= 766d && id <= 2402d) tmpCSH = 12.5d; else if (id >= 2403d && id <= 5663d) tmpCSH = 15.5d; else if (id >= 5664d && id <= 12140d) tmpCSH = 21.5d;
                        }
                        else
                        {
                            if (id >= 34d && id <= 183d) tmpCSH = 16d; else if (id >= 184d && id <= 765d) tmpCSH = 17.5d; else if (id >= 766d && id <= 2402d) tmpCSH = 18.5d; else if (id >= 2403d && id <= 5663d) tmpCSH = 21.5d; else if (id >= 5664d && id <= 12140d) tmpCSH = 27.5d;
                        }
                    }
                    else if (cSH >= 6.25d && cSH <= 8d)
                    {
                        // In the longest travel band, the difference between the two movement
                        // directions grows to 8. The top load range reaches 19552.
                        if (vMove > 0d)
                        {
                            if (id >= 25d && id <= 151d) tmpCSH = 10d; else if (id >= 152d && id <= 632d) tmpCSH = 11.5d; else if (id >= 633d && id <= 1985d) tmpCSH = 12.5d; else if (id >= 1986d && id <= 4680d) tmpCSH = 18d; else if (id >= 4681d && id <= 10033d) tmpCSH = 22d; else if (id >= 10034d && id <= 19552d) tmpCSH = 25d;
                        }
                        else
                        {
                            if (id >= 25d && id <= 151d) tmpCSH = 18d; else if (id >= 152d && id <= 632d) tmpCSH = 19.5d; else if (id >= 633d && id <= 1985d) tmpCSH = 20.5d; else if (id >= 1986d && id <= 4680d) tmpCSH = 26d; else if (id >= 4681d && id <= 10033d) tmpCSH = 30d; else if (id >= 10034d && id <= 19552d) tmpCSH = 33d;
                        }
                    }
                    break;
                default:
                    // Assumed ANVIL
                    if (!sIZE.IsNumeric()) return -1;
                    // Sizes are grouped as 10–18, 19–34, 35–49 and 50–63, each with a short and a
                    // long travel band. A travel in the gap between bands, for example size 20
                    // with cSH = 5.2 (between 5 and 5.5), ends at -1.
                    if (sIZE.ToInt32() >= 10 && sIZE.ToInt32() <= 18 && cSH >= 2d && cSH <= 3.5d)
                    {
                        // Both branches equal base - 0.5 × vMove. With base 16.125, vMove = 1.5
                        // gives 15.375 and vMove = -1.5 gives 16.875.
                        if (vMove > 0d) tmpCSH = 16.125d - 0.5d * vMove; else tmpCSH = 16.125d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 10 && sIZE.ToInt32() <= 18 && cSH >= 4d && cSH <= 6d)
                    {
                        if (vMove > 0d) tmpCSH = 19.875d - 0.5d * vMove; else tmpCSH = 19.875d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 19 && sIZE.ToInt32() <= 34 && cSH >= 2d && cSH <= 5d)
                    {
                        if (vMove > 0d) tmpCSH = 23.125d - 0.5d * vMove; else tmpCSH = 23.125d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 19 && sIZE.ToInt32() <= 34 && cSH >= 5.5d && cSH <= 8d)
                    {
                        if (vMove > 0d) tmpCSH = 27.5d - 0.5d * vMove; else tmpCSH = 27.5d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 35 && sIZE.ToInt32() <= 49 && cSH >= 2.5d && cSH <= 6d)
                    {
                        if (vMove > 0d) tmpCSH = 25.75d - 0.5d * vMove; else tmpCSH = 25.75d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 35 && sIZE.ToInt32() <= 49 && cSH >= 6.5d && cSH <= 10d)
                    {
                        if (vMove > 0d) tmpCSH = 31.625d - 0.5d * vMove; else tmpCSH = 31.625d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 50 && sIZE.ToInt32() <= 63 && cSH >= 3d && cSH <= 6.5d)
                    {
                        if (vMove > 0d) tmpCSH = 28.5d - 0.5d * vMove; else tmpCSH = 28.5d + 0.5d * vMove.Abs();
                    }
                    else if (sIZE.ToInt32() >= 50 && sIZE.ToInt32() <= 63 && cSH >= 7d && cSH <= 10d)
                    {
                        if (vMove > 0d) tmpCSH = 34d - 0.5d * vMove; else tmpCSH = 34d + 0.5d * vMove.Abs();
                    }
                    else tmpCSH = -1;
                    break;
            }

            // Return result
            return tmpCSH;
        }

        /// <summary>
        /// Returns the back-flange dimensions as display text, or "na" when the figure, size or
        /// load band is not covered. uN 1 or 2 gives millimetres, and any other value gives inches.
        /// The PTP bands match those in ConstSpringHeight, but here they are tested on loads.
        /// </summary>
        private string ConstSpringBFlange(int sMaker, string sIZE, string fig, int uN, double loads, double tT)
        // ******************************************************************************************
        {
            // The load is held in the local named vMove, so every vMove comparison below is a load
            // test.
            double vMove = loads;
            double cSH = tT;
            // fig is trimmed before the exact string comparisons below, since a trailing space
            // would miss every case.
            fig = fig.Trim();   // ' removes trailing space from string
            switch (sMaker)
            { 
                case 3:
                    // LISEGA Back Flange Diameter
                    switch (fig)
                    {
                        // These case labels are the type2 strings ConstSpringHeight produces, so a
                        // designation passed on from it lands in one of them.
                        case "16 D2 19":
                            // Type 16
                            switch (uN)
                            {
                                // uN 1 and 2 share the metric text. Every other uN value,
                                // including 0 and negatives, falls to the imperial text.
                                case 1:
                                case 2:
                                    return "241mm x 70mm";
                                default:
                                    return "9.1/2\" x 2.3/4\"";
                            }

                        case "16 D3 19":
                            // Type 16
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "260mm x 70mm";
                                default:
                                    return "10.1/4\" x 2.3/4\"";
                            }
                        case "16 12 15":
                        case "16 13 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "273mm x 114mm";
                                default:
                                    return "10.3/4\" x 4.1/2\"";
                            }
                        case "16 22 15":
                        case "16 23 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "343mm x 140mm";
                                default:
                                    return "13.1/2\" x 5.1/2\"";
                            }
                        case "16 32 15":
                        case "16 33 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "349mm x 140mm";
                                default:
                                    return "13.3/4\" x 5.1/2\"";
                            }
                        case "16 42 15":
                        case "16 43 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "387mm x 159mm";
                                default:
                                    return "15.1/4\" x 6.1/4\"";
                            }
                        case "16 52 15":
                        case "16 53 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "483mm x 197mm";
                                default:
                                    return "19\" x 7.3/4\"";
                            }
                        case "16 62 15":
                        case "16 63 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "572mm x 248mm";
                                default:
                                    return "22.1/2\" x 9.3/4\"";
                            }
                        case "16 72 15":
                        case "16 73 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "641mm x 273mm";
                                default:
                                    return "25.1/4\" x 10.3/4\"";
                            }
                        case "16 82 15":
                        case "16 83 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "641mm x 279mm";
                                default:
                                    return "25.1/4\" x 11\"";
                            }
                        case "16 92 15":
                        case "16 93 15":
                            // Type 16 - SS2017.1 added suffix 15
                            switch (uN)
                            {
                                case 1:
                                case 2:
                                    return "743mm x 298mm";
                                default:
                                    return "29.1/4\" x 11.3/4\"";
                            }
                        default:
                            // An unknown LISEGA designation gives "na" rather than a dimension.
                            return "na";
                    }
                // Penn Troll dimensions are given only when fig is exactly "PTP-200". Any other
                // figure skips to "na".
                case 4:
                    // PennTroll Back Flange Diameter
                    if (fig == "PTP-200")
                    {
                        // PTP-200
                        if (cSH >= 1.5d && cSH < 4.25d)
                        {
                            if (vMove >= 44d && vMove <= 243d)
                            {
                                // PTP 200
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        // The metric values are the imperial inches × 25.4,
                                        // rounded by the "0" format. 393.7 becomes "394" and 254
                                        // stays "254", giving "394mm x 254mm" beside 15.1/2" x
                                        // 10".
                                        return 393.7.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "15.1/2\" x 10\"";
                                }
                            }
                            else if (vMove >= 244d && vMove <= 1018d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 393.7.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "15.1/2\" x 10\"";
                                }
                            }
                            else if (vMove >= 1019d && vMove <= 3516d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 444.5.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "17.1/2\" x 12\"";
                                }
                            }
                            else if (vMove >= 3517d && vMove <= 7538d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 495.3.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "19.1/2\" x 12\"";
                                }
                            }

                        }
                        else if (cSH >= 4.25d && cSH < 6.25d)
                        {
                            // These are the same load ranges as in ConstSpringHeight's middle
                            // travel band. The width steps up from 10" to 12" above a load of 765.
                            if (vMove >= 34d && vMove <= 183d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 476.25.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "18.3/4\" x 10\"";
                                }
                            }
                            else if (vMove >= 184d && vMove <= 765d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 482.6.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "19\" x 10\"";
                                }
                            }
                            else if (vMove >= 766d && vMove <= 2402d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 546.1.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "21.1/2\" x 12\"";
                                }
                            }
                            else if (vMove >= 2403d && vMove <= 5663d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 590.55.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "23.1/4\" x 12\"";
                                }
                            }
                            else if (vMove >= 5664d && vMove <= 12140d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 692.15.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "27.1/4\" x 12\"";
                                }
                            }

                        }
                        else if (cSH >= 6.25d && cSH <= 8d)
                        {
                            // This is the longest travel band. Its top range, 10034 to 19552, is
                            // the only one with a 14" second dimension.
                            if (vMove >= 25 && vMove <= 151)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 558.8.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "22\" x 10\"";
                                }
                            }
                            else if (vMove >= 152d && vMove <= 632d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 584.2.ToString("0") + "mm x " + 254d.ToString("0") + "mm";
                                    default:
                                        return "23\" x 10\"";
                                }
                            }
                            else if (vMove >= 633d && vMove <= 1985d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 647.7.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "25.1/2\" x 12\"";
                                }
                            }
                            else if (vMove >= 1986d && vMove <= 4680d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 711.2.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "28\" x 12\"";
                                }
                            }
                            else if (vMove >= 4681d && vMove <= 10033d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 787.4.ToString("0") + "mm x " + 304.8.ToString("0") + "mm";
                                    default:
                                        return "31\" x 12\"";
                                }
                            }
                            else if (vMove >= 10034d && vMove <= 19552d)
                            {
                                switch (uN)
                                {
                                    case 1:
                                    case 2:
                                        return 895.35.ToString("0") + "mm x " + 355.6.ToString("0") + "mm";
                                    default:
                                        return "35.1/4\" x 14\"";
                                }
                            } // else not possible because max Loads range
                        }
                    }
                    // This is reached when fig is not "PTP-200", or when the travel or load falls
                    // outside every band.
                    return "na";
                // Any maker code other than 3 and 4 is treated as ANVIL. Only figure "81-H" with a
                // numeric size in one of the four groups used by ConstSpringHeight gets
                // dimensions.
                default:
                    // ANVIL Back Flange Outside Diameter
                    if (!sIZE.IsNumeric()) return "na";
                    else if (fig == "81-H" && sIZE.ToInt32() >= 10 && sIZE.ToInt32() <= 18)
                    {
                        // In every size group, uN 1 or 2 gives millimetres and any other value
                        // gives inches.
                        switch (uN)
                        {
                            case 1:
                            case 2:
                                return "356mm x 305mm";
                            default:
                                return "14\" x 12\"";
                        }
                    }
                    else if (fig == "81-H" && sIZE.ToInt32() >= 19 && sIZE.ToInt32() <= 34)
                    {
                        switch (uN)
                        {
                            case 1:
                            case 2:
                                return "438mm x 356mm";
                            default:
                                return "17.1/4\" x 14\"";
                        }
                    }
                    else if (fig == "81-H" && sIZE.ToInt32() >= 35 && sIZE.ToInt32() <= 49)
                    {
                        switch (uN)
                        {
                            case 1:
                            case 2:
                                return "533mm x 432mm";
                            default:
                                return "21\" x 17\"";
                        }
                    }
                    else if (fig == "81-H" && sIZE.ToInt32() >= 50 && sIZE.ToInt32() <= 63)
                    {
                        switch (uN)
                        {
                            case 1:
                            case 2:
                                return "654mm x 483mm";
                            default:
                                return "25.3/4\" x 19\"";
                        }
                    }
                    // A figure other than "81-H", or a size below 10 or above 63, ends here.
                    return "na";
            }
        }

    }
}
