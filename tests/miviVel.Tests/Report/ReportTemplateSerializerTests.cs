/*
 * Saves the shared test template as JSON and as XML and loads it back through
 * ReportTemplateDocument.Load. Load is given no serializer, so it picks the reader itself. The
 * checks cover the title, the merged cell with its dotted border, the input field's tag and owning
 * document, and the footer's page number. A file that holds no template loads as null instead of
 * throwing.
 */
using System.IO;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Xunit;

namespace miviVel.Tests.Report
{
    public class ReportTemplateSerializerTests
    {
        [Theory]
        [InlineData(".json")]
        [InlineData(".xml")]
        public void TemplateSurvivesSaveAndLoad(string extension)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            IReportTemplateSerializer serializer = extension == ".json"
                ? (IReportTemplateSerializer)new ReportTemplateJsonSerializer()
                : new ReportTemplateDataContractSerializer();
            ReportTestTemplate.Create().Save(path, serializer);

            var loaded = (ReportTemplateDocument)ReportTemplateDocument.Load(path);
            // The file is deleted before the assertions, so a failing one leaves nothing behind in
            // the temp folder.
            File.Delete(path);

            Assert.Equal("Test", loaded.Name);
            Assert.Equal("Ultrasound Report", ((StaticText)((Paragraph)loaded.Blocks[0]).Elements.Single()).Text);
            var table = (RTTable)loaded.Blocks[1];
            var merged = table.Cells.Single(c => c.Key.ColumnSpan == 2);
            Assert.Equal(3, table.Cells.Count);
            Assert.Equal(RTBorderStyle.Dot, merged.Value.Borders.Bottom.BorderStyle);
            var input = table.Elements.OfType<InputText>().Single();
            Assert.Equal(ElementTag.PatientName, input.Tag);
            // The loaded input has to find its document through its parents, so loading must
            // restore the parent links.
            Assert.Same(loaded, input.GetReportTemplateDocument());
            Assert.IsType<PageNumberElement>(((Paragraph)loaded.Footer[0]).Elements.Single());
        }

        [Fact]
        public void UnreadableFileLoadsAsNull()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "not a template");
            Assert.Null(ReportTemplateDocument.Load(path));
            File.Delete(path);
        }
    }
}
