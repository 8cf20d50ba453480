/*
 * Holds one row of numeric values for a node (FA to FC, MA to MC, VX to VZ, ratio and category
 * codes, all starting at zero) plus the line key and its text.
 */
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class CII_EQNL_TBL
    {
        public int EQNL_FID { get; set; } = 0;
        public int EQNL_ID = 0;
        public int EQNL_NODE = 0;
        public double EQNL_FA = 0;
        public double EQNL_FB = 0;
        public double EQNL_FC = 0;
        public double EQNL_MA = 0;
        public double EQNL_MB = 0;
        public double EQNL_MC = 0;
        public double EQNL_VX = 0;
        public double EQNL_VY = 0;
        public double EQNL_VZ = 0;
        public int EQNL_RATI = 0;
        public int EQNL_LN_KEY;
        public string EQNL_CONTENTS;
        public int EQNL_CATE = 0;
        /// <summary>
        /// Shallow copy; value fields are copied and the contents string reference is shared.
        /// </summary>
        public CII_EQNL_TBL Clone()
        {
            return (CII_EQNL_TBL)this.MemberwiseClone();
        }
    }
}
