using RalleTro.Tools;
using System.ComponentModel;
using Xunit;

namespace RalleTro.Tests
{
    // The spring hot load case list (FrmSelectLoadCase) shows each load case by binding its number and type.
    public class ToolsLoadCaseListTests
    {
        [Fact]
        public void LoadCaseNumberAndTypeAreBindable()
        {
            var lc = new LCASES_TBL { LCASE_NUM = 4, LCASE = "(OPE)" };
            var props = TypeDescriptor.GetProperties(lc);

            Assert.Equal(4, props["LCASE_NUM"]?.GetValue(lc));
            Assert.Equal("(OPE)", props["LCASE"]?.GetValue(lc));
        }
    }
}
