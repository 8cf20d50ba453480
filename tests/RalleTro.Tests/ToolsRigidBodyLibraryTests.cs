using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using Xunit;

namespace RalleTro.Tests
{
    // The rigid-body catalogue that the programs load at start (LIB_RB_TBL.Read) from the
    // LIB_RB_TBL.csv shipped beside the library; the flange lookups of S-Report and S-Gen join
    // their rigids on its tag, connection, size code and rating.
    public class ToolsRigidBodyLibraryTests
    {
        [Fact]
        public void TheShippedCatalogueHoldsTheFlangeOfARigidsSizeCodeAndRating()
        {
            var rows = new List<DB_RB_TBL>();

            LIB_RB_TBL.Read(rows, Companies.STD);

            // NPS 4 class 300 weld neck: flange OD 255, 84 mm through the hub, 30.2 thick.
            var wn = rows.Single(r => r.RB_TAG == "FLG" && r.RB_CONN == "W" && r.RB_PSIZE == "013" && r.RB_RATI == 300);
            Assert.Equal("C2", wn.RB_CATE);
            Assert.Equal("4", wn.RB_NPS);
            Assert.Equal(255.0, wn.RB_REF1);
            Assert.Equal(84.0, wn.RB_REF2);
            Assert.Equal(30.2, wn.RB_REF3);
            Assert.True(wn.RB_WGT > 0);
        }
    }
}
