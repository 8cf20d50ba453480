using RalleTro.OpenSTAAD;
using System.Linq;
using Xunit;

namespace RalleTro.Tests
{
    // STAAD command text: the 80-column wrapping STAADModel.Save writes, and the section headers
    // STAADModel.Read files each line under (first matching pattern wins).
    public class STAADTextTests
    {
        [Fact]
        public void LongStatementIsWrappedAt80ColumnsWithContinuationMarks()
        {
            string statement = string.Join(" ", Enumerable.Range(1001, 40));

            var lines = STAADModel.FormatStaadStatement80(statement).ToList();

            Assert.True(lines.Count > 1);
            Assert.All(lines, l => Assert.True(l.Length <= 80, l));
            Assert.All(lines.Take(lines.Count - 1), l => Assert.EndsWith(" -", l));
            Assert.DoesNotContain(" -", lines.Last());
            // Read joins a line ending in " -" with the next; the tokens come back unchanged.
            string joined = string.Concat(lines.Select(l => l.EndsWith(" -") ? l.Substring(0, l.Length - 1) : l));
            Assert.Equal(statement, joined);
        }

        [Fact]
        public void StatementThatFitsStaysOneLineWithSpacesCollapsed()
        {
            Assert.Equal(new[] { "1 2 3 4" }, STAADModel.FormatStaadStatement80("  1   2 3   4 ").ToArray());
        }

        [Theory]
        [InlineData("ELEMENT INCIDENCES SHELL", STAADCate.ELEMENT_INC_SHELL)]
        [InlineData("element incidences", STAADCate.ELEMENT_INC)]
        [InlineData("MEMBER PROPERTY AMERICAN", STAADCate.MEMBER_PROP_AM)]
        [InlineData("MEMBER PROPERTY", STAADCate.MEMBER_PROP)]
        [InlineData("LOAD COMBINATION 101 OPE", STAADCate.LOAD_COMB)]
        [InlineData("LOAD 5 HYDRO TEST", STAADCate.LOAD)]
        [InlineData("END DEFINE REFERENCE LOADS", STAADCate.END_DEFINE_REF_LOADS)]
        [InlineData("DEFINE WIND LOADS", STAADCate.DEFINE_WIND_LOAD)]
        public void LongerHeaderIsFoundBeforeTheShorterOneItBeginsWith(string line, string section)
        {
            Assert.Equal(section, STAADCate.SectionHeaders.First(h => h.Pattern.IsMatch(line)).Name);
        }

        [Theory]
        [InlineData("LOADING 3")]
        [InlineData("10 FY -3.0")]
        public void LineThatIsNoHeaderMatchesNone(string line)
        {
            Assert.DoesNotContain(STAADCate.SectionHeaders, h => h.Pattern.IsMatch(line));
        }
    }
}
