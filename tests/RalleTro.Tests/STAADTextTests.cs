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

        [Fact]
        public void LongerHeaderIsFoundBeforeTheShorterOneItBeginsWith()
        {
            Assert.Equal(STAADCate.LOAD_COMB, STAADCate.SectionHeaders.First(h => h.Pattern.IsMatch("LOAD COMBINATION 101 OPE")).Name);
        }

        [Fact]
        public void LineThatIsNoHeaderMatchesNone()
        {
            Assert.DoesNotContain(STAADCate.SectionHeaders, h => h.Pattern.IsMatch("LOADING 3"));
        }
    }
}
