/*
 * Builds a Syncfusion DocIO Word document from a report template and its values. Both public entry
 * points work on a clone of the report info and check whether the header and footer have any
 * visible block. They then set page size and margins and pass each header, body and footer block
 * to AddBlock, which sends it to the paragraph or table generators by its type. Two static fields
 * carry per-call settings from the entry point into AddBlock, so they keep whatever the latest
 * call set. A final pass over the sections applies header and footer distances, empties a header
 * or footer with nothing visible, and appends a zero-size paragraph.
 */
namespace Alsaren.miviVel.ReportGenerator
{
    using Report.Interfaces;
    using Report.Models;
    using System;
    using System.Drawing;
    using System.Linq;
    using Syncfusion.DocIO.DLS;
    using Alsaren.IUS.Common.Log;

    public class ReportWordDocumentManager
    {
        /// <summary>
        /// Set at the start of each entry point when ElementValues contains the AI index flag key.
        /// It is passed only to the input image list generator.
        /// </summary>
        private static bool _showImageIndex;
        /// <summary>
        /// Width scale handed to TableGenerater for visible tables. The template-page entry point
        /// sets it to 1; the adapted entry point sets it to the ratio of the two content widths.
        /// </summary>
        private static float _widthZoomRatio;

        /// <summary>
        /// Lays the report out on the template's own page size and padding, so tables are not
        /// scaled.
        /// </summary>
        public static IReportWordDocument GetGenerateWordDocument(ReportInfo reportInfo)
        {
            // Reset first, so a ratio left by an earlier adapted call does not scale tables in
            // this document.
            _widthZoomRatio = 1f;
            var reportDocument = new ReportWordDocument();

            try
            {
                // A null report gives null, while an exception below still returns the document
                // built so far.
                if (reportInfo == null)
                {
                    return null;
                }

                // Read before cloning, from the caller's ElementValues.
                _showImageIndex = reportInfo.ElementValues != null && reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag);

                // From here on the method works on what Clone returns, and HeaderDistance,
                // FooterDistance and HeaderHeight are changed on its Template.
                reportInfo = reportInfo.Clone();
                var template = reportInfo.Template;
                // True when at least one header block is visible for this report's values; an
                // empty header gives false.
                var isContainValidBlockElementInHader = template.Header.Any(x => x.IsVisibleIn(reportInfo));
                
                if (!isContainValidBlockElementInHader)
                {
                    // A zero distance is applied to every section in the final loop, where the
                    // header contents are also cleared.
                    reportInfo.Template.HeaderDistance = 0;
                }

                var isContainValidBlockElementInFooter = template.Footer.Any(x => x.IsVisibleIn(reportInfo));

                if (!isContainValidBlockElementInFooter)
                {
                    reportInfo.Template.FooterDistance = 0;
                }
            
                // Inverted templates get a solid black page background.
                if (template.InvertColor)
                {
                    reportDocument.Background.Type = BackgroundType.Color;
                    reportDocument.Background.Color = Color.Black;
                }

                // Fonts that cannot be found while rendering are replaced through
                // OnSubstituteFont.
                reportDocument.FontSettings.SubstituteFont += OnSubstituteFont;
                var documentSection = reportDocument.AddSection();
                SetPageSetting(template.PageSize, template.PagePadding, documentSection);

                // Without a HeaderHeight, blocks flow straight into the header. With one, they go
                // into the single cell of a fixed-height table, so the header keeps that height.
                if (template.Header.Count > 0)
                {
                    if (template.HeaderHeight == null)
                    {
                        foreach (var blockElement in template.Header)
                        {
                            AddBlock(reportInfo, blockElement, documentSection.HeadersFooters.Header, reportDocument);
                        }
                    }
                    else
                    {
                        var headerTable = documentSection.HeadersFooters.Header.AddTable();
                        InitTable(headerTable);
                        var headerTableCell = headerTable.Rows[0].Cells[0];

                        foreach (var blockElement in template.Header)
                        {
                            AddBlock(reportInfo, blockElement, headerTableCell, reportDocument);
                        }

                        // The height is set only after the blocks are added, because AddBlock
                        // lowers HeaderHeight for each hidden header table. For example,
                        // HeaderHeight 100 and one hidden table with rows 20 and NaN leave 80, so
                        // the row becomes 75.
                        headerTable.Rows[0].Height = (float)template.HeaderHeight.Value - 5f;
                    }
                }
                
                // Body blocks go straight into the section body, in template order.
                foreach (var blockElement in template.Blocks)
                {
                    AddBlock(reportInfo, blockElement, documentSection.Body, reportDocument);
                }

                if (template.Footer.Count > 0)
                {
                    if (template.FooterHeight == null)
                    {
                        foreach (var blockElement in template.Footer)
                        {
                            AddBlock(reportInfo, blockElement, documentSection.HeadersFooters.Footer, reportDocument);
                        }
                    }
                    else
                    {
                        var footerTable = documentSection.HeadersFooters.Footer.AddTable();
                        InitTable(footerTable);
                        // Here the height can be set before the blocks because AddBlock never
                        // changes FooterHeight.
                        footerTable.Rows[0].Height = (float)template.FooterHeight.Value - 5f;
                        var footerTableCell = footerTable.Rows[0].Cells[0];

                        foreach (var blockElement in template.Footer)
                        {
                            AddBlock(reportInfo, blockElement, footerTableCell, reportDocument);
                        }
                    }
                }

                // Only footer blocks are searched. If any of their elements is a
                // PageNumberElement, the section restarts numbering at 1 in Arabic numerals.
                var pageNumberElement = template.Footer.SelectMany(f => f.Elements).FirstOrDefault(e => e is PageNumberElement);
                if (pageNumberElement != null)
                {
                    documentSection.PageSetup.RestartPageNumbering = true;
                    documentSection.PageSetup.PageStartingNumber = 1;
                    documentSection.PageSetup.PageNumberStyle = PageNumberStyle.Arabic;
                }

                // The distances come from the template, which may have been zeroed above when the
                // header or footer had nothing visible.
                foreach (WSection section in reportDocument.Sections)
                {
                    section.PageSetup.HeaderDistance = (float)reportInfo.Template.HeaderDistance;

                    if (!isContainValidBlockElementInHader)
                    {
                        // Removes whatever AddBlock put in the header, such as an empty
                        // fixed-height table, when no header block is visible.
                        section.HeadersFooters.Header.ChildEntities.Clear();
                    }

                    section.PageSetup.FooterDistance = (float)reportInfo.Template.FooterDistance;

                    if (!isContainValidBlockElementInFooter)
                    {
                        section.HeadersFooters.Footer.ChildEntities.Clear();
                    }

                    // Each section ends with an added paragraph whose break mark has font size 0.
                    section.AddParagraph().BreakCharacterFormat.FontSize = 0;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the caller gets the partly built document rather
                // than null.
                Logger.WriteLineError(string.Format("Generate word document error {0}", ex));
            }

            return reportDocument;
        }

