using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using RalleTro.Tools;
using Xunit;

namespace S_Gen.Tests
{
    /// <summary>
    /// The jobs whose code loads under Mono. SGen instances and every window need Config_SGen,
    /// whose FrmSGen field needs PresentationFramework, so only static members, plain row
    /// classes, the settings and the resources are reached here.
    /// </summary>
    public class SGenJobTests
    {
        private static object CallStatic(string name, params object[] args)
        {
            var m = typeof(S_Gen.SGen).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            Assert.NotNull(m);
            return m.Invoke(null, args);
        }

        // Job 3, convert and save: a reference model's node (offset 1000000) is written without
        // its offset; other nodes as they are.
        [Theory]
        [InlineData(1000025, 25)]
        [InlineData(1000000, 1000000)]
        [InlineData(30, 30)]
        public void Save_NodeWrittenWithoutReferenceOffset(int node, int written)
        {
            Assert.Equal(written, (int)CallStatic("Rep", node));
        }

        // Job 3: a node map row counts only with a new number.
        [Fact]
        public void Save_NodeMapRowWithoutNewNumberIsZero()
        {
            Assert.True((bool)CallStatic("IsZero", new object[] { null }));
            Assert.True((bool)CallStatic("IsZero", new REF_NODEMAPP_TBL { NODE_OLD = 10, NODE_NEW = 0 }));
            Assert.False((bool)CallStatic("IsZero", new REF_NODEMAPP_TBL { NODE_OLD = 10, NODE_NEW = 20 }));
        }

        // Job 8, the pipe grid: with a list of available sizes, a value for an unlisted size is
        // stored empty; without the list every value is kept.
        [Fact]
        public void PipeGrid_UnlistedSizeStoresEmpty()
        {
            var row = new S_Gen.GRD_PIPE { AVAIL_PSIZES = "-002-004-" };
            row.PIPE_002 = "STD";
            row.PIPE_003 = "40";
            Assert.Equal("STD", row.PIPE_002);
            Assert.Equal("", row.PIPE_003);

            var free = new S_Gen.GRD_PIPE();
            free.PIPE_003 = "40";
            Assert.Equal("40", free.PIPE_003);
        }
    }
}
