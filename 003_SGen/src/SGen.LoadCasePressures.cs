/*
 * Scans the CII_EL_TBLs rows to count how many numbered pressure and temperature cases hold data
 * and whether every later pressure repeats P1, then keeps or zeroes a pressure by that result.
 * CheckIfOnlyP1 tests cases 2 to 9 in order. It stops at the first case whose pressure and
 * temperature are zero on every row with EL_REF_AVAIL set, and the count is the case before it, or
 * 9 if none is zero. When the count is at least 2 and each row's P1 equals all its other counted
 * pressures, flagPress becomes 1. P_CII keeps case 1 pressures and zeroes other cases only when
 * its flag is 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Tools;


namespace S_Gen
{
    public partial class SGen
{

		/// <summary>
		/// Results come back through the ref parameters: numofCases always ends between 1 and 9,
		/// and flagPress ends at 0 or 1. Max and Min throw InvalidOperationException when no row
		/// has EL_REF_AVAIL set, so at least one such row is required.
		/// </summary>
		private void CheckIfOnlyP1(ref int flagPress, ref int numofCases)
		{
            // Both outputs are cleared first because numofCases == 0 is the condition that lets
            // each later block run; a nonzero value passed in would otherwise skip the scan.
            flagPress = 0;
            numofCases = 0;
            // These four arrays hold per-case aggregates over rows with EL_REF_AVAIL: max and min
            // pressure, then max and min temperature. Each value sits at the index equal to its
            // case number, 1 to 9.
            double[] array = new double[10];
            double[] array2 = new double[10];
            double[] array3 = new double[10];
            double[] array4 = new double[10];
            array[1] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P1);
            array2[1] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P1);
            array3[1] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T1);
            array4[1] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T1);
            array[2] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P2);
            array2[2] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P2);
            array3[2] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T2);
            array4[2] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T2);
            // A case counts as empty only when all four aggregates are exactly 0.0, which means
            // every filtered row has zero pressure and zero temperature for it. Example: P2 and T2
            // zero everywhere gives numofCases = 1, and flagPress stays 0 because no equality test
            // runs for a single case.
            if (array[2] == 0.0 && array2[2] == 0.0 && array3[2] == 0.0 && array4[2] == 0.0)
            {
                numofCases = 1;
            }
            // Each later block runs only while no empty case has been found, so the first empty
            // case n ends the scan with numofCases = n - 1.
            if (numofCases == 0)
            {
                array[3] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P3);
                array2[3] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P3);
                array3[3] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T3);
                array4[3] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T3);
                if (array[3] == 0.0 && array2[3] == 0.0 && array3[3] == 0.0 && array4[3] == 0.0)
                {
                    numofCases = 2;
                    // The equality test runs over every row of CII_EL_TBLs, not only the filtered
                    // ones, and one row with P1 != P2 keeps flagPress at 0. Example: rows with
                    // (P1, P2) = (10, 10) and (5, 5) set the flag, while (10, 10) and (5, 6) do
                    // not.
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            if (numofCases == 0)
            {
                array[4] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P4);
                array2[4] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P4);
                array3[4] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T4);
                array4[4] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T4);
                if (array[4] == 0.0 && array2[4] == 0.0 && array3[4] == 0.0 && array4[4] == 0.0)
                {
                    numofCases = 3;
                    // The same rule is widened to three cases: each row must have P1 equal to both
                    // P2 and P3.
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            if (numofCases == 0)
            {
                array[5] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P5);
                array2[5] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P5);
                array3[5] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T5);
                array4[5] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T5);
                if (array[5] == 0.0 && array2[5] == 0.0 && array3[5] == 0.0 && array4[5] == 0.0)
                {
                    numofCases = 4;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            if (numofCases == 0)
            {
                array[6] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P6);
                array2[6] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P6);
                array3[6] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T6);
                array4[6] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T6);
                if (array[6] == 0.0 && array2[6] == 0.0 && array3[6] == 0.0 && array4[6] == 0.0)
                {
                    numofCases = 5;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4 || r.EL_P1 != r.EL_P5).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            if (numofCases == 0)
            {
                array[7] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P7);
                array2[7] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P7);
                array3[7] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T7);
                array4[7] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T7);
                if (array[7] == 0.0 && array2[7] == 0.0 && array3[7] == 0.0 && array4[7] == 0.0)
                {
                    numofCases = 6;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4 || r.EL_P1 != r.EL_P5 || r.EL_P1 != r.EL_P6).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            if (numofCases == 0)
            {
                array[8] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P8);
                array2[8] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P8);
                array3[8] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T8);
                array4[8] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T8);
                if (array[8] == 0.0 && array2[8] == 0.0 && array3[8] == 0.0 && array4[8] == 0.0)
                {
                    numofCases = 7;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4 || r.EL_P1 != r.EL_P5 || r.EL_P1 != r.EL_P6 || r.EL_P1 != r.EL_P7).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
            // Case 9 is the last slot, so this block decides between a count of 8 and a count of
            // 9.
            if (numofCases == 0)
            {
                array[9] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_P9);
                array2[9] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_P9);
                array3[9] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Max((CII_EL_TBL r) => r.EL_T9);
                array4[9] = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Min((CII_EL_TBL r) => r.EL_T9);
                if (array[9] == 0.0 && array2[9] == 0.0 && array3[9] == 0.0 && array4[9] == 0.0)
                {
                    numofCases = 8;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4 || r.EL_P1 != r.EL_P5 || r.EL_P1 != r.EL_P6 || r.EL_P1 != r.EL_P7 || r.EL_P1 != r.EL_P8).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
                else
                {
                    // No case from 2 to 9 is empty, so numofCases is 9, and the flag requires P1
                    // to equal P2 through P9 on every row.
                    numofCases = 9;
                    if (CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_P1 != r.EL_P2 || r.EL_P1 != r.EL_P3 || r.EL_P1 != r.EL_P4 || r.EL_P1 != r.EL_P5 || r.EL_P1 != r.EL_P6 || r.EL_P1 != r.EL_P7 || r.EL_P1 != r.EL_P8 || r.EL_P1 != r.EL_P9).Count() == 0)
                    {
                        flagPress = 1;
                    }
                }
            }
        }

		/// <summary>
		/// Returns pVal unchanged when lC is 1, whatever the flag. For any other lC it returns 0.0
		/// only when flagP is exactly 1, so values such as 0 or 2 keep pVal. Example: P_CII(150, 3,
		/// 1) is 0.0, while P_CII(150, 1, 1) and P_CII(150, 3, 0) are both 150.
		/// </summary>
		private static double P_CII(double pVal, int lC, int flagP)
		{
			if (lC == 1)
			{
				return pVal;
			}
			if (flagP == 1)
			{
				return 0.0;
			}
			return pVal;
		}
    }
}
