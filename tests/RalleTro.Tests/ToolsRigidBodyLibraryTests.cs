using System.Collections.Generic;
using System.IO;
using RalleTro.Tools;
using Xunit;

namespace RalleTro.Tests
{
    // The rigid-body catalogue that the programs load at start (LIB_RB_TBL.Read) from the
    // LIB_RB_TBL.csv shipped beside the library.
    public class ToolsRigidBodyLibraryTests
    {
        [Fact]
        public void ReadLoadsTheCatalogueFileBesideTheLibrary()
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(LIB_RB_TBL).Assembly.Location), "LIB_RB_TBL.csv");
            var shipped = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.WriteAllText(path,
                    "RB_CATE,RB_TAG,RB_CONN,RB_PSIZE,RB_RATI,RB_WGT,RB_REF_FILE,RB_NPS,RB_OD,RB_REF1,RB_REF2,RB_REF3,RB_CODE,RB_REMA\n" +
                    "C2,FLG,SO,100A,150,12.5,1,4,114.3,100,64,,F1,slip-on\n" +
                    "AP,VLV,W,50A,300,20,,2,60.3,,,,,\n");
                var rows = new List<DB_RB_TBL> { new DB_RB_TBL() };

                LIB_RB_TBL.Read(rows, Companies.STD);

                Assert.Equal(2, rows.Count);
                Assert.Equal("FLG", rows[0].RB_TAG);
                Assert.Equal("100A", rows[0].RB_PSIZE);
                Assert.Equal(150, rows[0].RB_RATI);
                Assert.Equal(12.5, rows[0].RB_WGT);
                Assert.Equal(64.0, rows[0].RB_REF2);
                Assert.Null(rows[0].RB_REF3);
                Assert.Equal("slip-on", rows[0].RB_REMA);
                Assert.Null(rows[1].RB_REF1);
                Assert.Null(rows[1].RB_REF_FILE);

                File.Delete(path);
                LIB_RB_TBL.Read(rows, Companies.STD);
                Assert.Empty(rows);
            }
            finally
            {
                if (shipped != null) File.WriteAllText(path, shipped);
            }
        }
    }
}
