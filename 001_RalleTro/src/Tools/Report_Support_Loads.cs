namespace RalleTro.Tools
{
    public static partial class Report_Support_Loads
    {

    }
}
