/*
 * Plain record of one tag: name, area, line, file, path and node strings, plus weight, length, NPS
 * and TAG_RATI, defaulting to empty or zero.
 */
namespace RalleTro.Tools
{
    public class ENG_TAG_TBL
    {
        public string TAG_NAME = "";
        public string TAG_AREA = "";
        public string TAG_LINENO = "";
        public string TAG_ISO = "";
        public string TAG_SFILE = "";
        public string TAG_ISOPATH = "";
        public string TAG_NODES = "";
        public double TAG_WGT = 0;
        public double TAG_LEN = 0;
        public string TAG_NPS = "";
        public int TAG_RATI = 0;
    }
}
