/*
 * One insulation record, a material name and its density, with density defaulting to 0.
 */
namespace RalleTro.Tools
{
    public class DB_INSUL_TBL
    {
        public string INSUL_MATL;
        public double INSUL_DENS = 0;
    }

}
