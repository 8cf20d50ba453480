/*
 * Holds one pipe's option data by line, spec and size, with material, wall, corrosion allowance,
 * fluid and insulation values; numbers default to 0, PIPE_AREA to an underscore, and lengths are
 * labelled MM.
 */
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class OPT_PIPE_TBL
    {
        public string PIPE_LINENO;
        public string PIPE_PIPESPEC;
        public string PIPE_PSIZE;
        public string PIPE_PSIZE_GPIMS;
        public string PIPE_MATL_SOUR;
        public string PIPE_PSCH;
        public string PIPE_INSULD_MATL;

        public string PIPE_AREA = "_";

        public int PIPE_MATCODE = 0;

        public double PIPE_PTHK = 0;

        public double PIPE_CA = 0;
        public double PIPE_FD = 0;
        public double PIPE_FD_SG = 0;
        public double PIPE_INSULD = 0;
        public double PIPE_INSULTHK = 0;
        public string PIPE_UNIT_L = "MM";

        public OPT_PIPE_TBL() { }

    }
}
