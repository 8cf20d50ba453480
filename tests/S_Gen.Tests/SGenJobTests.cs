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

        // Job 9, configs: the settings Config_SGen reads and writes exist and keep a value.
        [Fact]
        public void Configs_SettingsHoldWhatConfigWrites()
        {
            var t = typeof(S_Gen.SGen).Assembly.GetType("S_Gen.Properties.Settings");
            var d = t.GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            foreach (var name in new[] { "CHKRESTNODEMAP", "UNITS_CII", "DEFAULT_GAP_LIM" })
            {
                var p = t.GetProperty(name);
                Assert.NotNull(p);
                p.SetValue(d, "X1");
                Assert.Equal("X1", p.GetValue(d));
            }
        }

        // Job 6, equipment: the five pictures the equipment form shows ("images/<name>.jpg",
        // relative to the application) are in the program's resources under that path.
        [Fact]
        public void Equipment_ImagesAreResources()
        {
            var asm = typeof(S_Gen.SGen).Assembly;
            var name = asm.GetManifestResourceNames().Single(n => n.EndsWith(".g.resources"));
            using (var rr = new ResourceReader(asm.GetManifestResourceStream(name)))
            {
                var keys = rr.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                foreach (var pic in new[] { "Vertical Vessel", "Horizontal Vessel", "Horizontal Pump", "Vertical Pump with Support", "Vertical Pump No Support" })
                    Assert.Contains("images/" + pic.ToLowerInvariant().Replace(" ", "%20") + ".jpg", keys);
            }
        }
    }
}
