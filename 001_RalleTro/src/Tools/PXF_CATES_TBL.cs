/*
 * Holds one class entry with an ID and flags for whether the class counts as EL, RES or RB, all
 * false by default.
 */
namespace RalleTro.Tools
{
    public class PXF_CATES_TBL
    {
        public string PXFC_CLASS;

        public int PXFC_ID = 0;

        public bool PXFC_ISEL = false;
        public bool PXFC_ISRES = false;
        public bool PXFC_ISRB = false;

        public PXF_CATES_TBL() { }
    }
}
