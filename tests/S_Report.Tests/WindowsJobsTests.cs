using System.IO;
using S_Report;
using Xunit;

namespace S_Report.Tests
{
    // The jobs of the S-Report windows whose logic loads without WPF.
    public class WindowsJobsTests
    {
        // C2 ISO creation: each CAESAR II drawing is upgraded into a copy beside it named by its ISO number.
        [Fact]
        public void C2_drawing_is_upgraded_into_a_copy_named_by_its_iso_number()
        {
            var iso = new C2ISO { Path_ISO_Source = Path.Combine("dwg", "_JOB_0001.DXF") };
            Assert.Equal("", iso.Path_ISO_Target);

            iso.ISO_NO = "SYSTEM# JOB_001";
            Assert.Equal(Path.Combine("dwg", "SYSTEM# JOB_001.DXF"), iso.Path_ISO_Target);

            iso.ISO_NO = "LINE# 6/8-P-100";
            Assert.Equal(Path.Combine("dwg", "LINE# 6_8-P-100.DXF"), iso.Path_ISO_Target);
        }
    }
}
