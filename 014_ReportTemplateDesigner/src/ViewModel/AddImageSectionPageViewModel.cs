/*
 * Collects the column count, display type and image total for an image section. On submit it
 * inserts either one image-list element or a borderless table of image and comment cells. Both
 * paths size images in millimetres by column count and page size, then convert them to points. The
 * new block goes into the body, header or footer according to IsInHeader, appended or inserted
 * after the index from GetParentIndex. Each path then records an undo entry with a null original
 * value and raises ScrollToElement with the new block.
 */
using ReportTemplateDesigner.Interfaces;
using ReportTemplateDesigner.Managers;
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;

namespace ReportTemplateDesigner.ViewModel
{
    public class AddImageSectionPageViewModel : AddCommonSectionViewModel, IAddImageSectionPageViewModel
    {
        /// <summary>
        /// Resolved from AppManager at construction; used only to show a hint when the image total
        /// is zero.
        /// </summary>
        readonly IUiManager _uiManager;

        /// <summary>
        /// 筛选器列宽集合
        /// </summary>
        public IEnumerable<int> ColumnSizeList { get; }

        int _selectedColumnSize;
        /// <summary>
        /// 选中列宽
        /// </summary>
        public int SelectedColumnSize
        {
            get { return _selectedColumnSize; }
            set
            {
                if (_selectedColumnSize != value)
                {
                    _selectedColumnSize = value;
                    OnPropertyChanged(() => SelectedColumnSize);
                }
            }
        }

        ImageDisplayType _imageDisplayType;
        public ImageDisplayType ImageDisplayType
        {
            get
            {
                return _imageDisplayType;
            }
            set
            {
                if (_imageDisplayType != value)
                {
                    _imageDisplayType = value;
                    OnPropertyChanged(() => ImageDisplayType);
                    // Also notifies IsImageWithCommentTypeSelected, because that property is
                    // computed from this one and has no setter of its own.
                    OnPropertyChanged(() => IsImageWithCommentTypeSelected);
                }
            }
        }

        int _totalImageCount;
        /// <summary>
        /// 影像总数
        /// </summary>
        public int TotalImageCount
        {
            get { return _totalImageCount; }
            set
            {
                if (_totalImageCount != value)
                {
                    _totalImageCount = value;
                    OnPropertyChanged(() => TotalImageCount);
                }
            }
        }

        /// <summary>
        /// True only for ImageWithComment; bindings learn of changes through the ImageDisplayType
        /// setter.
        /// </summary>
        public bool IsImageWithCommentTypeSelected
        {
            get
            {
                return ImageDisplayType == ImageDisplayType.ImageWithComment;
            }
        }

        public event EventHandler<IElement> ScrollToElement;

        public AddImageSectionPageViewModel(ReportTemplateDocument reportTemplateDocument, bool? isHeaderEdit = null) : base(reportTemplateDocument, isHeaderEdit)
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            // The column choices 1 to 4 match the cases in both image sizing switches; the dialog
            // starts with two columns and four images.
            ColumnSizeList = new List<int>() { 1, 2, 3, 4 };
            SelectedColumnSize = 2;
            TotalImageCount = 4;
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            // ImageListOnly produces a single list element; every other display type takes the
            // table path, which needs a nonzero image total.
            if (ImageDisplayType == ImageDisplayType.ImageListOnly)
            {
                CreateImagesListOnly();
            }
            else
            {
                if (TotalImageCount == 0)
                {
                    // Shows the hint and returns before the base submit runs, so nothing is added
                    // to the document.
                    _uiManager.ShowHintMessage("EnterImageTotalCount");
                    return;
                }
                CreateImagesWithComment();
            }

            base.OnExecuteSubmitCommand(o);
        }

