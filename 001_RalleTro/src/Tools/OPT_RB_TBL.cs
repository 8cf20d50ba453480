/*
 * Holds one option row per RB_CLASS and RB_TAG, with connection, size, rating, weights from
 * several sources kept as text, a length range, and unit labels defaulting to MM and KGS.
 */
namespace RalleTro.Tools
{
    public class OPT_RB_TBL
    {
        public string RB_CLASS;
        public string RB_TAG;
        public string RB_CONN;
        public string RB_PSIZE;
        public int RB_RATI;
        public string RB_WGT_SOUR;
        public string RB_WGT_CII;
        public string RB_WGT_AP;
        public string RB_WGT_USER;
        public double RB_LEN_MIN;
        public double RB_LEN_MAX;
        public string RB_DESC;

        public string RB_UNIT_L = "MM";
        public string RB_UNIT_WEIGHT = "KGS";

        public OPT_RB_TBL() { }
    }
}
