/*
 * Holds one node with its segment and a pair of IDs, stored ordered so the smaller always lands in
 * F_ID_MIN and the larger in F_ID_MAX.
 */
namespace RalleTro.Tools
{
    public class C2PCF_NODE_B
    {
        public int NODE = 0;

        public int SEGM_ID { get; set; } = 0;

        public int F_ID_MIN { get => f_ID_MIN; }

        public int F_ID_MAX { get => f_ID_MAX; }

        int f_ID_MIN = -1;

        int f_ID_MAX = -1;

        public C2PCF_NODE_B(int _nODE, int _segm_id, int _f_id1, int _f_id2)
        {
            NODE = _nODE;
            SEGM_ID = _segm_id;

            // Equal IDs take the else branch and give the same value to both; for IDs 7 and 3, MIN
            // becomes 3 and MAX becomes 7.
            if (_f_id1 < _f_id2)
            {
                f_ID_MIN = _f_id1;
                f_ID_MAX = _f_id2;
            }
            else
            {
                f_ID_MIN = _f_id2;
                f_ID_MAX = _f_id1;
            }
        }
    }
}
