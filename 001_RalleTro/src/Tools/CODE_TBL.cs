/*
 * Holds a code entry with description and version; CODE_DESC_C2_ORI gives the description without
 * its bracketed suffix.
 */
using System;
using System.Linq;

namespace RalleTro.Tools
{
    public class CODE_TBL
    {
        public int CODE_ID { get; set; } = 0;
        public string CODE_DESC_C2 { get; set; } = "";
        public double CODE_VER_C2 { get; set; } = 0;

        /// <summary>
        /// Keeps the trimmed text before the first '(', e.g. "ABC (X)" becomes "ABC".
        /// </summary>
        public string CODE_DESC_C2_ORI
        {
            get
            {
                if (CODE_DESC_C2.Contains('('))
                    return CODE_DESC_C2.Split('(')[0].Trim();
                else
                    return CODE_DESC_C2;
            }
        }
    }
}
