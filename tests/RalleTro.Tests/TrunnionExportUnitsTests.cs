using RalleTro.Tools;
using Xunit;

namespace RalleTro.Tests
{
    // The review's trunnion sheet export writes the design temperature in the template's unit with
    // this factor: C to F is 1.8 per degree (100 C gives 212 F), F to C is 5/9.
    public class TrunnionExportUnitsTests
    {
        [Fact]
        public void TemperatureFactorIsNinthsOfADegree()
        {
            double toF = Units.GetTemperatureConvertF(TemperatureUnits.C_1, TemperatureUnits.F_0);
            Assert.Equal(1.8, toF, 12);
            Assert.Equal(212, 100 * toF + 32, 9);
            Assert.Equal(100, (212 - 32) * Units.GetTemperatureConvertF(TemperatureUnits.F_0, TemperatureUnits.C_1), 9);
        }
    }
}
