/*
 * Generates Word documents from ReportTestTemplate through ReportWordDocumentManager, then saves
 * and reopens them with the Open XML SDK. The checks cover the title and values in the text,
 * merged cells and their borders, the footer page fields, dropped rows, page size and atlas
 * sections. Each test edits the ReportInfo from CreateReport before generating. All but the last
 * test read the result through Open; the last renders preview images and checks the JPEG markers.
 */
using System.IO;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportGenerator;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace miviVel.Tests.Report
{
    public class ReportWordDocumentManagerTests
    {
        /// <summary>
        /// Fills the template's PatientName input, so the value can be looked for in the body and
        /// in the merged cell.
        /// </summary>
        private static ReportInfo CreateReport()
        {
            var reportInfo = new ReportInfo { Template = ReportTestTemplate.Create() };
            reportInfo.ElementValues[ElementTag.PatientName] = new TextElementValue("Li Lei");
            return reportInfo;
        }

        /// <summary>
        /// Save writes into a MemoryStream, which is rewound and opened read-only; the stream is
        /// not disposed here.
        /// </summary>
        private static WordprocessingDocument Open(IReportWordDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            stream.Position = 0;
            return WordprocessingDocument.Open(stream, false);
        }

        [Fact]
        public void ReportFromTemplateHasTitleMergedBorderedCellAndPageField()
        {
            using (var docx = Open(ReportWordDocumentManager.GetGenerateWordDocument(CreateReport())))
            {
                var body = docx.MainDocumentPart.Document.Body;
                Assert.Contains("Ultrasound Report", body.InnerText);
                Assert.Contains("Li Lei", body.InnerText);
                // Only the merged first-row cell has a GridSpan, so Single finds it; spanning both
                // columns gives 2.
                var merged = body.Descendants<TableCell>().Single(c => c.TableCellProperties.GridSpan != null);
                Assert.Equal(2, merged.TableCellProperties.GridSpan.Val.Value);
                Assert.Contains("Li Lei", merged.InnerText);
                Assert.Equal(BorderValues.Dotted, merged.TableCellProperties.TableCellBorders.BottomBorder.Val.Value);
                var footer = docx.MainDocumentPart.FooterParts.Single().Footer;
                // CurrentAndLastNumber produces two fields: PAGE for the current page and NUMPAGES
                // for the page count.
                Assert.Contains(footer.Descendants<FieldCode>(), f => f.Text.Trim() == "PAGE");
                Assert.Contains(footer.Descendants<FieldCode>(), f => f.Text.Trim() == "NUMPAGES");
            }
        }

        [Fact]
        public void CellBordersInTheDesignersDotAndDashStylesKeepThem()
        {
            var reportInfo = CreateReport();
            // Blocks[1] is the table, after the title paragraph; cell (0,0) is the merged one.
            var borders = ((RTTable)reportInfo.Template.Blocks[1]).GetCell(0, 0).Borders;
            borders.Left = new RTBorder { BorderStyle = RTBorderStyle.Dotted, Thickness = 1 };
            borders.Top = new RTBorder { BorderStyle = RTBorderStyle.Dashed, Thickness = 1 };
            borders.Right = new RTBorder { BorderStyle = RTBorderStyle.DashDot, Thickness = 1 };
            borders.Bottom = new RTBorder { BorderStyle = RTBorderStyle.DashDotDot, Thickness = 1 };

            using (var docx = Open(ReportWordDocumentManager.GetGenerateWordDocument(reportInfo)))
            {
                var cellBorders = docx.MainDocumentPart.Document.Body.Descendants<TableCell>()
                    .Single(c => c.TableCellProperties.GridSpan != null).TableCellProperties.TableCellBorders;
                Assert.Equal(BorderValues.Dotted, cellBorders.LeftBorder.Val.Value);
                Assert.Equal(BorderValues.Dashed, cellBorders.TopBorder.Val.Value);
                // DashDot and DashDotDot map to Word's DotDash and DotDotDash, with the order of
                // dots and dashes swapped in the name.
                Assert.Equal(BorderValues.DotDash, cellBorders.RightBorder.Val.Value);
                Assert.Equal(BorderValues.DotDotDash, cellBorders.BottomBorder.Val.Value);
            }
        }

        [Fact]
        public void RowHoldingOnlyAHiddenTableIsDropped()
        {
            var reportInfo = CreateReport();
            var table = (RTTable)reportInfo.Template.Blocks[1];
            // A table with this tag is treated as hidden, as the assertions show.
            var nested = new RTTable { Tag = new ElementTag("Fetus2", "Fetus2", false, ElementTagType.GeneralContent) };
            nested.SetCells(1, 1);
            table.GetCell(1, 0).AddBlock(nested);
            // Both cells of the second row hold only such a table, so the whole row is dropped and
            // one row remains.
            table.GetCell(1, 1).AddBlock(new RTTable { Tag = nested.Tag });

            using (var docx = Open(ReportWordDocumentManager.GetGenerateWordDocument(reportInfo)))
            {
                Assert.Single(docx.MainDocumentPart.Document.Body.Elements<Table>().Single().Elements<TableRow>());
            }

            // In a header of fixed height, a dropped row or hidden table of auto height leaves the
            // header's height.
            reportInfo.Template.HeaderHeight = 60;
            var header = new RTTable();
            header.SetCells(2, 1);
            // NaN gives this row auto height.
            header.RowDefinitions[1].Height = double.NaN;
            header.GetCell(0, 0).AddBlock(new Alsaren.miviVel.Report.Models.Paragraph());
            header.GetCell(1, 0).AddBlock(new RTTable { Tag = nested.Tag });
            ((ReportTemplateDocument)reportInfo.Template).AddHeaderBlock(header);
            var hidden = new RTTable { Tag = nested.Tag };
            hidden.SetCells(1, 1);
            hidden.RowDefinitions[0].Height = double.NaN;
            ((ReportTemplateDocument)reportInfo.Template).AddHeaderBlock(hidden);
            using (var docx = Open(ReportWordDocumentManager.GetGenerateWordDocument(reportInfo)))
            {
                var row = docx.MainDocumentPart.HeaderParts.Single().Header.Elements<Table>().First().Elements<TableRow>().First();
                // Word row heights are in twentieths of a point, so 55u * 20 is 55 points, within
                // the header's 60.
                Assert.Equal(55u * 20, row.TableRowProperties.GetFirstChild<TableRowHeight>().Val.Value);
            }
        }

        [Fact]
        public void AdaptedReportTakesTheGivenPageSize()
        {
            var document = ReportWordDocumentManager.GetGenerateWordDocumentAdaptPageSetting(CreateReport(), RTPageSize.B5, new RTThickness(30));
            using (var docx = Open(document))
            {
                var size = docx.MainDocumentPart.Document.Body.Elements<SectionProperties>().Single().GetFirstChild<PageSize>();
                // PageSize is in twips, so B5's width and height are multiplied by 20 and rounded.
                Assert.Equal((uint)System.Math.Round(RTPageSize.B5.Width * 20), size.Width.Value);
                Assert.Equal((uint)System.Math.Round(RTPageSize.B5.Height * 20), size.Height.Value);
            }
        }

        [Fact]
        public void AtlasImagesPastOnePageGoOnInANewSection()
        {
            var reportInfo = CreateReport();
            // A 2x2 atlas holds four images on a page, so five images leave one for a new section.
            reportInfo.Template.AddBlock(new AtlasElement { Tag = ElementTag.ReportImages, Row = 2, Column = 2 });
            var png = new MemoryStream();
            new System.Drawing.Bitmap(4, 3).Save(png, System.Drawing.Imaging.ImageFormat.Png);
            reportInfo.ElementValues[ElementTag.ReportImages] = new ImageListElementValue(
                Enumerable.Range(0, 5).Select(i => (IImageElementValue)new BufferImageValue(png.ToArray())));

            using (var docx = Open(ReportWordDocumentManager.GetGenerateWordDocument(reportInfo)))
            {
                var body = docx.MainDocumentPart.Document.Body;
                // One SectionProperties ends the first section and the other is the body's final
                // one.
                Assert.Equal(2, body.Descendants<SectionProperties>().Count());
                // Everything after the first element holding a section break belongs to the new
                // section.
                var lastPage = body.Elements().SkipWhile(e => !e.Descendants<SectionProperties>().Any()).Skip(1);
                Assert.Equal(5, body.Descendants<Drawing>().Count());
                Assert.Single(lastPage.SelectMany(e => e.Descendants<Drawing>()));
            }
        }

        [Fact]
        public void PreviewGivesOneJpegPerPage()
        {
            // Single also checks that this one-page report gives exactly one image.
            var image = new ReportPreviewImagesGenerater().GenerateReportPreviewImages(CreateReport()).Single().ImageBuffer.GetBytes();
            // A JPEG begins with FF D8 and ends with FF D9.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, image.Skip(image.Length - 2));
        }
    }
}
