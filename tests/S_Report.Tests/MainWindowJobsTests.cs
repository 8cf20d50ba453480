using System.IO;
using S_Report;
using Xunit;

namespace S_Report.Tests
{
    // Line-ID edit and design data: the project spec database, where it cannot be opened, and its project name.
    public class MainWindowJobsTests
    {
        [Fact]
        public void Project_spec_db_that_cannot_be_opened_is_not_available_and_named_from_its_file()
        {
            var db = new PrjSpecDB_SReport(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + " (P-123).mdb"));
            Assert.False(db.IsSPECDBAvailable);
            Assert.Null(db.ReturnAllJobNos());
            db.Fill_All_PRJ_SPEC_TBLs();
            Assert.Empty(db.S_LINE_SPEC_TBLs);
            Assert.Equal("P-123", db.PRJ_NAME);
        }
    }
}
