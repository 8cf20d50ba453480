/*
 * Holds one row of FRP dimensions for a line class and pipe size, with the size code defaulting to
 * "-1".
 */
namespace RalleTro.Tools
{
    public class DB_FRP_TBL
    {
        public string FRP_LINE_CLASS = "";
        public double FRP_ID_MM = 0;
        public double FRP_STR_THK = 0;
        public double FRP_LINER_THK = 0;
        public string FRP_NPS = "";
        public string FRP_PSIZE = "-1";
        public double FRP_PSIZEN = 0;
    }
}
