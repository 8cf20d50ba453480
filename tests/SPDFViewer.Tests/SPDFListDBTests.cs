using System;
using System.IO;
using Xunit;

namespace SPDFViewer.Tests
{
    /// <summary>
    /// Job 1 (open and read sPDFs): the status rules of the viewer's sPDF list database over a
    /// temporary working folder. Reading sPDFs into it goes through RalleTro.SPDF, whose static
    /// status images (PresentationCore types) keep it from loading under Mono.
    /// </summary>
    public class SPDFListDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "SPDFVIEWER_" + Guid.NewGuid().ToString("N").ToUpper());

        public SPDFListDBTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private SPDFListDB Open(string computerName) => new SPDFListDB("-X", RalleTro.Tools.Unit_Ls.mm, computerName) { DBFolderPath = dir };

        [Fact]
        public void LockTellsWhoIsUpdating()
        {
            SPDFListDB me = Open("PC1");
            Assert.Equal(DBStatuses.NotExists, me.DBStatus);

            me.DB_Lock();
            Assert.Equal(DBStatuses.BeingCreatedbyMe, me.DBStatus);
            Assert.Equal(DBStatuses.BeingUpdatedbyOther, Open("PC2").DBStatus);

            me.DB_UnLock();
            Assert.Equal(DBStatuses.HasBeenUpdated, Open("PC2").DBStatus);
            Assert.NotEqual(DateTime.MinValue, me.DateTimeUpdated);
            me.DB_Lock();
            Assert.Equal(DBStatuses.BeingUpdatedbyMe, me.DBStatus);
        }

        [Fact]
        public void StatusWithoutFolderOrWithABrokenDatabase()
        {
            var picked = new SPDFListDB("-X", RalleTro.Tools.Unit_Ls.mm, "PC1");
            Assert.Equal(DBStatuses.NotApplicable, picked.DBStatus);

            File.WriteAllText(Path.Combine(dir, SPDFListDB.DBFileName), "not a database");
            Assert.Equal(DBStatuses.UnexpectedError, Open("PC1").DBStatus);
        }

        [Fact]
        public void RecordCountIsComparedWithTheFilesOfFolderOldAndNew()
        {
            SPDFListDB db = Open("PC1");
            db.DB_Lock();
            db.DB_UnLock();
            Assert.True(db.IsRecordCountMatches);

            // Files in NEW\Archive and files of other types are not the list's.
            Directory.CreateDirectory(Path.Combine(dir, "NEW", "Archive"));
            File.WriteAllText(Path.Combine(dir, "NEW", "Archive", "A.SPDF"), "");
            File.WriteAllText(Path.Combine(dir, "B.PDF"), "");
            Assert.True(db.IsRecordCountMatches);

            Directory.CreateDirectory(Path.Combine(dir, "OLD"));
            File.WriteAllText(Path.Combine(dir, "OLD", "C.SPDF"), "");
            Assert.Equal(0, db.RecordsCount_All);
            Assert.False(db.IsRecordCountMatches);
        }
    }
}
