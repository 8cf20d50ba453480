/*
 * Turns IDF text lines into numbers for the rest of the generator. GetDataFromIDF splits a line at
 * the ends of its first eight space-separated words: words 2–4 are the first coordinate string,
 * 5–7 the second, word 8 a size, and everything after it the remaining text. When that remaining
 * text has five comma-separated parts, the line counts as a component and the size is converted to
 * inches. GetCoordinatesFromString_IDF then takes a three-number coordinate string, scales it,
 * translates it by a base point and reorders its axes into three ref outputs.
 */
using System;

using RalleTro.Extensions;
using System.Windows; 

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Returns 1 when the outputs were written and 0 when the string is not three values or is
        /// all zeros; on 0 the ref outputs keep their previous values.
        /// </summary>
        private int GetCoordinatesFromString_IDF(string eL_COORD, double base_EW, double base_NS, double base_EL, ref double x1, ref double y1, ref double z1, int flag_COORD)
        {
            int ret = 0;
            int restOfText = 0;
            double xTemp = 0;
            double yTemp = 0;
            double zTemp = 0;
            string [] components = eL_COORD.Split2( " " );

            // Exactly three parts are required; two or four parts are both rejected.
            if( components.Length - 1  !=  2 )
            {
                return ret; // empty
            }

            restOfText = eL_COORD.Length;
            // Raw values are divided by 100, so "1500 -2300 400" gives 15, -23, 4.
            xTemp = Convert.ToDouble(components[0]) / 100;
            yTemp = Convert.ToDouble(components[1]) / 100;
            zTemp = Convert.ToDouble(components[2]) / 100;

            // A point at the exact origin is treated as no coordinate, before the base offset is
            // added.
            if(xTemp == 0 && yTemp == 0 & zTemp == 0)
            {
                return 0;// empty
            }

            xTemp = xTemp + base_EW; //add for translation
            yTemp = yTemp + base_NS;
            zTemp = zTemp + base_EL;

            // flag_COORD picks the axis mapping applied after translation. With flag 0, x=15,
            // y=-23, z=4 becomes x1=23, y1=4, z1=-15. Any other flag value writes nothing but
            // still returns 1.
            switch(flag_COORD)
            {
                case (0):
                    x1 = yTemp * -1;
                    y1 = zTemp;
                    z1 = xTemp * -1;
                    break;
                case (1):
                    x1 = xTemp;
                    y1 = zTemp;
                    z1 = yTemp * -1;
                    break;
                case (2):
                    x1 = xTemp;
                    y1 = yTemp;
                    z1 = zTemp;
                    break;
                case (3):
                    x1 = yTemp;
                    y1 = xTemp;
                    z1 = zTemp;
                    break;
            }
            return 1;
        }

        /// <summary>
        /// isComp is reset at the start. sOUR_PSIZEN is only written when the line is recognised as
        /// a component.
        /// </summary>
        private void GetDataFromIDF(string lString,  ref string sOUR_COORD, ref string sOUR_COORD2, 
            ref double sOUR_PSIZEN, ref string theOthers, ref bool isComp, string uNITS_NPS)
        {
            string textString = "";
            int [] pos = new int[9];
            int i = 0;
            int j = 0;
            isComp = false;

            string[] leftPartArray = null;

            string[] components = lString.Split2( " " );
            if( components.Length > 5 )
            {
                // When the second part is longer than 10 characters and the character checked at
                // 17 is a dash, spaces are put around the 32 characters taken from there. This
                // lets the word scan below split at those points.
                if( components[ 1 ].Length > 10 )
                {
                    // if dash found at the minus negative side here, fill in some spaces again
                    if( lString.Mid( 17, 1 ) == "-" ) 
                    {
                        lString = lString.Left( 16 ) + " " + lString.Mid( 17, 32 ) + " " + lString.Right( lString.Length - 48 );
                    }
                }
            }


            textString = lString.Trim();

            

            //Determine the position of the "spaces" in the string
            for (i = 2; i <= textString.Length; i++)
            {
                // Records where each word ends: a non-space followed by a space. pos[1]..pos[8]
                // hold the first eight word ends, and pos[0] is never set.
                if ((textString.Mid(i - 1, 1) != " ") && (textString.Mid(i, 1) == " "))
                {
                    j = j + 1;
                    pos[j] = i;
                    if (j >= 8) break;
                }
            }

            //Coordinates
            sOUR_COORD = textString.Mid(pos[1], pos[4] - pos[1]).Trim();
            sOUR_COORD2 = textString.Mid(pos[4], pos[7] - pos[4]).Trim();
            // If fewer than eight word ends are found, pos[8] stays 0 and theOthers is the whole
            // trimmed line.
            theOthers = textString.Right(textString.Length - pos[8]);

            //other strings will contain the "local" label of the element
            leftPartArray = theOthers.Split2(',');

            if (pos.Length >= 9)
            {
                // A component needs all eight word ends and exactly five comma-separated parts
                // after them.
                if (pos[8] > 0 && leftPartArray.Length == 5 ) 
                {
                    //Get the diameter of the component
                    isComp = true;

                    if (uNITS_NPS == "MM")
                    {
                        // The size is word 8, the text between the ends of words 7 and 8.
                        int comp_DNUnit = System.Convert.ToInt32(textString.Mid(pos[7], pos[8] - pos[7]).Trim());
                        if (comp_DNUnit > 99)
                        {
                            // Sizes from 100 up are divided by 25 and rounded to a whole number,
                            // e.g. 150 → 6.
                            sOUR_PSIZEN = System.Convert.ToDouble(System.Convert.ToInt32(comp_DNUnit / 25.0).ToString("0.0000")); //mm -> inch 
                        }
                        else
                        {
                            // Sizes under 100 use a fixed table. Any size not listed gives 0.
                            switch (comp_DNUnit)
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
                                    sOUR_PSIZEN = 1;
                                    break;
                                case 32:
                                    sOUR_PSIZEN = 1.25;
                                    break;
                                case 40:
                                    sOUR_PSIZEN = 1.5;
                                    break;
                                case 50:
                                    sOUR_PSIZEN = 2;
                                    break;
                                case 65:
                                    sOUR_PSIZEN = 2.5;
                                    break;
                                case 80:
                                    sOUR_PSIZEN = 3;
                                    break;
                                default:
                                    sOUR_PSIZEN = 0;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Outside MM units the size is read as sixteenths of an inch.
                        double comp_DN = System.Convert.ToInt32(textString.Mid(pos[7], pos[8] - pos[7]).Trim());
                        // 1071 maps straight to 68 instead of being divided.
                        if (comp_DN == 1071)
                        {
                            sOUR_PSIZEN = 68;
                        }
                        else
                        {
                            // The result is rounded to four decimals, e.g. 32 → 2 and 6 → 0.375.
                            sOUR_PSIZEN = System.Convert.ToDouble(((comp_DN / 16.0)).ToString("0.0000"));
                        }
                    }

                }
            }
        }
    }
}
