/*
 * Plain data holder pairing an integer Id with an integer array Nodes.
 */
namespace RalleTro.OpenSTAAD {
    public class STAADShell {
        public int Id { get; set; }
        public int[] Nodes { get; set; }
    }
}
