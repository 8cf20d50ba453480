/*
 * Holds displacement rows keyed by node and sub-index; the six components start at 9999.99 until
 * TableFill parses a value from a text line, and Clone gives a shallow copy.
 */
using RalleTro.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalleTro.Tools
{
    public class CII_DISP_TBL
    {
        public int DISP_FID { get; set; } = 0;
        public int DISP_ID = 0;
        public int DISP_NODE = 0;
        public int DISP_ID_SUB;
        public double DX = 9999.99;
        public double DY = 9999.99;
        public double DZ = 9999.99;
        public double RX = 9999.99;
        public double RY = 9999.99;
        public double RZ = 9999.99;
        public int DISP_LN_KEY;
        public string DISP_CONTENTS;

        /// <summary>
        /// Tries DX to RZ with suffixes 1 to 9; for each token found, the row for this node and
        /// sub-index must already exist, as First throws when none matches.
        /// </summary>
        public static void TableFill(List<CII_DISP_TBL> cII_DISP_TBLs,int nODE_NUM,string lString)
        {
            string[] dirs = new string[] { "DX", "DY", "DZ", "RX", "RY", "RZ" };

            foreach (var d in dirs)
                for (int i = 1; i < 10; i++)
                {
                    if (lString.InStr(d + i.ToString()) > 0)
                    {
                        var dison = cII_DISP_TBLs.First(r => r.DISP_NODE == nODE_NUM && r.DISP_ID_SUB == i);
                        var val = lString.EXTAFTER(d + i.ToString() + "=").ToDouble();

                        // Relies on the public field names matching the direction strings exactly.
                        typeof(CII_DISP_TBL).GetField(d).SetValue(dison, val);
                    }
                }
        }

        public CII_DISP_TBL Clone()
        {
            return (CII_DISP_TBL)this.MemberwiseClone();
        }
    }
}
