/*
 * Defines a grid row with an integer ID, a name and six text columns, all plain auto-properties
 * with no defaults.
 */
namespace S_Gen
{
    /// <summary>
    /// Main Window Solvers Grid
    /// </summary>
    public class User
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Col_1 { get; set; }
        public string Col_2 { get; set; }
        public string Col_3 { get; set; }
        public string Col_4 { get; set; }
        public string Col_5 { get; set; }
        public string Col_6 { get; set; }
    }
}
