/*
 * Holds one class entry with an ID and flags for whether the class counts as EL, RES or RB, all
 * false by default.
 */
namespace RalleTro.Tools
{
    public class PCF_CATES_TBL
    {
        public string PCFC_CLASS;

        public int PCFC_ID = 0;

        public bool PCFC_ISEL = false;
        public bool PCFC_ISRES = false;
        public bool PCFC_ISRB = false;

        public PCF_CATES_TBL() { }
    }
}
