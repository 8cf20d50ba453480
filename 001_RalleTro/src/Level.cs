/*
 * Describes an elevation band with a name and lower and upper bounds, plus copies of both bounds
 * offset by a global Y shift. Its label is formatted by the current length unit. Defaults of plus
 * and minus 1e9 leave an unset bound effectively open.
 */
using RalleTro.Extensions;

namespace RalleTro
{
    public class Level
    {
        public string Name { get; set; }
        private double upperEL = 1000000000;
        public double UpperEL
        {
            get
            {
                return upperEL;
            }
            set
            {
                upperEL = value;
            }
        }
        /// <summary>
        /// Adds Tools.CII_COOR_TBL.Shift_Y; for example, UpperEL 5000 with a shift of 200 gives
        /// 5200.
        /// </summary>
        public double UpperEL9 { get { return UpperEL + Tools.CII_COOR_TBL.Shift_Y; } } // by pipe local ori
        public double LowerEL { get; set; } = -1000000000;
        public double LowerEL9 { get { return LowerEL + Tools.CII_COOR_TBL.Shift_Y; } } // by pipe local ori
        public bool IsByUser { get; set; } = false;

        // Name & Elevation
        public string Desc
        {
            get
            {
                // Inch units format both bounds with ToShowFtInch(2). Other units round to whole
                // numbers, for example "L1 [EL.0 ~ EL.3500]".
                if (Tools.EL_PRITERO.UNIT_L == Tools.Unit_Ls.inch)
                {
                    return Name + " [EL." + LowerEL.ToShowFtInch(2) + " ~ EL." + UpperEL.ToShowFtInch(2) + "]";
                }
                else // m, mm
                {
                    return Name + " [EL." + LowerEL.ToString("0") + " ~ EL." + UpperEL.ToString("0") + "]";
                }
            }
        }
    }
}