        /// <summary>
        /// Builds one InputImageList whose column count and per-image size come from the selected
        /// column size and the page size.
        /// </summary>
        void CreateImagesListOnly()
        {
            var imageList = ReportTemplateDocument.CreateElement<InputImageList>(ReportTemplateDocument);
            imageList.Column = SelectedColumnSize;

            //预设圖片寬高
            double width = 88;
            double height = 56;

            // Sizes are in millimetres. One column uses 88 by 56 on any page size, while two to
            // four columns shrink the image and use smaller values on B5; for example, three
            // columns on B5 give 45.29 by 28.9 mm. A value outside 1 to 4 keeps the 88 by 56
            // default.
            switch (SelectedColumnSize)
            {
                case 1:
                    width = 88;
                    height = 56;
                    break;
                case 2:
                    width = 84;
                    height = 53.5;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 69.17;
                        height = 44.11;
                    }
                    break;
                case 3:
                    width = 56.5;
                    height = 35.1;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 45.29;
                        height = 28.9;
                    }
                    break;
                case 4:
                    width = 42.3;
                    height = 26.1;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 33.68;
                        height = 21.49;
                    }
                    break;
                default:
                    break;
            }
            imageList.ImageWidth = UnitTransformHelper.ConvertMMToPt(width);
            imageList.ImageHeight = UnitTransformHelper.ConvertMMToPt(height);

            imageList.Tag = ElementTag.ReportImages;

            // A negative parent index means there is no anchor block, so the list is appended to
            // the end of the chosen region; otherwise it goes right after the anchor, so index 3
            // inserts at 4. IsInHeader selects the region: null is the body, true the header and
            // false the footer.
            int parentIndex = GetParentIndex.Invoke();
            if (parentIndex < 0)
            {
                if (!IsInHeader.HasValue)
                {
                    ReportTemplateDocument.AddBlock(imageList);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.AddHeaderBlock(imageList);
                }
                else
                {
                    ReportTemplateDocument.AddFooterBlock(imageList);
                }
            }
            else
            {
                if (!IsInHeader.HasValue)
                {
                    ReportTemplateDocument.InsertBlock(imageList, parentIndex +1);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.InsertHeaderBlock(imageList, parentIndex + 1);
                }
                else
                {
                    ReportTemplateDocument.InsertFooterBlock(imageList, parentIndex + 1);
                }
            }

            // Recorded after insertion so the snapshot holds the list's placed Index.
            AddUndo(null, CreateUndoReDoValue(imageList));
            ScrollToElement?.Invoke(this, imageList);
        }

        /// <summary>
        /// Lays the images out in a table that uses two rows for each row of images: an image row
        /// followed by its comment row.
        /// </summary>
        void CreateImagesWithComment()
        {
            //行数,最後一行圖片數
            int rowCount = TotalImageCount / SelectedColumnSize;
            // Example: 5 images in 2 columns give rowCount 2 and lastImageCount 1, so totalRow
            // rises to 3 and becomes 6 table rows after doubling.
            int totalRow = rowCount;
            int lastImageCount = TotalImageCount % SelectedColumnSize;

            if (lastImageCount > 0)
            {
                totalRow++;
            }

            //圖片放在每偶數行, 註解放在每基數行, 故行數要再乘2
            totalRow = totalRow * 2;
            //產生新的表格
            var table = GenerateLayoutTable(totalRow, SelectedColumnSize);

            //將圖片註解插入單一格子
            for (int i = 0; i < rowCount * 2; i++)
            {
                // Fills only the complete image rows. In the example, table rows 0 and 2 get
                // images and rows 1 and 3 get comments, across both columns.
                for (int j = 0; j < SelectedColumnSize; j++)
                {
                    var cell = table.GetCell(i, j);
                    //偶數行放圖片
                    if (i % 2 == 0)
                    {
                        AddImageToCell(cell);
                    }
                    else
                    {
                        AddImageCommentToCell(cell);
                    }
                }
            }
            //最後一行沒做完時
            for (int i = 0; i < lastImageCount; i++)
            {
                // For a partial last row, the leftover images fill the first lastImageCount
                // columns of row rowCount*2, with comments beneath. In the example, cells (4,0)
                // and (5,0) are filled and cells (4,1) and (5,1) stay empty.
                var cell1 = table.GetCell(rowCount * 2, i);
                AddImageToCell(cell1);
                var cell2 = table.GetCell(rowCount * 2 + 1, i);
                AddImageCommentToCell(cell2);
            }

            // Uses the same placement rules as CreateImagesListOnly: a negative index appends to
            // the region chosen by IsInHeader, otherwise the table is inserted after the anchor.
            int parentIndex = GetParentIndex.Invoke();
            if (parentIndex < 0)
            {
                if (!IsInHeader.HasValue)
                {
                    ReportTemplateDocument.AddBlock(table);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.AddHeaderBlock(table);
                }
                else
                {
                    ReportTemplateDocument.AddFooterBlock(table);
                }
            }
            else
            {
                if (!IsInHeader.HasValue)
                {
                    ReportTemplateDocument.InsertBlock(table, parentIndex + 1);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.InsertHeaderBlock(table, parentIndex + 1);
                }
                else
                {
                    ReportTemplateDocument.InsertFooterBlock(table, parentIndex + 1);
                }
            }

            AddUndo(null, CreateUndoReDoValue(table));
            ScrollToElement?.Invoke(this, table);
        }


        /// <summary>
        /// Adds a centred paragraph holding one InputImage to the cell, sized by column count and
        /// page size like the list path.
        /// </summary>
        void AddImageToCell(ICell cell)
        {
            var p = ReportTemplateDocument.CreateElement<Paragraph>(cell);
            p.HorizontalAlignment = HorizontalLayout.Center;
            var img = ReportTemplateDocument.CreateElement<InputImage>(p);
            //預設圖片寬高

            double width = 88;
            double height = 56;
            // For three and four columns the widths here (55 and 40.9 mm) are narrower than the
            // list path's 56.5 and 42.3 mm; the heights and B5 values are the same.
            switch (SelectedColumnSize)
            {
                case 1:
                    width = 88;
                    height = 56;
                    break;
                case 2:
                    width = 84;
                    height = 53.5;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 69.17;
                        height = 44.11;
                    }
                    break;
                case 3:
                    width = 55;
                    height = 35.1;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 45.29;
                        height = 28.9;
                    }
                    break;
                case 4:
                    width = 40.9;
                    height = 26.1;
                    if (ReportTemplateDocument.PageSize.Equals(RTPageSize.B5))
                    {
                        width = 33.68;
                        height = 21.49;
                    }
                    break;
                default:
                    break;
            }

            img.Width = UnitTransformHelper.ConvertMMToPt(width);
            img.Height = UnitTransformHelper.ConvertMMToPt(height);
            p.AddElement(img);
            cell.AddBlock(p);
        }

        /// <summary>
        /// Adds a centred paragraph of gray static text taken from the EnterImageCommentText
        /// translation key.
        /// </summary>
        void AddImageCommentToCell(ICell cell)
        {
            var p = ReportTemplateDocument.CreateElement<Paragraph>(cell);
            p.HorizontalAlignment = HorizontalLayout.Center;
            var st = ReportTemplateDocument.CreateElement<StaticText>(p);
            st.Text = TranslateHelper.Translate("EnterImageCommentText");
            st.FontColor = RTColor.Gray;
            p.AddElement(st);
            cell.AddBlock(p);
        }

    }
}
