namespace RalleTro.Tools
{
    /// <summary>
    /// Restraint type with its priority.
    /// </summary>
    public class CONS_REST_TBL
    {
        public int REST_TYPE = 0;
        public int PRIORITY = 0;
    }
}
