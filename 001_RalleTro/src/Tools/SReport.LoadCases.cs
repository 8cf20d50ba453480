using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Fills LCASES_TBLs from the CAESAR II report's "LISTING OF STATIC LOAD CASES FOR THIS
        /// ANALYSIS" section (code 21 of TableFill_Ready_CAESARII, which must run first): one row per
        /// line "number (type) definition", e.g. "3 (HYD) WW+HP+H" gives LCASE_NUM 3, LCASE "(HYD)"
        /// and the definition as LCASEDESC and LCASEDESC2, the text the restraint and stress tables
        /// name their cases with. A report without that section, or with no case in it, is refused
        /// through errMsg.
        /// </summary>
        public void TableFill_LCASES_TBL_CAESARII(List<string> textlines, ref string errMsg)
        {
            LCASES_TBLs.Clear();
            int startNum = 0, endNum = 0;
            _ReturnRange(21, ref startNum, ref endNum);
            if (startNum == 0)
            {
                errMsg = "The CAESAR II report holds no load case listing (LISTING OF STATIC LOAD CASES FOR THIS ANALYSIS).";
                return;
            }
            var pattern = new Regex(@"^\s*(\d+)\s*(\([A-Z]+\))\s*(.*)$");
            for (int i = startNum + 1; i <= endNum && i < textlines.Count; i++)
            {
                var m = pattern.Match(textlines[i]);
                if (!m.Success) continue;
                string definition = m.Groups[3].Value.Trim();
                LCASES_TBLs.Add(new LCASES_TBL
                {
                    JOBNAME = JOBNAME,
                    LCASE_NUM = int.Parse(m.Groups[1].Value),
                    LCASE = m.Groups[2].Value,
                    LCASEDESC = definition,
                    LCASEDESC2 = definition
                });
            }
            if (LCASES_TBLs.Count == 0)
                errMsg = "The CAESAR II report's load case listing holds no load case.";
        }
    }
}
