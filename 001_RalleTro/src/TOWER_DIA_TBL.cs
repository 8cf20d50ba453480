/*
 * Holds three numbers, EL, DIA and THK, each starting at zero.
 */
namespace RalleTro {
    public class TOWER_DIA_TBL{
        public double EL { get; set; } = 0;
        public double DIA { get; set; } = 0;
        public double THK { get; set; } = 0;
    }
}
