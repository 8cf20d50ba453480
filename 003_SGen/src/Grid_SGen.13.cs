namespace S_Gen
{
    public static partial class Grid_SGen
    {
    }
}
