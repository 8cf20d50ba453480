/*
 * Lists the cross-section shapes that the IFC section setting can choose from.
 */
namespace RalleTro.IFC;

public static partial class MyIFC
{
    public enum IFCSections
    {
        Circle,
        Rectangle,
        Pentagon,
        Hexagon,
        Octagon,
    }
}
