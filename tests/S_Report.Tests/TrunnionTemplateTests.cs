using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using RalleTro.Tools;
using Xunit;

namespace S_Report.Tests
{
    // Review, trunnion calculation export: before copying a shipped template the export reads B3 of
    // its "Calculation sheet" and refuses a template whose title lacks "KELLOGG TRUNNION".
    public class TrunnionTemplateTests
    {
        [Fact]
        public void Shipped_templates_pass_the_exports_template_check()
        {
            foreach (string kind in new[] { "METRIC", "IMPERIAL" })
                using (var doc = SpreadsheetDocument.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TRUNNION SHEET-PIP-" + kind + "_2026-06-30.xlsx"), false))
                {
                    Sheet sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == "Calculation sheet");
                    Assert.Contains("KELLOGG TRUNNION", MyExcel.GetCellValue(doc, sheet, "B3"));
                }
        }
    }
}
