/*
 * Holds one line's option data: its number, spec, codes and unit labels, plus design, operating,
 * hydrotest and hold values, with every number defaulting to 0 and LINE_AREA to an underscore.
 */
namespace RalleTro.Tools
{
    public class OPT_LINE_TBL
    {
        public string LINE_LINENO;
        public string LINE_PIPESPEC;
        public string ITCODE;
        public string IMCODE;
        public string LINE_UNIT_T;
        public string LINE_UNIT_P;

        public string LINE_AREA = "_";

        public double DGN_PRESS_MAX = 0;
        public double DGN_PRESS_MIN = 0;
        public double DGN_TEMP_MAX = 0;
        public double DGN_TEMP_MIN = 0;

        public double OPER_PRESS_MAX = 0;
        public double OPER_PRESS_MIN = 0;
        public double OPER_TEMP_MAX = 0;
        public double OPER_TEMP_MIN = 0;

        public double TEST_HYD = 0;
        public double HOLD_TEMP = 0;

        public OPT_LINE_TBL() { }

    }
}
