namespace S_Gen
{
    /// <summary>
    /// One pipe-properties grid row: area, line number, spec and the row kind (ID_REF 0..5:
    /// material, schedule/thickness, corrosion allowance, fluid S.G., insulation density,
    /// insulation thickness), with GRD_RB's description, value per pipe size PIPE_001..PIPE_154
    /// (kept only for the sizes AVAIL_PSIZES lists) and access by name.
    /// </summary>
    public class GRD_PIPE : GRD_RB
    {
        public int ID_REF { get; set; }

        public string AREA { get; set; } = "_";

        public string LINENO { get; set; } = "";

        public string PIPESPEC { get; set; } = "";
    }
}
