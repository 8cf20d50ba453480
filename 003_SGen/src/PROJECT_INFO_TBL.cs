namespace S_Gen
{
    /// <summary>
    /// Project information rows handed to ConversionReport.WriteOutput_Pipe2003; the report reads
    /// none of their columns.
    /// </summary>
    public class PROJECT_INFO1_TBL
    {
    }

    public class PROJECT_INFO2_TBL
    {
    }
}
