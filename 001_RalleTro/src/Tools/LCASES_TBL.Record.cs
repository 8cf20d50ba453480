/*
 * Holds one record's job, case and description fields, and formats its multiplier and numbered
 * label for display.
 */
using RalleTro.Tools;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Math;
using HelixToolkit.Wpf;
using System;

namespace RalleTro.Tools
{
    public class LCASES_TBL
    {
        public string JOBNAME;
        public string LCASE;
        public int LCASE_NUM = 0;
        public string LCASEDESC;
        public string LCASEDESC2;

        public bool LCASE_ISFORSPRHOT = false;
        /// <summary>
        /// Any negative value, including the default -1, means unknown and makes LCASE_MUMULTI_STR
        /// return "Not Known".
        /// </summary>
        public double LCASE_MUMULTI { get; set; } = -1;
        
        public string LCASE_MUMULTI_STR
        {
            get
            {
                if (LCASE_MUMULTI>=0)
                {
                    return LCASE_MUMULTI.ToString("0.000");
                }
                else
                {
                    return "Not Known";
                }
            }
        }
        /// <summary>
        /// Left-pads the number to three characters, so 7 gives "  7 LCASE LCASEDESC"; Math.Max
        /// keeps the pad count from going negative, which would throw, for numbers four or more
        /// characters long.
        /// </summary>
        public string LCASE_SHOW { get { return string.Format("{0}{1} {2} {3}", new string(' ', Math.Max(0, 3 - LCASE_NUM.ToString().Length)), LCASE_NUM, LCASE, LCASEDESC); } }

    }


}
