using Xunit;

namespace SPDFViewer.Tests
{
    /// <summary>
    /// Search: the main window's Retrieve hands the search line, upper-cased, to SPDFSearch.Sword,
    /// which splits it into the general keyword and the field criteria the list is filtered by.
    /// </summary>
    public class SPDFSearchTests
    {
        [Fact]
        public void SearchLineGivesGeneralKeywordAndFieldCriteria()
        {
            var search = new SPDFSearch { Sword = "PUMP FROM : V-101 NPS:=>4 ISSPRING" };

            Assert.Equal("PUMP", search.GKeyWord);
            Assert.True(search.IsFrom);
            Assert.Equal("V-101", search.WFrom);
            Assert.True(search.IsMinNPS);
            Assert.Equal("4", search.WMinNPS);
            Assert.True(search.IsSpring);
            Assert.False(search.IsTo);
            Assert.Equal(3, search.NumofReservedSearch);

            search.Sword = "";
            Assert.False(search.IsFrom || search.IsMinNPS || search.IsSpring);
        }
    }
}
