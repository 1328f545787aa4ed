using System;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using Xunit;

namespace miviVel.Tests.ReportTemplateDesigner
{
    public class ReportTemplateDesignerTests
    {
        [Fact]
        public void TemplatesAreSavedListedLoadedReplacedByNameAndDeleted()
        {
            var root = Path.Combine(Path.GetTempPath(), "rtd-" + Guid.NewGuid().ToString("N"));
            var storage = new ReportTemplateStorage();
            storage.SetUserDefinedFolder(Path.Combine(root, "default"), Path.Combine(root, "user"));
            var manager = new ReportTemplateManager(storage);
            var document = new ReportTemplateDocument { Name = "Liver", IsCustom = true };
            var paragraph = new Paragraph(document);
            paragraph.AddElement(new StaticText(paragraph) { Text = "Findings" });
            document.AddBlock(paragraph);

            manager.SaveReportTemplate(document);

            var listed = Assert.Single(new ReportTemplateManager(storage).ReportTemplates);
            Assert.Equal("Liver", listed.Name);
            Assert.True(listed.IsCustom);
            var text = (StaticText)listed.Blocks.OfType<Paragraph>().Single().Elements.Single();
            Assert.Equal("Findings", text.Text);

            var replacement = new ReportTemplateDocument { Name = "Liver", IsCustom = true };
            manager.SaveReportTemplate(replacement);
            Assert.Same(replacement, Assert.Single(manager.ReportTemplates));
            Assert.Equal(document.Id, replacement.Id);

            manager.DeleteReportTemplate(replacement);
            Assert.Empty(manager.ReportTemplates);
            Assert.False(File.Exists(Path.Combine(root, "user", "Liver.json")));
        }

        [Fact]
        public void TableAddedToThePageHasItsCellChangeUndoneAndRedone()
        {
            AppManager.Instance.Initialize(new ReportTemplateStorage());
            var page = new ReportTemplateDesignerPageViewModel();

            page.AddTable(2, 3);
            var table = Assert.IsType<TableViewModel>(Assert.Single(page.Blocks));
            Assert.Equal(6, table.Cells.Count);
            table.Cells.Single(c => c.Key.Row == 1 && c.Key.Column == 2).Value.VerticalAlignment = VerticalLayout.Bottom;

            page.Undo();
            Assert.NotEqual(VerticalLayout.Bottom, CellAt(page, 1, 2).VerticalAlignment);
            page.Redo();
            Assert.Equal(VerticalLayout.Bottom, CellAt(page, 1, 2).VerticalAlignment);
            page.Undo();
            page.Undo();
            Assert.Empty(page.Blocks);
            Assert.Empty(page.TemplateDocument.Blocks);
        }

        [Fact]
        public void PatientInfoDialogAddsTheChosenFieldsAsATableFilledRowByRow()
        {
            var document = new ReportTemplateDocument();
            var dialog = new AddPatientInfoPageViewModel(document, null) { GetParentIndex = () => -1 };
            dialog.SelectedPatientInfoTypes.AddRange(new[]
            {
                PatientInfoType.PatientName, PatientInfoType.PatientAge, PatientInfoType.PatientId, PatientInfoType.PatientOutpatientNumber
            });
            dialog.SubmitCommand.Execute(null);

            Assert.Equal(3, document.Blocks.Count);
            var table = Assert.IsType<RTTable>(document.Blocks[1]);
            Assert.Equal(ElementTag.PatientTable, table.Tag);
            Assert.Equal((2, 3), (table.RowDefinitions.Count, table.ColumnDefinitions.Count));
            var fourth = (Paragraph)table.GetCell(1, 0).Blocks.Single();
            Assert.Equal(ElementTag.PatientOutpatientNumber, fourth.Elements.OfType<InputText>().Single().Tag);
        }

        private static CellViewModel CellAt(ReportTemplateDesignerPageViewModel page, int row, int column)
        {
            var table = (TableViewModel)page.Blocks.Single();
            return table.Cells.Single(c => c.Key.Row == row && c.Key.Column == column).Value;
        }
    }
}
