/*
 * Carries four settable values, GrNO, Rating, Temp and Press, without validation; GrNO stays null
 * until set.
 */
namespace RalleTro.S_Calc;


public partial class FlangeWP
{
    public string GrNO { get; set; }
    public int Rating { get; set; }
    public double Temp { get; set; }
    public double Press { get; set; }
}
