/*
 * Pairs a node number with a continuation string, defaulting to 0 and empty.
 */
namespace RalleTro.Tools
{
    public class C2PCF_NODE_E
    {
        public int NODE { get; set; } = 0;
        public string CONTINUATION { get; set; } = "";
    }
}
