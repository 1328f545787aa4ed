/*
 * Lets a settings panel edit an image-list element's column count and image size. The panel holds
 * width and height in its own units and writes values converted by
 * UnitTransformHelper.ConvertMMToPt to the wrapped InputImageListViewModel. The constructor
 * computes the usable page width and height once from the report document. The width and height
 * setters reject sizes that would not fit and show a hint message instead. When the model raises
 * OnColumnChanged, preset sizes for the new column count go through those same setters, so the
 * presets face the same fit checks.
 */
using System;
using ReportTemplateDesigner.Managers;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;

namespace ReportTemplateDesigner.ViewModel
{
    public class InputImageListSettingViewModel : ElementSettingViewModel
    {
        /// <summary>
        /// Smallest change in a size that counts as a new value; smaller differences are ignored so
        /// float noise neither raises change notifications nor rewrites the model.
        /// </summary>
        private const Double Tolerance = 0.0001;
        /// <summary>
        /// Usable page width and height, computed once in the constructor in the same converted
        /// units the model stores; the size setters compare against them.
        /// </summary>
        private readonly double _pageClientWidth;
        private readonly double _pageClientHeight;
        private readonly IUiManager _uiManager;
        private readonly InputImageListViewModel _inputImageListViewModel;
        private double _imageWidth;
        private double _imageHeight;
        /// <summary>
        /// Column count stored on the model; values outside 1 to 4 are dropped without notice, and
        /// writing the current value raises nothing.
        /// </summary>
        public int Column
        {
            get
            {
                return _inputImageListViewModel.Column;
            }
            set
            {
                if (value < 1 || value > 4)
                {
                    return;
                }

                if (_inputImageListViewModel.Column != value)
                {
                    _inputImageListViewModel.Column = value;
                    OnPropertyChanged(() => Column);
                }
            }
        }

        public double ImageWidth
        {
            get
            {
                return _imageWidth;
            }

            set
            {
                if (Math.Abs(_imageWidth - value) > Tolerance)
                {
                    var newImageWidth = UnitTransformHelper.ConvertMMToPt(value);

                    // The width must fit Column times across the page: with Column 3 and a
                    // converted width of 200.4, floor gives 200 and 200 * 3 = 600, which is
                    // rejected when the floored page width is 600 or less.
                    if (Math.Floor(newImageWidth) * Column >= Math.Floor(this._pageClientWidth))
                    {
                        this._uiManager.ShowHintMessage("MaxImageWidthHintMsg");
                        return;
                    }

                    // The entered value is kept unconverted for display, while the model receives
                    // the converted width.
                    this._imageWidth = value;

                    this._inputImageListViewModel.ImageWidth = newImageWidth;
                    OnPropertyChanged(() => ImageWidth);
                }
            }
        }

        public double ImageHeight
        {
            get
            {
                return this._imageHeight;
            }

            set
            {
                if (Math.Abs(this._imageHeight - value) > Tolerance)
                {
                    var floor = Math.Floor(UnitTransformHelper.ConvertMMToPt(value));

                    // Height is checked for one image against the usable page height, without
                    // regard to the column count.
                    if (floor >= Math.Floor(this._pageClientHeight))
                    {
                        this._uiManager.ShowHintMessage("MaxImageHeightHintMsg");
                        return;
                    }

                    this._imageHeight = value;

                    this._inputImageListViewModel.ImageHeight = UnitTransformHelper.ConvertMMToPt(this._imageHeight);
                    OnPropertyChanged(() => this.ImageHeight);
                }
            }
        }

        public InputImageListSettingViewModel(InputImageListViewModel inputImageListViewModel)
            : base(inputImageListViewModel)
        {           
            this._uiManager = AppManager.Instance.GetManager<IUiManager>();
            var reportTemplateDocument = inputImageListViewModel.Element.GetReportTemplateDocument();
            // Fixed amounts are taken off the page client size, and the height also loses the
            // header and footer heights when these are set.
            this._pageClientWidth = reportTemplateDocument.GetPageClientWidth() - (7 + 2);
            this._pageClientHeight = reportTemplateDocument.GetPageClientHeight() - (6 + 7 + 2);
            if (reportTemplateDocument.HeaderHeight != null)
            {
                this._pageClientHeight -= reportTemplateDocument.HeaderHeight.Value;
            }
            if (reportTemplateDocument.FooterHeight != null)
            {
                this._pageClientHeight -= reportTemplateDocument.FooterHeight.Value;
            }
            // The model's column change drives UpdateImageSize through this handler.
            inputImageListViewModel.OnColumnChanged += UpdateSize_OnColumnChanged;

            this._inputImageListViewModel = inputImageListViewModel;
            // Initial sizes are read back from the model with the reverse conversion, so the panel
            // starts in its display units.
            _imageHeight = UnitTransformHelper.ConvertPtTomm(inputImageListViewModel.ImageHeight);
            _imageWidth = UnitTransformHelper.ConvertPtTomm(inputImageListViewModel.ImageWidth);
        }

        /// <summary>
        /// IsChanging stays true for the whole preset update, covering both the width and the
        /// height writes, and is cleared afterwards.
        /// </summary>
        private void UpdateSize_OnColumnChanged(object sender, EventArgs e)
        {
            this._inputImageListViewModel.IsChanging = true;
            this.UpdateImageSize();
            this._inputImageListViewModel.IsChanging = false;
        }

        /// <summary>
        /// Applies fixed width and height presets for the current Column, width before height, each
        /// through its setter, so a preset that does not fit is dropped with a hint instead of
        /// applied; any other column value leaves the sizes as they are.
        /// </summary>
        private void UpdateImageSize()
        {
            switch (this.Column)
            {
                case 1:
                    this.ImageWidth = 88;
                    this.ImageHeight = 53.7;
                    break;
                case 2:
                    this.ImageWidth = 83;
                    this.ImageHeight = 53;
                    break;
                case 3:
                    this.ImageWidth = 55.6;
                    this.ImageHeight = 35.1;
                    break;
                case 4:
                    this.ImageWidth = 41.5;
                    this.ImageHeight = 26.1;
                    break;
                default:
                    return;
            }
        }
    }
}
