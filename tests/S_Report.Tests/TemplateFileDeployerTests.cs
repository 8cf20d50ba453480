using System.IO;
using S_Report;
using Xunit;

namespace S_Report.Tests
{
    // Start: the virtual C2 templates shipped beside the program are copied to the user's folder.
    public class TemplateFileDeployerTests
    {
        [Fact]
        public void Templates_are_copied_and_kept_unless_overwrite()
        {
            string src = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string dst = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(Path.Combine(src, "TEN PCF_X.C2"), "new");
            TemplateFileDeployer.SourceFolder = src;
            TemplateFileDeployer.TargetFolder = dst;

            Assert.Equal(1, TemplateFileDeployer.DeployToMyDocuments());
            File.WriteAllText(Path.Combine(dst, "TEN PCF_X.C2"), "edited");
            Assert.Equal(0, TemplateFileDeployer.DeployToMyDocuments());
            Assert.Equal("edited", File.ReadAllText(Path.Combine(dst, "TEN PCF_X.C2")));
            Assert.Equal(1, TemplateFileDeployer.DeployToMyDocuments(true));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "TEN PCF_X.C2")));
        }
    }
}