        /// <summary>
        /// Same steps as GetGenerateWordDocument, but the page uses the given size and padding.
        /// Table widths are scaled by the ratio of the given content width to the template's
        /// content width.
        /// </summary>
        public static IReportWordDocument GetGenerateWordDocumentAdaptPageSetting(ReportInfo reportInfo, RTPageSize pageSize, RTThickness pagePadding)
        {
            var reportDocument = new ReportWordDocument();

            try
            {
                if (reportInfo == null)
                {
                    return null;
                }

                _showImageIndex = reportInfo.ElementValues != null && reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag);

                reportInfo = reportInfo.Clone();
                var template = reportInfo.Template;
                // Content width is page width minus left and right padding, rounded to 3 places.
                // For example, a given page of 600 with padding 50 and 50 gives 500, and a
                // template of 800 with 50 and 50 gives 700, so the ratio is 0.714.
                _widthZoomRatio = (float)Math.Round((pageSize.Width - pagePadding.Left - pagePadding.Right) / (template.PageSize.Width - template.PagePadding.Left - template.PagePadding.Right), 3);
                var isContainValidBlockElementInHader = template.Header.Any(x => x.IsVisibleIn(reportInfo));

                if (!isContainValidBlockElementInHader)
                {
                    reportInfo.Template.HeaderDistance = 0;
                }

                var isContainValidBlockElementInFooter = template.Footer.Any(x => x.IsVisibleIn(reportInfo));

                if (!isContainValidBlockElementInFooter)
                {
                    reportInfo.Template.FooterDistance = 0;
                }

                if (template.InvertColor)
                {
                    reportDocument.Background.Type = BackgroundType.Color;
                    reportDocument.Background.Color = Color.Black;
                }

                reportDocument.FontSettings.SubstituteFont += OnSubstituteFont;
                var documentSection = reportDocument.AddSection();
                // The given size and padding replace the template's. Header and footer heights
                // still come from the template unscaled.
                SetPageSetting(pageSize, pagePadding, documentSection);

                if (template.Header.Count > 0)
                {
                    if (template.HeaderHeight == null)
                    {
                        foreach (var blockElement in template.Header)
                        {
                            AddBlock(reportInfo, blockElement, documentSection.HeadersFooters.Header, reportDocument);
                        }
                    }
                    else
                    {
                        var headerTable = documentSection.HeadersFooters.Header.AddTable();
                        InitTable(headerTable);
                        var headerTableCell = headerTable.Rows[0].Cells[0];

                        foreach (var blockElement in template.Header)
                        {
                            AddBlock(reportInfo, blockElement, headerTableCell, reportDocument);
                        }

                        // As in GetGenerateWordDocument, this runs after AddBlock so that any
                        // reductions from hidden header tables are applied.
                        headerTable.Rows[0].Height = (float)template.HeaderHeight.Value - 5f;
                    }
                }
                
                foreach (var blockElement in template.Blocks)
                {
                    AddBlock(reportInfo, blockElement, documentSection.Body, reportDocument);
                }

                if (template.Footer.Count > 0)
                {
                    if (template.FooterHeight == null)
                    {
                        foreach (var blockElement in template.Footer)
                        {
                            AddBlock(reportInfo, blockElement, documentSection.HeadersFooters.Footer, reportDocument);
                        }
                    }
                    else
                    {
                        var footerTable = documentSection.HeadersFooters.Footer.AddTable();
                        InitTable(footerTable);
                        footerTable.Rows[0].Height = (float)template.FooterHeight.Value - 5f;
                        var footerTableCell = footerTable.Rows[0].Cells[0];

                        foreach (var blockElement in template.Footer)
                        {
                            AddBlock(reportInfo, blockElement, footerTableCell, reportDocument);
                        }
                    }
                }

                var pageNumberElement = template.Footer.SelectMany(f => f.Elements).FirstOrDefault(e => e is PageNumberElement);
                if (pageNumberElement != null)
                {
                    documentSection.PageSetup.RestartPageNumbering = true;
                    documentSection.PageSetup.PageStartingNumber = 1;
                    documentSection.PageSetup.PageNumberStyle = PageNumberStyle.Arabic;
                }

                // Same final pass as GetGenerateWordDocument: distances, clearing empty headers
                // and footers, and a zero-size closing paragraph.
                foreach (WSection section in reportDocument.Sections)
                {
                    section.PageSetup.HeaderDistance = (float)reportInfo.Template.HeaderDistance;

                    if (!isContainValidBlockElementInHader)
                    {
                        section.HeadersFooters.Header.ChildEntities.Clear();
                    }

                    section.PageSetup.FooterDistance = (float)reportInfo.Template.FooterDistance;

                    if (!isContainValidBlockElementInFooter)
                    {
                        section.HeadersFooters.Footer.ChildEntities.Clear();
                    }

                    section.AddParagraph().BreakCharacterFormat.FontSize = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Generate word document error {0}", ex));
            }

            return reportDocument;
        }

