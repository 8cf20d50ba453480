/*
 * Parses space-separated IDF record text, returning every result through ref parameters.
 * GetDataFromIDF locates word boundaries in a line to cut out two coordinate strings, a size token
 * and a trailing comma-separated tail, and derives a component flag and nominal pipe size.
 * GetCoordinatesFromString_IDF_M turns a three-number coordinate string into scaled, offset and
 * axis-remapped x/y/z values.
 */
using System;
using RalleTro.Extensions;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Returns 1 on success and 0 when the string does not split into exactly three fields or
        /// all three values are zero; on 0 the outputs are left untouched. Example: "100 200 300"
        /// with zero bases and flag 1 gives East 1, North 2, Elevation 3, so x1=1, y1=3, z1=-2.
        /// </summary>
        private int GetCoordinatesFromString_IDF_M(string eL_COORD, double base_EW, double base_NS, double base_EL, ref double x1, ref double y1, ref double z1, int flag_COORD)
        {
            int stringLength = 0;
            int strNum = 0;

            double EastWST = 0.0;
            double NorthSTN = 0.0;
            double GrndF = 0.0;

            string[] strArray = eL_COORD.Split2(" ");
            if (strArray.Length - 1 != 2)
            {
                return 0;
            }

            stringLength = eL_COORD.Length;
            

            EastWST = System.Convert.ToDouble(strArray[0]) / 100.0;
            NorthSTN = System.Convert.ToDouble(strArray[1]) / 100.0;
            GrndF = System.Convert.ToDouble(strArray[2]) / 100.0;
            // The all-zero test runs before the base offsets are added, so a "0 0 0" record is
            // rejected even when the bases are non-zero.
            if (EastWST == 0.0 && NorthSTN == 0.0 & GrndF == 0.0)
            {
                return 0;
            }

            EastWST += base_EW;
            NorthSTN += base_NS;
            GrndF += base_EL;

            // Only flags 0 and 1 assign outputs; any other flag leaves x1, y1 and z1 unchanged yet
            // still returns 1.
            switch (flag_COORD)
            {
                case 0:
                    x1 = NorthSTN * -1.0;
                    y1 = GrndF;
                    z1 = EastWST * -1.0;
                    break;
                case 1:
                    x1 = EastWST;
                    y1 = GrndF;
                    z1 = NorthSTN * -1.0;
                    break;
            }
            return 1;
        }


        private void GetDataFromIDF(string lString, ref string sOUR_COORD, ref string sOUR_COORD2, ref double sOUR_PSIZEN, ref string theOthers,ref bool isComp, string uNITS_NPS)
        {
            string tXT2 = "";
            int[] array = new int[9];
            int num = 0;
            int num2 = 0;
            isComp = false;

            string[] a2 = lString.Split2(" ");
            // A long second field with a hyphen at the checked position is split by inserting
            // spaces, so that the boundary scan below sees separate fields.
            if (a2.Length > 5 && a2[1].Length > 10 && lString.Mid(17, 1) == "-")
            {
                lString = lString.Left(16) + " " + lString.Mid(17, 32)+" "+ lString.Right(lString.Length-48);
            }
            tXT2 = lString.Trim();
            // Records up to eight positions where a non-space is followed by a space into
            // array[1..8]; array[0] stays unused, and slots with no boundary found stay 0.
            for (int i = 2; i <= tXT2.Length; i++)
            {
                if (tXT2.Mid(i - 1, 1) != " " && tXT2.Mid(i, 1) == " ")
                {
                    num2++;
                    array[num2] = i;
                    if (num2 >= 8)
                    {
                        break;
                    }
                }
            }
            // The first coordinate spans the three fields between boundaries 1 and 4, and the
            // second spans boundaries 4 to 7.
            sOUR_COORD = tXT2.Mid(array[1], array[4] - array[1]).Trim();
            sOUR_COORD2 = tXT2.Mid(array[4], array[7] - array[4]).Trim();
            // With no eighth boundary, array[8] is 0 and the whole trimmed line becomes theOthers.
            theOthers = tXT2.Right(tXT2.Length - array[8]);
            string[] array2 = theOthers.Split2(',');
            // The record counts as a component only when eight boundaries exist and the tail has
            // five comma-separated parts; otherwise sOUR_PSIZEN keeps its incoming value.
            if (array.Length >= 9 && array[8] > 0 && array2.Length == 5)
            {
                isComp = true;
                if (uNITS_NPS == "MM")
                {
                    int num3 = Convert.ToInt32(tXT2.Mid(array[7], array[8] - array[7]).Trim());
                    if (num3>99)
                    {
                        // Sizes over 99 mm are divided by 25 and rounded to a whole number, e.g.
                        // 150 gives 6.
                        sOUR_PSIZEN = Convert.ToDouble(Convert.ToInt32(num3 / 25.0).ToString("0.0000"));
                    }
                    else
                    {
                        // Smaller metric sizes map to fixed inch values; any size not listed
                        // yields 0.
                        switch (num3)
                        {
                            case 10:
                                sOUR_PSIZEN = 0.375;
                                break;
                            case 15:
                                sOUR_PSIZEN = 0.5;
                                break;
                            case 20:
                                sOUR_PSIZEN = 0.75;
                                break;
                            case 25:
                                sOUR_PSIZEN = 1.0;
                                break;
                            case 32:
                                sOUR_PSIZEN = 1.25;
                                break;
                            case 40:
                                sOUR_PSIZEN =1.5;
                                break;
                            case 50:
                                sOUR_PSIZEN =2;
                                break;
                            case 65:
                                sOUR_PSIZEN =2.5;
                                break;
                            case 80:
                                sOUR_PSIZEN =3;
                                break;
                            default:
                                sOUR_PSIZEN =0;
                                break;
                        }
                    }
                    
                }
                else
                {
                    // Non-metric size tokens are read as sixteenths of an inch, e.g. 24 gives 1.5.
                    double num4 = Convert.ToInt32(tXT2.Mid(array[7], array[8] - array[7]).Trim());
                    sOUR_PSIZEN = Convert.ToDouble((num4 / 16.0).ToString("0.0000"));

                }
            }
        }
    }
}
