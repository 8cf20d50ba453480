/*
 * Pairs an old node number, held as long, with a new int number and text; Clone makes a shallow
 * copy.
 */
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class REF_NODEMAPP_TBL
    {
        public long NODE_OLD;
        public int NODE_NEW;
        public string NODE_NEW_NTL;
        public REF_NODEMAPP_TBL Clone()
        {
            return (REF_NODEMAPP_TBL)this.MemberwiseClone();
        }

    }
}