        /// <summary>
        /// Every font DocIO cannot resolve is replaced with the same fixed font name, whatever font
        /// was asked for.
        /// </summary>
        private static void OnSubstituteFont(object sender, SubstituteFontEventArgs args)
        {
            args.AlternateFontName = "Microsoft YaHei";
        }

        /// <summary>
        /// Shapes a table into one borderless cell with no padding and an exact row height, so its
        /// contents fill a fixed box.
        /// </summary>
        private static void InitTable(IWTable table)
        {
            table.ResetCells(1, 1);
            table.Rows[0].HeightType = TableRowHeightType.Exactly;
            table.TableFormat.Borders.BorderType = BorderStyle.None;
            table.TableFormat.Paddings.All = 0;
        }

        /// <summary>
        /// Sends a block to its generator by runtime type, checked in order: paragraph, table,
        /// input image list, atlas. A block of any other type adds nothing.
        /// </summary>
        public static void AddBlock(ReportInfo reportInfo, IBlockElement blockElement, WTextBody textBody, ReportWordDocument wordDocument)
        {
            var para = blockElement as Paragraph;

            if (para != null)
            {
                // Paragraphs are passed on without a visibility check here.
                ParagraphGenerater.Generate(reportInfo, para, textBody);
                return;
            }

            var table = blockElement as RTTable;
            if (table != null)
            {
                if (table.IsVisibleIn(reportInfo))
                {
                    // Only tables receive the width ratio, so adapted layouts rescale tables but
                    // not paragraphs.
                    TableGenerater.Generate(reportInfo, table, textBody, _widthZoomRatio);
                }
                else
                {
                    // A hidden table in a fixed-height header gives its set row heights back, so
                    // the header row gets smaller; rows of auto height give nothing.
                    if (reportInfo.Template.HeaderHeight != null && EntityHelper.IsInHeader(textBody))
                    {
                        // For example, hidden rows of 20, NaN and 15 lower HeaderHeight by 35.
                        reportInfo.Template.HeaderHeight -= table.RowDefinitions.Where(x => !double.IsNaN(x.Height)).Sum(x => x.Height);
                    }
                }
                return;
            }

            var inputImageList = blockElement as Alsaren.miviVel.Report.Models.InputImageList;
            if (inputImageList != null)
            {
                // The index flag decides whether the image list shows image indexes.
                TableGenerater.GenerateInputImageList(reportInfo, inputImageList, textBody, _showImageIndex);
                return;
            }

            var atlasElement = blockElement as Alsaren.miviVel.Report.Models.AtlasElement;
            if (atlasElement != null)
            {
                // Only the atlas generator also receives the document itself.
                TableGenerater.GenerateAtlasElement(reportInfo, atlasElement, textBody, wordDocument);
            }
        }

        /// <summary>
        /// Caps page width and height at 3000 each, so a 4000 by 2000 page becomes 3000 by 2000.
        /// Margins are passed through uncapped in left, top, right, bottom order.
        /// </summary>
        private static void SetPageSetting(RTPageSize pageSize, RTThickness pagePadding, IWSection section)
        {
            var width = (float)pageSize.Width;
            if (width > 3000f)
            {
                width = 3000f;
            }

            var height = (float)pageSize.Height;
            if (height > 3000f)
            {
                height = 3000f;
            }

            section.PageSetup.PageSize = new SizeF(width, height);
            section.PageSetup.Margins = new MarginsF((float)pagePadding.Left, (float)pagePadding.Top, (float)pagePadding.Right, (float)pagePadding.Bottom);
        }
    }
}
