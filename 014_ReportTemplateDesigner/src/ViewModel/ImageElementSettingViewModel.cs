/*
 * Lets the user set an image element's width and height in millimetres while the element itself
 * stores points. The constructor reads the page's client width and height, removes header and
 * footer heights from the height limit when they are set, and converts the element's current size
 * to millimetres. Each setter ignores values of zero or less, ignores changes within a small
 * tolerance, converts the value to points and, when it would not fit the page, shows a hint and
 * keeps the old size. An accepted value updates both the millimetre field and the element's point
 * size, then raises change notification.
 */
using ReportTemplateDesigner.Managers;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;
using System;
using System.Linq.Expressions;

namespace ReportTemplateDesigner.ViewModel
{
    public class ImageElementSettingViewModel : ElementSettingViewModel
    {
        #region Fields

        /// <summary>
        /// In millimetres; a new size that differs by no more than this from the current one is
        /// treated as unchanged, which avoids updates caused by rounding in the unit conversion.
        /// </summary>
        private const double Tolerance = 0.0001;
        private readonly IImageViewModel _imageViewModel;
        /// <summary>
        /// These limits are compared with point values in the setters, so they are taken in the
        /// same unit as the converted sizes.
        /// </summary>
        private readonly double _pageClientWidth;
        private readonly double _pageClientHeight;
        private readonly IUiManager _uiManager;
        private double _width;
        private double _height;

        #endregion

        #region Properties

        public double Width
        {
            get => _width;
            set
            {
                // A non-positive width is dropped silently, with no hint and no notification.
                if (value <= 0)
                {
                    return;
                }

                if (Math.Abs(_width - value) > Tolerance)
                {
                    var pt = UnitTransformHelper.ConvertMMToPt(value);
                    // A width larger than the page's client width is rejected with a hint; the old
                    // width stays and no notification is raised.
                    if (pt > _pageClientWidth)
                    {
                        _uiManager.ShowHintMessage("MaxImageWidthHintMsg");
                        return;
                    }

                    _width = value;
                    _imageViewModel.Width = pt;
                    OnPropertyChanged(() => Width);
                }
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                if (value <= 0)
                {
                    return;
                }

                // Same checks as Width, but against the client height left after header and
                // footer.
                if (Math.Abs(_height - value) > Tolerance)
                {
                    var pt = UnitTransformHelper.ConvertMMToPt(value);
                    if (pt > _pageClientHeight)
                    {
                        _uiManager.ShowHintMessage("MaxImageHeightHintMsg");
                        return;
                    }

                    _height = value;
                    _imageViewModel.Height = UnitTransformHelper.ConvertMMToPt(_height);
                    OnPropertyChanged(() => Height);
                }
            }
        }

        #endregion

        #region Constructor

        public ImageElementSettingViewModel(IImageViewModel imageViewModel) : base(imageViewModel)
        {
            _imageViewModel = imageViewModel;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            var document = _imageViewModel.GetElement().GetReportTemplateDocument();
            _pageClientWidth = document.GetPageClientWidth();
            _pageClientHeight = document.GetPageClientHeight();

            // 刨除页头页脚高度
            if (document.HeaderHeight.HasValue)
            {
                _pageClientHeight -= document.HeaderHeight.Value;
            }

            if (document.FooterHeight.HasValue)
            {
                _pageClientHeight -= document.FooterHeight.Value;
            }

            // The millimetre fields start from the element's current point size, so the first
            // setter comparison is against the real size.
            _width = UnitTransformHelper.ConvertPtTomm(_imageViewModel.Width);
            _height = UnitTransformHelper.ConvertPtTomm(_imageViewModel.Height);
        }

        #endregion
    }
}
