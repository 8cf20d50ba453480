namespace RalleTro.S_Calc {
    public partial class FlangeWP {

    }
}
