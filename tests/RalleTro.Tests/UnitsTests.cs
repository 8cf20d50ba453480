using RalleTro.Tools;
using Xunit;

namespace RalleTro.Tests
{
    // The unit readers that every CAESAR II report reader calls to convert the report's unit names.
    public class UnitsTests
    {
        [Fact]
        public void ForceUnitNameGivesItsFactorPerPoundForce()
        {
            double f = 0;
            Assert.Equal(ForceUnits.kN_3, Units.GetUnitN_F(" kN ", ref f));
            Assert.Equal(0.00444822190946, f, 12);
        }

        [Fact]
        public void UnknownUnitNameFallsBackToImperialWithFactorOne()
        {
            double f = 0;
            Assert.Equal(SpringUnits.lbf_Per_in_0, Units.GetUnitN_SR("KN/m", ref f));
            Assert.Equal(1, f);
        }
    }
}
