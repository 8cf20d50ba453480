using RalleTro.Tools;
using Xunit;

namespace RalleTro.Tests
{
    // Flange yield strengths looked up by flange material.
    public class FlangeMatlTests
    {
        [Fact]
        public void A350Lf3FlangeGetsItsOwnYieldCurve()
        {
            // 212 °F is 100 °C, where the LF3 table gives 235 MPa; the result is in psi.
            double sy = OPT_FMATL_TBL.Find_SY_FN(OPT_FMATL_TBL.FMatlDescs.A350_LF3, 212, new INPUT_UNITS_TBL());

            Assert.Equal(1000 * 235 / 6.89476, sy, 6);
        }
    }
}
