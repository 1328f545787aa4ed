/*
 * Renders one report-template paragraph and its elements into a Syncfusion DocIO text body,
 * filling data-bound elements from the values held in a ReportInfo. Generate appends a Word
 * paragraph, sets its alignment and indent, then hands each element to AddElement. AddElement
 * dispatches on the element's runtime type to writers for text, checkboxes, dates, spacers, lines,
 * page numbers and images. Text output goes through SetCharacterFormat for font, styles and
 * optional colour inversion, and through SetTextElementValue, which pads a value with trailing
 * spaces up to the element's line width or length. Some element kinds detach the freshly added
 * Word paragraph and append a table to the body in its place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using WShapeHorizontalAlignment = Syncfusion.DocIO.ShapeHorizontalAlignment;
using WShapeVerticalAlignment = Syncfusion.DocIO.ShapeVerticalAlignment;

namespace Alsaren.miviVel.ReportGenerator
{
    /// <summary>
    /// Class ParagraphGenerater.
    /// </summary>
    public static class ParagraphGenerater
    {
        #region Method  

        /// <summary>
        /// Generates the specified report information.
        /// </summary>
        /// <param name="reportInfo">The report information.</param>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="wordTextBody">The word text body.</param>
        public static void Generate(ReportInfo reportInfo, Paragraph paragraph, WTextBody wordTextBody)
        {
            // The Word paragraph is always appended at the end of the body, so template paragraphs
            // appear in the order Generate is called.
            var wordParagraph = wordTextBody.AddParagraph();
            SetParagraphFormat(paragraph, wordParagraph);

            // Every generated paragraph gets the same fixed 2 pt left indent, whatever its
            // alignment.
            SetParagraphSpacing(wordParagraph);
            // Elements are written in template order, each appending after the previous one.
            // Vertical checkbox lists, input images and line-only paragraphs may detach
            // wordParagraph from the body.
            foreach (var element in paragraph.Elements)
            {
                AddElement(element, wordParagraph, reportInfo, wordTextBody);
            }

        }

        /// <summary>
        /// Sets the paragraph format.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="wordParagraph">The word paragraph.</param>
        private static void SetParagraphFormat(Paragraph paragraph, IWParagraph wordParagraph)
        {
            // Maps template alignment onto Word. Default and Strip both fall back to Left, and any
            // other value leaves the paragraph's existing alignment untouched.
            switch (paragraph.HorizontalAlignment)
            {
                case HorizontalLayout.Left:
                    wordParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case HorizontalLayout.Center:
                    wordParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case HorizontalLayout.Right:
                    wordParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case HorizontalLayout.Default:
                case HorizontalLayout.Strip:
                    wordParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
            }
        }

        /// <summary>
        /// Appends the text ex.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="text">The text.</param>
        /// <returns>Syncfusion.DocIO.DLS.IWTextRange.</returns>
        public static IWTextRange AppendTextEx(this IWParagraph paragraph, string text)
        {
            // Every range created through this helper has its far-east locale id set to 2052
            // before it is returned, so callers format the range afterwards.
            var wTextRange = paragraph.AppendText(text);
            wTextRange.CharacterFormat.LocaleIdFarEast = 2052;
            return wTextRange;
        }
        /// <summary>
        /// Breaks static text on single spaces into word and space tokens, so that each piece
        /// becomes its own range. Trace "a b": the pieces "a" and "b" give "a"," ","b". Trace "a
        /// b": the pieces are "a","","b"; the empty piece yields " " and resets last, so "b" gets
        /// no extra separator, and the result is again "a"," ","b". A run of n spaces with n of two
        /// or more yields n−1 space tokens. A leading space yields " " first, and an empty string
        /// yields a single " ".
        /// </summary>
        private static IEnumerable<string> Split(string staticText)
        {
            var splits = staticText.Split(new[] { " " }, StringSplitOptions.None);
            var last = " ";
            foreach (var split in splits)
            {
                if (split == string.Empty)
                {
                    last = " ";
                }
                else
                {
                    if (last != " ")
                    {
                        yield return " ";
                    }
                    last = split;
                }
                yield return last;
            }

        }
        /// <summary>
        /// Works on a clone so the template element is not changed. Setting LineLength to the
        /// token's own length with LineWidth 0 makes SetTextElementValue compute a target equal to
        /// the text length, so no padding is added. Colour inversion is read from the original
        /// element's document and passed as forceInvertColor.
        /// </summary>
        private static void AddStaticText(IWParagraph wordparagraph, StaticText staticText, string text)
        {
            var newStaticText = (StaticText)staticText.Clone();
            newStaticText.LineLength = text.Length;
            newStaticText.LineWidth = 0;
            // The range starts empty; SetTextElementValue sets its text after formatting has been
            // applied.
            var wordTextRange = wordparagraph.AppendTextEx(string.Empty);
            SetCharacterFormat(wordTextRange, newStaticText, staticText.GetReportTemplateDocument().InvertColor);
            SetTextElementValue(newStaticText, wordTextRange, text);
        }

        /// <summary>
        /// Adds the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="wordparagraph">The wordparagraph.</param>
        /// <param name="reportInfo">The report information.</param>
        private static void AddElement(IElement element, IWParagraph wordparagraph, ReportInfo reportInfo,
            WTextBody textBody)
        {
            #region StaticText

            var staticText = element as StaticText;
            if (staticText != null)
            {
                // Each token from Split becomes its own formatted range. ToList materialises the
                // lazy iterator before any ranges are appended.
                Split(staticText.Text).ToList().ForEach(x =>
                    AddStaticText(wordparagraph, staticText, x));


                return;
            }

            #endregion StaticText

            #region InputText

            var inputText = element as InputText;
            if (inputText != null)
            {
                // AddInputTextRange looks up the bound value or measurement, writes it and pads
                // it.
                AddInputTextRange(wordparagraph, reportInfo, inputText, textBody);
                return;
            }

            #endregion InputText

            #region SingleSelected

            var singleSelected = element as SingleSelected;
            if (singleSelected != null)
            {
                // TextBox-style selectors are rendered as the plain text of their bound value, the
                // same way as input text.
                if (singleSelected.DisplayStyle == SelectorDisplayStyle.TextBox)
                {
                    AddInputTextRange(wordparagraph, reportInfo, singleSelected, textBody);
                    return;
                }

                var selectedItems = new List<string>();
                // Without a tag there is no bound value, so nothing is written for a non-textbox
                // selector.
                if (singleSelected.Tag == null)
                {
                    return;
                }
                // Only a TextElementValue counts as a selection. Any other value type leaves the
                // list empty, so every box stays unchecked.
                if (reportInfo.ElementValues.ContainsKey(singleSelected.Tag))
                {
                    if (reportInfo.ElementValues[singleSelected.Tag] is TextElementValue selectedItem)
                    {
                        selectedItems.Add(selectedItem.Value);
                    }
                }
                // Only the Checkbox style produces output here; any other non-textbox style writes
                // nothing.
                if (singleSelected.DisplayStyle == SelectorDisplayStyle.Checkbox)
                {
                    AddCheckBox(wordparagraph, singleSelected, singleSelected.Items, selectedItems);
                }
                return;

            }

            #endregion SingleSelected

            #region MultiSelected

            if (element is MultiSelected multiSelected)
            {
                // TextBox style writes the bound list as joined text instead of checkboxes.
                if (multiSelected.DisplayStyle == SelectorDisplayStyle.TextBox)
                {
                    AddInputTextRange(wordparagraph, reportInfo, multiSelected, textBody);
                    return;
                }

                var selectedItems = new List<string>();
                if (multiSelected.Tag == null)
                {
                    return;
                }

                // Multi-select values must be a StringListElementValue, and each entry's Value
                // becomes one selected item text.
                if (reportInfo.ElementValues.ContainsKey(multiSelected.Tag))
                {
                    if (reportInfo.ElementValues[multiSelected.Tag] is StringListElementValue textElementValue)
                    {
                        selectedItems.AddRange(textElementValue.Value.Select(v => v.Value));
                    }
                }
                if (multiSelected.DisplayStyle == SelectorDisplayStyle.Checkbox)
                {
                    AddCheckBox(wordparagraph, multiSelected, multiSelected.Items, selectedItems);
                }
                return;

            }

            // This branch has no textbox style check; a vertical multi-select always renders as a
            // one-column table of checkboxes.
            if (element is MultiSelectedVertical multiSelectedVertical)
            {
                var selectedItems = new List<string>();
                if (multiSelectedVertical.Tag == null)
                {
                    return;
                }

                if (reportInfo.ElementValues.ContainsKey(multiSelectedVertical.Tag))
                {
                    if (reportInfo.ElementValues[multiSelectedVertical.Tag] is StringListElementValue textElementValue)
                    {
                        selectedItems.AddRange(textElementValue.Value.Select(v => v.Value));
                    }
                }

                // Only a paragraph owned directly by a WTextBody can be swapped for a table;
                // otherwise the element is dropped.
                var textBodyOwner = wordparagraph.Owner as WTextBody;
                if (textBodyOwner == null)
                {
                    return;
                }

                // Generate appended the paragraph last, so removing it and appending a table
                // normally puts the table in the paragraph's place.
                textBodyOwner.ChildEntities.Remove(wordparagraph);
                AddCheckBoxVertical(textBodyOwner.AddTable(), multiSelectedVertical, multiSelectedVertical.Items,
                    selectedItems);

            }
            #endregion MultiSelected

            #region DateTimeElement

            if (element is DateTimeElement dateTimeElement)
            {
                // The empty range is appended first so it holds the element's position; its text
                // is filled in after formatting.
                var wtext = wordparagraph.AppendText(string.Empty);
                string dateTimeValue = string.Empty;
                // A missing tag, a missing entry, another value type or a null value all leave the
                // date text empty.
                if (dateTimeElement.Tag != null && reportInfo.ElementValues.ContainsKey(dateTimeElement.Tag))
                {
                    if (reportInfo.ElementValues[dateTimeElement.Tag] is DateTimeElementValue dtElementValue)
                    {
                        if (dtElementValue.Value != null)
                        {
                            // With the Chinese UI language the current thread culture formats the
                            // date. Every other language uses en-GB, so standard patterns such as
                            // "d" come out in day/month/year order with English names.
                            if (TranslateHelper.CurrentLanguage == "Chinese")
                            {
                                dateTimeValue = dtElementValue.Value.Value.ToString(dateTimeElement.DateTimeFormat);
                            }
                            else
                            {
                                dateTimeValue = dtElementValue.Value.Value.ToString(dateTimeElement.DateTimeFormat, CultureInfo.CreateSpecificCulture("en-GB"));
                            }
                        }
                    }
                }

                SetCharacterFormat(wtext, dateTimeElement);
                wtext.Text = dateTimeValue;
                return;
            }

            #endregion DateTimeElement

            #region SpaceElement

            // A spacer becomes a run of full-width spaces, Floor(SpaceWidth / 5.2) of them. For
            // example, width 26 gives 5 and width 5 gives 0. Zero or negative widths leave the
            // range empty.
            if (element is Space spaceElement)
            {
                var wtext = wordparagraph.AppendText(string.Empty);
                int spaceLength = 0;
                if (spaceElement.SpaceWidth > 0)
                {
                    spaceLength = (int)Math.Floor(spaceElement.SpaceWidth / 5.2);
                }

                for (int i = 0; i < spaceLength; i++)
                {
                    wtext.Text += "　";
                }

                // The spacer range always uses 宋体 at 10.5 pt, regardless of the element's own font
                // settings.
                wtext.CharacterFormat.FontName = "宋体";
                wtext.CharacterFormat.FontSize = 10.5f;
                return;
            }

            #endregion SpaceElement

            #region Line

            if (element is Line line)
            {
                // Line drawing is delegated to TableGenerater, which writes into the text body
                // rather than into this paragraph.
                TableGenerater.GenerateTableLine(textBody, line);
                // When the template paragraph holds nothing but lines, the empty Word paragraph is
                // removed so only the line output remains; mixed paragraphs keep it. Parent is
                // cast to Paragraph, so a line must belong to one.
                if (((Paragraph)line.Parent).Elements.All(a => a is Line))
                {
                    textBody.ChildEntities.Remove(wordparagraph);
                }

                return;
            }

            #endregion Line

            #region PageNumberElement

            if (element is PageNumberElement pageNumberElement)
            {
                // Always writes a PAGE field. The PageNumber style adds "/" and a NUMPAGES field,
                // giving text like 3/10, all in the element's font.
                SetCharacterFormat(wordparagraph.AppendField("PG", FieldType.FieldPage), pageNumberElement);
                if (pageNumberElement.PageNumberStyle == Alsaren.miviVel.Report.Enums.PageNumberStyle.PageNumber)
                {
                    SetCharacterFormat(wordparagraph.AppendText("/"), pageNumberElement);
                    SetCharacterFormat(wordparagraph.AppendField("NP", FieldType.FieldNumPages), pageNumberElement);
                }

                return;
            }

            #endregion PageNumberElement

            #region StaticImage

            // Images without a Source are skipped and fall through to the remaining type checks.
            if (element is StaticImage staticImage && staticImage.Source != null)
            {
                wordparagraph.ParagraphFormat.BeforeSpacing = 2;
                var staticPicture = wordparagraph.AppendPicture(staticImage.Source);
                // Sums the top and bottom border thickness of every enclosing template cell. For
                // example, two nested cells with 1 pt borders give 4.
                var tableBorderThickness = staticImage.GetLogicalAncestry().OfType<RTCell>()
                    .Sum(x => x.Borders.Top.Thickness + x.Borders.Bottom.Thickness);

                var document = element.GetReportTemplateDocument();
                double maxWidth = document.GetPageClientWidth();
                // Example: a client height of 700 and a border sum of 4 give a height cap of 686.
                // Width is capped at the page client width only.
                double maxHeight = document.GetPageClientHeight() - 10 - tableBorderThickness; //去除边框以及填充高度

                // Height and width are clamped each on their own; no aspect ratio is kept.
                staticPicture.Height = (float)Math.Min(staticImage.Height, maxHeight);
                staticPicture.Width = (float)Math.Min(staticImage.Width, maxWidth);
                SetPictureAlignment(staticImage, staticPicture);
                return;
            }

            #endregion StaticImage

            #region InputImage

            // Input images render only when their tag has a bound value; otherwise nothing is
            // written and the paragraph stays.
            if (element is InputImage inputImage && inputImage.Tag != null
                                                 && reportInfo.ElementValues.ContainsKey(inputImage.Tag))
            {
                var textBodyOwner = wordparagraph.Owner as WTextBody;
                if (textBodyOwner == null)
                {
                    return;
                }

                // The paragraph is detached and an image table is appended to the same body. The
                // detached paragraph's format is still read below for alignment.
                textBodyOwner.ChildEntities.Remove(wordparagraph);

                // Copies the Word paragraph's alignment onto the template element so the image
                // table follows it; Justify is treated as Left.
                SetImageTableAlignment(wordparagraph.ParagraphFormat.HorizontalAlignment, inputImage);
                // TableGenerater builds and sizes the table. Width and height are passed by
                // reference because InflateImageListTable may change them before the images are
                // placed.
                var wordTable = TableGenerater.AddImageListTable(inputImage, textBodyOwner, 1);
                wordTable.TableFormat.Paddings.Top = 2F;
                var width = inputImage.Width;
                var height = inputImage.Height;
                TableGenerater.InflateImageListTable(inputImage, wordTable, ref width, ref height);
                var elementValue = reportInfo.ElementValues[inputImage.Tag];
                // File and buffer images give one entry, an image list gives all its entries, and
                // any other value type gives an empty array.
                var imageValues = new List<IImageElementValue>();
                if (elementValue is FileImageValue)
                {
                    imageValues.Add((FileImageValue)elementValue);
                }
                else if (elementValue is BufferImageValue)
                {
                    imageValues.Add((BufferImageValue)elementValue);
                }
                else if (elementValue is ImageListElementValue)
                {
                    var listValue = (ImageListElementValue)elementValue;
                    imageValues.AddRange(listValue.Value);
                }

                TableGenerater.AddImageListValues(wordTable, imageValues.ToArray(), width, height,
                    inputImage.TransparentBackground, false, inputImage.Tag);

            }

            #endregion InputImage

        }
        /// <summary>
        /// 增加报告医师
        /// </summary>
        /// <param name="element"></param>
        /// <param name="wordparagraph"></param>
        /// <param name="reportInfo"></param>
        /// <param name="textBody"></param>
        /// <returns></returns>
        private static bool AddReportPhysician(IElement element, IWParagraph wordparagraph, ReportInfo reportInfo,
            WTextBody textBody)
        {
            // Only elements tagged ReportPhysician are handled. A false result means nothing was
            // written.
            if (element.Tag?.Name != "ReportPhysician")
            {
                return false;
            }

            // A null or whitespace value returns false before any pattern check.
            var value = reportInfo.ElementValues[element.Tag]?.GetValue()?.ToString();
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // The pattern accepts whole strings made of four-character Base64 groups, with an
            // optional padded last group. Any value that fits, including any four letters, is
            // treated as image data.
            var base64Regex = @"^([A-Za-z0-9+/]{4})*([A-Za-z0-9+/]{4}|[A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{2}==)$";
            if (!Regex.IsMatch(value, base64Regex))
            {
                // Text that does not fit the pattern is written as ordinary input text, but only
                // for InputText elements.
                if (element is InputText inputText)
                {
                    AddInputTextRange(wordparagraph, reportInfo, inputText, textBody);
                    return true;
                }

                return false;
            }

            // Only a TextElementValue is decoded; matching values of any other type return false.
            if (reportInfo.ElementValues[element.Tag] is TextElementValue textElementValue)
            {
                var staticPicture = wordparagraph.AppendPicture(Convert.FromBase64String(textElementValue.Value));
                // Max(1, Height) keeps the division away from zero. Example: a 260×130 picture
                // gives ratio 2 and is resized to 130×65. A zero width gives ratio 0, and the size
                // is left as is.
                var ratio = staticPicture.Width / Math.Max(1, staticPicture.Height);
                if (ratio != 0)
                {
                    staticPicture.Width = 130;
                    staticPicture.Height = staticPicture.Width / ratio;
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// Adds the check box.
        /// </summary>
        /// <param name="wordTable">The word table.</param>
        /// <param name="textElement">The text element.</param>
        /// <param name="items">The items.</param>
        /// <param name="selecteItems">The selecte items.</param>
        private static void AddCheckBoxVertical(IWTable wordTable, ITextElement textElement, List<string> items,
            List<string> selecteItems)
        {
            // Builds a borderless table with zero padding except 1.5 pt at the top, one row per
            // item in a single column.
            wordTable.TableFormat.Borders.BorderType = BorderStyle.None;
            wordTable.TableFormat.Paddings.All = 0f;
            wordTable.TableFormat.Paddings.Top = 1.5F;

            int rowCount = items.Count;
            int columnCount = 1;
            // ResetCells rebuilds the grid, so rows line up with items by index.
            wordTable.ResetCells(rowCount, columnCount);
            int index = 0;
            foreach (string item in items)
            {
                var cell = wordTable.Rows[index].Cells[0];
                var paragraph = cell.AddParagraph();
                // If the control does not come back as an InlineContentControl, the method stops
                // and the later rows stay empty.
                if (paragraph.AppendInlineContentControl(ContentControlType.CheckBox) is not InlineContentControl c)
                {
                    return;
                }

                // The item text gets the element's formatting and is then added to the control's
                // items.
                var wordTextRange = paragraph.AppendText(item);
                SetCharacterFormat(wordTextRange, textElement);
                c.ParagraphItems.Add(wordTextRange);
                SetCheckBoxFormart(c);
                // Whatever text range comes first in the control gets the element's font size.
                // When the document inverts colours, that range's current colour is also inverted
                // channel by channel.
                if (c.ParagraphItems.FirstItem is WTextRange t)
                {
                    t.CharacterFormat.FontSize = (float)textElement.FontSize;
                    t.CharacterFormat.TextColor = textElement.GetReportTemplateDocument().InvertColor
                        ? Color.FromArgb(255 - t.CharacterFormat.TextColor.R, 255 - t.CharacterFormat.TextColor.G,
                            255 - t.CharacterFormat.TextColor.B)
                        : Color.FromArgb(t.CharacterFormat.TextColor.R, t.CharacterFormat.TextColor.G,
                            t.CharacterFormat.TextColor.B);
                }

                // Selection is an exact, case-sensitive string match of the item against the bound
                // values.
                if (selecteItems.Contains(item))
                {
                    c.ContentControlProperties.IsChecked = true;
                }

                index += 1;

            }
        }

        /// <summary>
        /// Sets the paragraph spacing.
        /// </summary>
        /// <param name="wordparagraph">The wordparagraph.</param>
        private static void SetParagraphSpacing(IWParagraph wordparagraph)
        {
            // Sets a fixed 2 pt left indent; no other spacing property is changed.
            wordparagraph.ParagraphFormat.LeftIndent = 2F;
        }

        /// <summary>
        /// Adds the check box.
        /// </summary>
        /// <param name="wordparagraph">The wordparagraph.</param>
        /// <param name="textElement">The text element.</param>
        /// <param name="items">The items.</param>
        /// <param name="selectedItems">The selected items.</param>
        private static void AddCheckBox(IWParagraph wordparagraph, ITextElement textElement, List<string> items,
            List<string> selectedItems)
        {
            // Follows the same per-item steps as the vertical variant, but inline in one
            // paragraph, with each checkbox followed by a space range.
            foreach (var item in items)
            {
                // If a control cannot be created, this and all remaining items are skipped.
                if (wordparagraph.AppendInlineContentControl(ContentControlType.CheckBox) is not InlineContentControl c)
                {
                    return;
                }

                var wordTextRange = wordparagraph.AppendText(item);
                SetCharacterFormat(wordTextRange, textElement);
                c.ParagraphItems.Add(wordTextRange);
                SetCheckBoxFormart(c);
                if (c.ParagraphItems.FirstItem is WTextRange t)
                {
                    t.CharacterFormat.FontSize = (float)textElement.FontSize;
                    t.CharacterFormat.TextColor = textElement.GetReportTemplateDocument().InvertColor
                        ? Color.FromArgb(255 - t.CharacterFormat.TextColor.R, 255 - t.CharacterFormat.TextColor.G,
                            255 - t.CharacterFormat.TextColor.B)
                        : Color.FromArgb(t.CharacterFormat.TextColor.R, t.CharacterFormat.TextColor.G,
                            t.CharacterFormat.TextColor.B);
                }

                // Exact string match, so duplicate items in the list are each checked when their
                // text is bound.
                if (selectedItems.Contains(item))
                {
                    c.ContentControlProperties.IsChecked = true;
                }

                // The separator also follows the last entry.
                wordparagraph.AppendText(" ");
            }
        }

        /// <summary>
        /// Sets the check box formart.
        /// </summary>
        /// <param name="checkBox">The check box.</param>
        private static void SetCheckBoxFormart(InlineContentControl checkBox)
        {
            // Sets only the checked state, to character 0xFE in the Wingdings font; the unchecked
            // state keeps the control's default.
            var checkedState = new CheckBoxState();
            checkedState.Font = "Wingdings";
            checkedState.Value = ((char)0xFE).ToString();
            checkBox.ContentControlProperties.CheckedState = checkedState;
        }

        /// <summary>
        /// Sets the picture alignment.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="staticPicture">The static picture.</param>
        private static void SetPictureAlignment(IImage image, IWPicture staticPicture)
        {
            // Unmapped horizontal or vertical values leave the picture's current alignment as it
            // is.
            switch (image.HorizontalAlignment)
            {
                case HorizontalLayout.Left:
                    staticPicture.HorizontalAlignment = WShapeHorizontalAlignment.Left;
                    break;
                case HorizontalLayout.Center:
                    staticPicture.HorizontalAlignment = WShapeHorizontalAlignment.Center;
                    break;
                case HorizontalLayout.Right:
                    staticPicture.HorizontalAlignment = WShapeHorizontalAlignment.Right;
                    break;
                default:
                    break;
            }

            switch (image.VerticalAlignment)
            {
                case VerticalLayout.Top:
                    staticPicture.VerticalAlignment = WShapeVerticalAlignment.Top;
                    break;
                case VerticalLayout.Center:
                    staticPicture.VerticalAlignment = WShapeVerticalAlignment.Center;
                    break;
                case VerticalLayout.Bottom:
                    staticPicture.VerticalAlignment = WShapeVerticalAlignment.Bottom;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the image table alignment.
        /// </summary>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="element">The element.</param>
        private static void SetImageTableAlignment(HorizontalAlignment horizontalAlignment, IElement element)
        {
            // Writes onto the template element, not the Word object. Justify becomes Left, and any
            // other unmapped alignment leaves the element unchanged.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                case HorizontalAlignment.Justify:
                    element.HorizontalAlignment = HorizontalLayout.Left;
                    break;

                case HorizontalAlignment.Center:
                    element.HorizontalAlignment = HorizontalLayout.Center;
                    break;
                case HorizontalAlignment.Right:
                    element.HorizontalAlignment = HorizontalLayout.Right;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the line dash style.
        /// </summary>
        /// <param name="line1">The line1.</param>
        /// <param name="lineShape">The line shape.</param>
        private static void SetLineDashStyle(Line line1, Shape lineShape)
        {
            // Maps template border styles to shape dash styles; any other style keeps the shape's
            // current dashing.
            switch (line1.BorderStyle)
            {
                case RTBorderStyle.Dashed:
                    lineShape.LineFormat.DashStyle = LineDashing.Dash;
                    break;

                case RTBorderStyle.Dotted:
                    lineShape.LineFormat.DashStyle = LineDashing.Dot;
                    break;

                case RTBorderStyle.LongDash:
                    lineShape.LineFormat.DashStyle = LineDashing.LargeDash;
                    break;

                case RTBorderStyle.LongDashDot:
                    lineShape.LineFormat.DashStyle = LineDashing.LargeDashDot;
                    break;

                case RTBorderStyle.LongDashDotDot:
                    lineShape.LineFormat.DashStyle = LineDashing.LargeDashDotDot;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the input text range.
        /// </summary>
        /// <param name="wordparagraph">The wordparagraph.</param>
        /// <param name="reportInfo">The report information.</param>
        /// <param name="textElement">The text element.</param>
        private static void AddInputTextRange(IWParagraph wordparagraph, ReportInfo reportInfo, ITextElement textElement,
            WTextBody textBody)
        {
            // One empty range is appended up front so the output lands where the element sits;
            // later steps set its text and format.
            var wtext = wordparagraph.AppendText(string.Empty);
            var textElementValue = string.Empty;
            // A bound value under the tag wins. Only when there is no tag, or no entry for it, is
            // a measurement looked up by MeasureTag.
            if (textElement.Tag != null && reportInfo.ElementValues.ContainsKey(textElement.Tag))
            {
                // Comment values write one range per entry, each formatted and padded on its own,
                // then return without the hospital-name and trailing format steps.
                if (reportInfo.ElementValues[textElement.Tag] is ReportCommentsElementValue commentElementValue)
                {
                    var commentTextYieldElementValues = commentElementValue.Value.ToList();
                    for (var i = 0; i < commentTextYieldElementValues.Count; i++)
                    {
                        var commentTextElementValue = commentTextYieldElementValues[i];
                        textElementValue = commentTextElementValue.Value;
                        // The first entry reuses the range created above. Later entries append to
                        // the current paragraph, which may be a new one opened by a previous
                        // entry.
                        if (i != 0)
                        {
                            wtext = wordparagraph.AppendText(string.Empty);
                        }

                        // Title entries are always bold with a single underline. Other entries
                        // take bold and underline from their own flags, and italic applies to both
                        // kinds.
                        if (commentTextElementValue.IsTitie)
                        {
                            wtext.CharacterFormat.Bold = true;
                            wtext.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;
                        }
                        else
                        {
                            if (commentTextElementValue.IsBold)
                            {
                                wtext.CharacterFormat.Bold = true;
                            }

                            if (commentTextElementValue.IsUnderline)
                            {
                                wtext.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;
                            }
                        }

                        if (commentTextElementValue.IsItalic)
                        {
                            wtext.CharacterFormat.Italic = true;
                        }

                        // Unless the entry is marked no-wrap, the next entry starts in a new
                        // paragraph appended at the end of the body. These paragraphs get no
                        // alignment or indent from this class, and the current range stays in its
                        // old paragraph.
                        if (!commentTextElementValue.IsNoWrap)
                        {
                            wordparagraph = textBody.AddParagraph();
                        }

                        // Element formatting runs after the per-entry flags. SetFontStyles only
                        // turns styles on, so the flags survive, but an element underline replaces
                        // the single underline with a double one.
                        SetCharacterFormat(wtext, textElement);
                        SetTextElementValue(textElement, wtext, textElementValue);
                    }

                    return;
                }

                if (reportInfo.ElementValues[textElement.Tag] is StringListElementValue stringListElementValue)
                {
                    // List values are joined with ";", so "A" and "B" give "A;B", and an empty
                    // list gives an empty string.
                    textElementValue = string.Join(";", stringListElementValue.Value.Select(v => v.Value));
                }
                else if (reportInfo.ElementValues[textElement.Tag].GetValue() != null)
                {
                    // Any other non-null value is written through ToString.
                    textElementValue = reportInfo.ElementValues[textElement.Tag]?.GetValue()?.ToString();
                }
            }
            else if (textElement.MeasureTag != null)
            {
                // Measurements are grouped per fetus, and the element's fetus tag selects the
                // dictionary. The first key equal under IsMeasureTagEquals supplies the value; no
                // match leaves the text empty, and a null value gives "".
                var fetusTag = textElement.GetFetusTag();
                var measureElementDictionary = reportInfo.MeasureElementValues[fetusTag];
                var measureTag =
                    measureElementDictionary.Keys.FirstOrDefault(k => IsMeasureTagEquals(k, textElement.MeasureTag));

                if (measureTag != null)
                {
                    textElementValue = measureElementDictionary[measureTag]?.GetValue()?.ToString() ?? "";
                }
            }

            // The hospital name is written exactly as it is, without trailing padding.
            if (ElementTag.HospitalName.Equals(textElement.Tag))
            {
                wtext.Text = textElementValue;
            }
            else
            {
                SetTextElementValue(textElement, wtext, textElementValue);
            }

            // Formatting applied last affects only wtext; any padding range keeps its own 宋体 10.5
            // pt font.
            SetCharacterFormat(wtext, textElement);
        }

        /// <summary>
        /// 是否是等价的量度Tag
        /// </summary>
        /// <param name="measureTag1">量度Tag1</param>
        /// <param name="measureTag2">量度Tag2</param>
        /// <returns></returns>
        private static bool IsMeasureTagEquals(MeasureTag measureTag1, MeasureTag measureTag2)
        {
            // Two tags match only when every compared field agrees. AvailableMethods are compared
            // as sets, so order and duplicates do not matter: {"A","B","A"} matches {"B","A"}.
            if (new SortedSet<string>(measureTag1.AvailableMethods).SetEquals(
                   new SortedSet<string>(measureTag2.AvailableMethods)))
            {
                // For each string field, null and empty count as equal; otherwise string.Equals
                // compares ordinally and case-sensitively.
                if ((string.IsNullOrEmpty(measureTag1.BaseType) && string.IsNullOrEmpty(measureTag2.BaseType))
                    || string.Equals(measureTag1.BaseType, measureTag2.BaseType))
                {
                    if ((string.IsNullOrEmpty(measureTag1.CalculationId) && string.IsNullOrEmpty(measureTag2.CalculationId))
                        || string.Equals(measureTag1.CalculationId, measureTag2.CalculationId))
                    {
                        if ((string.IsNullOrEmpty(measureTag1.MatchId) && string.IsNullOrEmpty(measureTag2.MatchId))
                            || string.Equals(measureTag1.MatchId, measureTag2.MatchId))
                        {
                            if ((string.IsNullOrEmpty(measureTag1.Method) && string.IsNullOrEmpty(measureTag2.Method))
                                || string.Equals(measureTag1.Method, measureTag2.Method))
                            {
                                if ((string.IsNullOrEmpty(measureTag1.Mode) && string.IsNullOrEmpty(measureTag2.Mode))
                                    || string.Equals(measureTag1.Mode, measureTag2.Mode))
                                {
                                    if ((string.IsNullOrEmpty(measureTag1.Output) && string.IsNullOrEmpty(measureTag2.Output))
                                        || string.Equals(measureTag1.Output, measureTag2.Output))
                                    {
                                        if ((string.IsNullOrEmpty(measureTag1.OutputV2) && string.IsNullOrEmpty(measureTag2.OutputV2))
                                            || string.Equals(measureTag1.OutputV2, measureTag2.OutputV2))
                                        {
                                            if ((string.IsNullOrEmpty(measureTag1.Unit) && string.IsNullOrEmpty(measureTag2.Unit))
                                                || string.Equals(measureTag1.Unit, measureTag2.Unit))
                                            {
                                                if ((string.IsNullOrEmpty(measureTag1.UserId) && string.IsNullOrEmpty(measureTag2.UserId))
                                                    || string.Equals(measureTag1.UserId, measureTag2.UserId))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the character format.
        /// </summary>
        /// <param name="wTextRange">The w text range.</param>
        /// <param name="textElement">The text element.</param>
        private static void SetCharacterFormat(IWTextRange wTextRange, ITextElement textElement, bool? forceInvertColor = null)
        {
            // Font name, size and styles come from the element; colour is set last.
            wTextRange.CharacterFormat.FontName = textElement.FontName;
            wTextRange.CharacterFormat.FontSize = (float)textElement.FontSize;
            SetFontStyles(wTextRange, textElement);
            // forceInvertColor, when given, overrides the document's InvertColor flag. Inversion
            // subtracts each channel from 255, so (200, 50, 10) becomes (55, 205, 245). The font
            // colour's alpha is not carried over, so the result is always opaque.
            wTextRange.CharacterFormat.TextColor = (forceInvertColor ?? textElement.GetReportTemplateDocument().InvertColor)
                ? Color.FromArgb(255 - textElement.FontColor.R, 255 - textElement.FontColor.G, 255 - textElement.FontColor.B)
                : Color.FromArgb(textElement.FontColor.R, textElement.FontColor.G, textElement.FontColor.B);
        }

        private static void SetTextElementValue(ITextElement textElement, IWTextRange wtext, string textElementValue)
        {
            // The value always replaces the range text. Padding goes into a separate range so it
            // can keep its own font.
            wtext.Text = textElementValue;

            int totalCount = 0;
            // The target character count comes from LineWidth when it is positive, divided by 5.2
            // and rounded half away from zero: 52 gives 10, and 54.6 gives 10.5, which rounds to
            // 11. Otherwise LineLength is used directly.
            if (textElement.LineWidth > 0)
            {
                totalCount = (int)Math.Round((textElement.LineWidth / 5.2), 0, MidpointRounding.AwayFromZero);
            }
            else
            {
                totalCount = textElement.LineLength;
            }

            // Padding is written only when the target exceeds the value length. It is the target
            // minus the length in spaces, plus one more: target 10 with "abc" gives 8 spaces. An
            // equal or shorter target adds nothing, not even the extra space.
            if (totalCount > textElementValue.Length)
            {
                string blank = string.Empty;
                for (int i = 0; i < totalCount - wtext.Text.Length; i++)
                {
                    blank += " ";
                }
                blank += " ";
                // Padding is appended at the end of the range's owning paragraph, in 宋体 10.5 pt. A
                // range not owned by a WParagraph gets no padding.
                if (wtext.Owner is WParagraph ownerParagraph)
                {
                    var newText = ownerParagraph.AppendText(blank);
                    newText.CharacterFormat.FontName = "宋体";
                    newText.CharacterFormat.FontSize = 10.5f;
                }
            }
        }

        /// <summary>
        /// Sets the fonts styles.
        /// </summary>
        /// <param name="wTextRange">The w text range.</param>
        /// <param name="textElement">The text element.</param>
        private static void SetFontStyles(IWTextRange wTextRange, ITextElement textElement)
        {
            // Only turns styles on; styles absent from FontStyles keep whatever the range already
            // has. Underline maps to a double underline, not a single one.
            foreach (RTFontStyle fontStyle in textElement.FontStyles)
            {
                switch (fontStyle)
                {
                    case RTFontStyle.Bold:
                        wTextRange.CharacterFormat.Bold = true;
                        break;

                    case RTFontStyle.Italic:
                        wTextRange.CharacterFormat.Italic = true;
                        break;

                    case RTFontStyle.Underline:
                        wTextRange.CharacterFormat.UnderlineStyle = UnderlineStyle.Double;
                        break;

                    case RTFontStyle.Strikeout:
                        wTextRange.CharacterFormat.Strikeout = true;
                        break;
                }
            }
        }

        #endregion Method

    }
}
