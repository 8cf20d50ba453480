/*
 * Links a dummy node to a reference node, with both flags defaulting to true.
 */
namespace RalleTro.Tools
{
    public class REF_DUMMY_TBL
    {
        public int DUM_NODE = 0;
        public int DUM_NODE_REF = 0;
        public bool DUM_ELBOW = true;
        public bool DUM_TOWARD = true;

        public REF_DUMMY_TBL() { }

    }
}
