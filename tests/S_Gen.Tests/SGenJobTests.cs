using Xunit;

namespace S_Gen.Tests
{
    /// <summary>
    /// The jobs whose code loads under Mono. SGen instances and every window need Config_SGen,
    /// whose FrmSGen field needs PresentationFramework, so only SGen's static members are reached.
    /// </summary>
    public class SGenJobTests
    {
        // Open a PCF source: an end point's line gives its connection, its point in model axes
        // (north -X: x = -north, y = up, z = -east) and its bore.
        [Fact]
        public void OpenPCF_EndPointGivesModelPointAndBore()
        {
            string conn = "";
            string coord = SGen.TrimPoint_PCF("    END-POINT 1000.0 2000.0 3000.0 6 BW", ref conn);
            double x = 0, y = 0, z = 0, bore = 0;
            SGen.GetCoordinatesFromString_PCF(coord, ref x, ref y, ref z, 0, ref bore, "INCH");

            Assert.Equal("BW", conn);
            Assert.Equal(new[] { -2000.0, 3000.0, -1000.0, 6.0 }, new[] { x, y, z, bore });
        }

        // The line conditions grid: a design temperature shows in the unit system of the
        // CAESAR II output (Fahrenheit for English, Celsius for SI).
        [Fact]
        public void LineGrid_TemperatureInOutputUnits()
        {
            Assert.Equal("212", SGen.ShowTemp(100, "deg C", "ENGLISH"));
            Assert.Equal("100", SGen.ShowTemp(212, "deg F", "SI-KPA"));
        }
    }
}
