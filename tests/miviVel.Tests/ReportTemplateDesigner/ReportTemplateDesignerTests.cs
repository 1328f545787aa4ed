/*
 * Exercises the report template designer without a window. The storage and manager pair saves,
 * lists, replaces and deletes templates on disk under a fresh temp folder. The page view model
 * adds tables, headers and footers, undoes and redoes, copies and saves. Each insertion dialog is
 * built over a document, submitted through SubmitCommand, and the RTTable it produces is checked
 * by row, column and cell content. InitializeApp points the shared AppManager at new folders on
 * every call, so NewPage runs it before building a page, and tests register hint or box creators
 * only after it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.miviVel.Report.Enums;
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
            // The "N" format gives 32 hex digits with no hyphens, so every run gets its own folder
            // and the listing starts empty.
            var root = Path.Combine(Path.GetTempPath(), "rtd-" + Guid.NewGuid().ToString("N"));
            var storage = new ReportTemplateStorage();
            // The default and user folders are kept apart; the final file check shows a saved
            // custom template lands in the user folder.
            storage.SetUserDefinedFolder(Path.Combine(root, "default"), Path.Combine(root, "user"));
            var manager = new ReportTemplateManager(storage);
            var document = new ReportTemplateDocument { Name = "Liver", IsCustom = true };
            var paragraph = new Paragraph(document);
            paragraph.AddElement(new StaticText(paragraph) { Text = "Findings" });
            document.AddBlock(paragraph);

            manager.SaveReportTemplate(document);

            // Listing through a second manager over the same storage shows the template was
            // written to disk and read back, not only kept in the first manager.
            var listed = Assert.Single(new ReportTemplateManager(storage).ReportTemplates);
            Assert.Equal("Liver", listed.Name);
            Assert.True(listed.IsCustom);
            var text = (StaticText)listed.Blocks.OfType<Paragraph>().Single().Elements.Single();
            Assert.Equal("Findings", text.Text);

            // Same name with no blocks: the save replaces the stored template rather than adding a
            // second one, and the Id check shows the replacement took over the first template's
            // Id.
            var replacement = new ReportTemplateDocument { Name = "Liver", IsCustom = true };
            manager.SaveReportTemplate(replacement);
            var replaced = Assert.Single(manager.ReportTemplates);
            Assert.Empty(replaced.Blocks);
            Assert.Equal(document.Id, replacement.Id);

            // Deleting removes the entry and its file, named after the template plus .json, for
            // example user/Liver.json.
            manager.DeleteReportTemplate(replaced);
            Assert.Empty(manager.ReportTemplates);
            Assert.False(File.Exists(Path.Combine(root, "user", "Liver.json")));
        }

        [Fact]
        public void TableAddedToThePageHasItsCellChangeUndoneAndRedone()
        {
            var page = NewPage();

            // Two rows by three columns gives 2 × 3 = 6 cells, each keyed by its row and column.
            page.AddTable(2, 3);
            var table = Assert.IsType<TableViewModel>(Assert.Single(page.Blocks));
            Assert.Equal(6, table.Cells.Count);
            CellAt(page, 1, 2).VerticalAlignment = VerticalLayout.Bottom;

            // The alignment change is its own undo step after the table insertion: Undo reverts
            // it, Redo reapplies it, and two more Undos revert it and then remove the table from
            // both the page and the document.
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
            // Every dialog here gets a GetParentIndex callback returning -1 and puts its blocks at
            // the document's top level.
            var dialog = new AddPatientInfoPageViewModel(document, null) { GetParentIndex = () => -1 };
            dialog.SelectedPatientInfoTypes.AddRange(new[]
            {
                PatientInfoType.PatientName, PatientInfoType.PatientAge, PatientInfoType.PatientId, PatientInfoType.PatientOutpatientNumber
            });
            // Four fields in a three-column table fill two rows in order: the fourth field has
            // index 3, so it lands at row 3 / 3 = 1, column 3 % 3 = 0, which is the cell checked
            // below.
            dialog.SubmitCommand.Execute(null);

            Assert.Equal(3, document.Blocks.Count);
            var table = Assert.IsType<RTTable>(document.Blocks[1]);
            Assert.Equal(ElementTag.PatientTable, table.Tag);
            Assert.Equal((2, 3), (table.RowDefinitions.Count, table.ColumnDefinitions.Count));
            var fourth = (Paragraph)table.GetCell(1, 0).Blocks.Single();
            Assert.Equal(ElementTag.PatientOutpatientNumber, fourth.Elements.OfType<InputText>().Single().Tag);
        }

        [Fact]
        public void ReportTitleDialogAddsLogoAndHospitalOverAMergedReportNameRow()
        {
            var page = NewPage();
            // With default settings the title table holds three cells, not the four a 2 × 2 grid
            // would have, because the report name row is merged: logo image at (0,0), hospital
            // text at (0,1), report name at (1,0).
            new AddReportTitlePageViewModel(page.TemplateDocument, page.GetIsHeader()) { GetParentIndex = () => -1 }.SubmitCommand.Execute(null);

            var table = Assert.IsType<RTTable>(Assert.Single(page.TemplateDocument.Blocks));
            Assert.Equal(3, table.Cells.Count);
            var logo = ((Paragraph)table.GetCell(0, 0).Blocks.Single()).Elements.OfType<StaticImage>().Single();
            Assert.NotEmpty(logo.Source);
            Assert.IsType<StaticText>(((Paragraph)table.GetCell(0, 1).Blocks.Single()).Elements.Single());
            Assert.IsType<StaticText>(((Paragraph)table.GetCell(1, 0).Blocks.Single()).Elements.Single());
            // The dialog edits only the document, yet the page shows one table view model for the
            // new block.
            Assert.IsType<TableViewModel>(Assert.Single(page.Blocks));
        }

        [Fact]
        public void ImageSectionDialogLaysImagesOverCaptionsAndFillsTheLastRowPartly()
        {
            var page = NewPage();
            new AddImageSectionPageViewModel(page.TemplateDocument, page.GetIsHeader())
            {
                // Three images with comments in two columns need two image rows, each followed by
                // a caption row, so four rows. The third image sits at (2,0) with its caption at
                // (3,0), and (2,1) stays empty.
                GetParentIndex = () => -1, ImageDisplayType = ImageDisplayType.ImageWithComment, TotalImageCount = 3
            }.SubmitCommand.Execute(null);

            var table = Assert.IsType<RTTable>(Assert.Single(page.TemplateDocument.Blocks));
            Assert.Equal((4, 2), (table.RowDefinitions.Count, table.ColumnDefinitions.Count));
            Assert.IsType<InputImage>(((Paragraph)table.GetCell(2, 0).Blocks.Single()).Elements.Single());
            Assert.IsType<StaticText>(((Paragraph)table.GetCell(3, 0).Blocks.Single()).Elements.Single());
            Assert.Empty(table.GetCell(2, 1).Blocks);
            Assert.Single(page.Blocks);
        }

        [Fact]
        public void SignatureDialogAddsALineAndAFourColumnTableToTheHeaderBeingEdited()
        {
            var page = NewPage();
            // With the header in edit, GetIsHeader sends the dialog's blocks to the header: the
            // body stays empty and the header gets two blocks, a line and then the table.
            page.HeaderIsInEdit = true;
            new AddNormalSignaturePageViewModel(page.TemplateDocument, page.GetIsHeader())
            {
                GetParentIndex = () => -1, IsReportTimeSelected = true, IsInspectionPhysicianSelected = true,
                IsReportPhysicianSelected = true, IsReportPhysicianDigitalSignatureSelected = true
            }.SubmitCommand.Execute(null);

            Assert.Empty(page.TemplateDocument.Blocks);
            Assert.Equal(2, page.TemplateDocument.Header.Count());
            var table = Assert.IsType<RTTable>(page.TemplateDocument.Header.Last());
            // The fourth column, which holds the signature image, is 80 wide; report time is at
            // (0,0) and report physician at (0,2).
            Assert.Equal(80, table.ColumnDefinitions[3].Width);
            Assert.Equal(ElementTag.ReportTime, ((Paragraph)table.GetCell(0, 0).Blocks.Single()).Elements.OfType<DateTimeElement>().Single().Tag);
            Assert.Equal(ElementTag.ReportPhysician, ((Paragraph)table.GetCell(0, 2).Blocks.Single()).Elements.OfType<InputText>().Single().Tag);
            Assert.NotEmpty(((Paragraph)table.GetCell(0, 3).Blocks.Single()).Elements.OfType<StaticImage>().Single().Source);
            Assert.Equal(2, page.Headers.Count);
        }

        [Fact]
        public void FooterDialogAddsAPageOfPagesNumberThatUndoRemoves()
        {
            var page = NewPage();
            // The footer dialog takes the page itself rather than a header flag.
            // NumberAndTotalNumber becomes the CurrentAndLastNumber style, and a single Undo
            // clears it from both the document footer and the page's Footers.
            new AddFooterPageViewModel(page.TemplateDocument, page) { SelectedPageFooterAddedType = PageFooterAddedType.NumberAndTotalNumber }.SubmitCommand.Execute(null);

            var number = (PageNumberElement)((Paragraph)Assert.Single(page.TemplateDocument.Footer)).Elements.Single();
            Assert.Equal(PageNumberStyle.CurrentAndLastNumber, number.PageNumberStyle);
            Assert.Single(page.Footers);
            page.Undo();
            Assert.Empty(page.TemplateDocument.Footer);
            Assert.Empty(page.Footers);
        }

        [Fact]
        public void CopyNeedsASelectionAndThenEnablesPaste()
        {
            var page = NewPage();
            // Copy with nothing selected leaves paste off; after AddTable, Copy turns paste on, so
            // the new table is the current selection.
            page.Copy();
            Assert.False(page.IsPasteEnabled);
            page.AddTable(1, 1);
            page.Copy();
            Assert.True(page.IsPasteEnabled);
        }

        [Fact]
        public void SaveThenSaveAsUnderAnotherNameListsBothTemplatesWithTheirOwnContent()
        {
            var page = NewPage();
            // A no-op hint indicator is registered after NewPage's initialization, so any hint
            // raised while saving goes nowhere.
            AppManager.Instance.GetManager<IUiManager>().RegisterHintMessageIndicatorCreator(() => new SilentHint());
            var first = "First" + Guid.NewGuid().ToString("N");
            var second = "Second" + Guid.NewGuid().ToString("N");

            // Each save stores the document as it is at that moment: the first template keeps one
            // block and the second two, and the third table, added after the last save, reaches
            // neither.
            page.AddTable(1, 1);
            Save(page, first);
            page.AddTable(2, 2);
            Save(page, second);
            page.AddTable(3, 3);

            var templates = AppManager.Instance.GetManager<IReportTemplateManager>().ReportTemplates;
            Assert.Single(templates.Single(t => t.Name == first).Blocks);
            Assert.Equal(2, templates.Single(t => t.Name == second).Blocks.Count);
            // The Where filter keeps order, so the page lists the two templates in the order they
            // were saved.
            Assert.Equal(new[] { first, second }, page.Templates.Select(t => t.Name).Where(n => n == first || n == second));
        }

        [Fact]
        public void TranslationDialogOfANewTemplateHasAColumnPerLanguageAndCommitsAnEditedText()
        {
            var document = new ReportTemplateDocument();
            var paragraph = new Paragraph(document);
            paragraph.AddElement(new StaticText(paragraph) { Text = "Liver" });
            document.AddBlock(paragraph);

            var dialog = new CustomizeTranslationViewModel(document);
            // A new template still gets one column per language, and one row per static text, here
            // only "Liver".
            var columns = dialog.DataView.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            Assert.Contains("English", columns);
            Assert.Contains("Chinese", columns);
            dialog.DataView.Table.Rows.Cast<DataRow>().Single()["Chinese"] = "Gan";
            // Commit writes each edited cell to CustomizeTranslation[language][original text]; the
            // untouched English column leaves an empty dictionary.
            dialog.Commit();

            Assert.Equal("Gan", document.CustomizeTranslation["Chinese"]["Liver"]);
            Assert.Empty(document.CustomizeTranslation["English"]);
        }

        [Fact]
        public void KeywordRenamedTwiceInTheTranslationDialogRewritesItsTextBothTimes()
        {
            var document = new ReportTemplateDocument();
            var paragraph = new Paragraph(document);
            var text = new StaticText(paragraph) { Text = "Liver" };
            paragraph.AddElement(text);
            document.AddBlock(paragraph);
            var dialog = new CustomizeTranslationViewModel(document);
            var row = dialog.DataView.Table.Rows.Cast<DataRow>().Single();

            // The grid writes the new key into the row once ChangeKey accepts it.
            Assert.True(dialog.ChangeKey(row, "Kidney"));
            row[CustomizeTranslationViewModel.KeyColumnName] = "Kidney";
            // The second rename starts from the key the row now holds, so the text goes from Liver
            // to Kidney to Spleen.
            Assert.True(dialog.ChangeKey(row, "Spleen"));

            Assert.Equal("Spleen", text.Text);
        }

        private static ReportTemplateDesignerPageViewModel NewPage()
        {
            InitializeApp();
            return new ReportTemplateDesignerPageViewModel();
        }

        /// <summary>Initializes the designer's managers over template folders of its own.</summary>
        internal static void InitializeApp()
        {
            // The folders sit in the temp directory under a GUID name, and nothing here deletes
            // them.
            var root = Path.Combine(Path.GetTempPath(), "rtd-" + Guid.NewGuid().ToString("N"));
            var storage = new ReportTemplateStorage();
            storage.SetUserDefinedFolder(Path.Combine(root, "default"), Path.Combine(root, "user"));
            // AppManager.Instance is shared by every test, so each call points it at the new
            // storage before that test uses it.
            AppManager.Instance.Initialize(storage);
        }

        private static void Save(ReportTemplateDesignerPageViewModel page, string name)
        {
            // ResetElement clears the page's current element. The name is set before
            // SubmitCommand, which saves through the manager, as the later listing shows.
            var dialog = new SaveReportTemplatePageViewModel(page.TemplateDocument) { ResetElement = () => page.CurrentElement = null };
            dialog.ReportTemplateName = name;
            dialog.SubmitCommand.Execute(null);
        }

        /// <summary>
        /// Internal so SelectorElementSettingTests can reuse it.
        /// </summary>
        internal class SilentHint : IHintMessageIndicator
        {
            public void Show(string message)
            {
            }
        }

        /// <summary>
        /// The page must hold exactly one block, a TableViewModel; otherwise Single or the cast
        /// throws. The cell is found by matching the Row and Column of its key.
        /// </summary>
        private static CellViewModel CellAt(ReportTemplateDesignerPageViewModel page, int row, int column)
        {
            var table = (TableViewModel)page.Blocks.Single();
            return table.Cells.Single(c => c.Key.Row == row && c.Key.Column == column).Value;
        }
    }
}
