/*
 * Edits a line element's width in a settings panel and keeps the shown value in step with the
 * wrapped LineViewModel in both directions. Width writes reach the model through
 * UnitTransformHelper.ConvertMMToPt. Width changes reported by the model are read back with the
 * reverse conversion. DoDispose removes that subscription.
 */
using System;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;
using System.Collections.Generic;

namespace ReportTemplateDesigner.ViewModel
{
    internal class LineElementSettingViewModel : ElementSettingViewModel
    {
        private const Double Tolerance = 0.0001;
        private readonly LineViewModel _lineViewModel;
        private double _width;
        /// <summary>
        /// Page width minus left and right padding, taken once at construction; Width values above
        /// it are ignored before the tolerance check.
        /// </summary>
        private readonly double _pageClientWidth;

        public double Width
        {
            get
            {
                return _width;
            }

            set
            {
                if (value > _pageClientWidth)
                {
                    return;
                }

                if (Math.Abs(_width - value) > Tolerance)
                {
                    _width = value;
                    _lineViewModel.Width = UnitTransformHelper.ConvertMMToPt(_width);
                    OnPropertyChanged(() => Width);
                }
            }
        }

        /// <summary>
        /// Fixed choices offered for line thickness.
        /// </summary>
        public IEnumerable<double> ThicknessList { get; }

        public LineElementSettingViewModel(LineViewModel lineViewModel)
            : base(lineViewModel)
        {
            var reportTemplateDocument = lineViewModel.Element.GetReportTemplateDocument();
            _pageClientWidth = reportTemplateDocument.PageSize.Width - reportTemplateDocument.PagePadding.Left - reportTemplateDocument.PagePadding.Right;
            _lineViewModel = lineViewModel;
            _width = UnitTransformHelper.ConvertPtTomm(lineViewModel.Width);
            ThicknessList = new List<double>() { 0.25, 0.5, 0.75, 1.0, 1.5, 2.25, 3.0, 4.5, 6.0 };
            _lineViewModel.PropertyChanged += OnLiveViewModelPropertyChanged;
        }
        /// <summary>
        /// Only the Width property is mirrored from the model; other property changes are passed
        /// over.
        /// </summary>
        private void OnLiveViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                _width = UnitTransformHelper.ConvertPtTomm(_lineViewModel.Width);
                OnPropertyChanged(() => Width);
            }
        }
        protected override void DoDispose()
        {
            base.DoDispose();
            // Unsubscribing is needed because the model's event keeps a reference to this
            // view-model while the handler is attached.
            _lineViewModel.PropertyChanged -= OnLiveViewModelPropertyChanged;
        }
    }
}
