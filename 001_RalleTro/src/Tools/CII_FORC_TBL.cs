/*
 * Holds a record id, node number, line key and line text, with Clone returning a shallow copy.
 */
namespace RalleTro.Tools
{
    public class CII_FORC_TBL
    {
        public int FORC_FID { get; set; } = 0;
        public int FORC_ID = 0;
        public int FORC_NODE = 0;
        public int FORC_LN_KEY;
        public string FORC_CONTENTS;
        public CII_FORC_TBL Clone()
        {
            return (CII_FORC_TBL)this.MemberwiseClone();
        }
    }
}
