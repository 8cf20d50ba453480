/*
 * Plain record of one material line with public fields and no behaviour. Numeric ids default to 0,
 * except MATL_LN, which has no initialiser and so also starts at 0. MATL_AREA starts as "_".
 * MATL_TAG is the only auto-property, and the ten COMP strings start null.
 */
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class REF_MATL_TBL
    {
        public int MATL_FID = 0;
        public int MATL_ID = 0;
        public int MATL_MATCODE = 0;
        public int MATL_RATI = 0;
        public int MATL_LN;
        public string MATL_CATE;
        public string MATL_ITEM_CODE;
        public string MATL_DESC;
        public string MATL_PSCH;
        public string MATL_FLUID;
        public string MATL_LINE;
        public string MATL_AREA = "_";
        public string MATL_TAG { get; set; }
        public string MATL_COMP_80;
        public string MATL_COMP_81;
        public string MATL_COMP_82;
        public string MATL_COMP_83;
        public string MATL_COMP_84;
        public string MATL_COMP_85;
        public string MATL_COMP_86;
        public string MATL_COMP_87;
        public string MATL_COMP_88;
        public string MATL_COMP_89;
    }
}
