/*
 * Holds one brush, style and thickness for an element's borders and passes every change to
 * UpdateBorders. UpdateBorders does nothing here and is left for derived classes to override. The
 * defaults are black, solid and 1, and InitializeBorders can replace them with values that
 * existing borders share. ThicknessList offers fixed thickness choices from 0.25 to 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class BorderElementSettingViewModel : ElementSettingViewModel
    {
        /// <summary>
        /// Thickness differences smaller than this count as equal, both in the setter and when
        /// comparing existing borders.
        /// </summary>
        const double Tolerance = 0.0001;

        private RTBorderStyle _borderStlye;
        private float _thickness;
        private RTColor _borderBrush;

        public RTColor BorderBrush
        {
            get => _borderBrush;
            set
            {
                if (!_borderBrush.Equals(value))
                {
                    _borderBrush = value;
                    // In all three setters, borders are updated before change notification is
                    // raised.
                    UpdateBorders();
                    OnPropertyChanged(()=> BorderBrush);
                }
            }
        }

        public RTBorderStyle BorderStyle
        {
            get => _borderStlye;
            set
            {
                if(_borderStlye != value)
                {
                    _borderStlye = value;
                    UpdateBorders();
                    OnPropertyChanged(() => BorderStyle);
                }
            }
        }

        public float Thickness
        {
            get => _thickness;
            set
            {
                if (Math.Abs(_thickness - value) > Tolerance)
                {
                    _thickness = value;
                    UpdateBorders();
                    OnPropertyChanged(() => Thickness);
                }
            }
        }

        public IEnumerable<float> ThicknessList { get; }

        public BorderElementSettingViewModel(IElementViewModel cellViewModel) : base(cellViewModel)
        {
            _borderBrush = RTColor.Black;
            ThicknessList = new List<float> { 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2.25f, 3f, 4.5f, 6f };

            _thickness = 1f;//默认情况下为1个像素宽度
            _borderStlye = RTBorderStyle.solid;//默认情况下所有cell显示边框
        }

        /// <summary>
        /// Writes the fields directly, so it neither calls UpdateBorders nor raises notifications.
        /// Null borders and borders with style none are skipped. Each value is taken from the first
        /// remaining border only if all the others match it; otherwise the default stays. An empty
        /// or all-none list changes nothing.
        /// </summary>
        protected void InitializeBorders(List<BorderViewModel> borderViewModels)
        {
            var borders = borderViewModels.Where(b => b != null && b.BorderStyle != RTBorderStyle.none).ToList();
            if (borders.Any())
            {
                var borderBrush = borders[0].BorderBrush;
                var borderStyle = borders[0].BorderStyle;
                var thinkness = borders[0].Thickness;

                if (borders.All(b => b.BorderBrush.Equals(borderBrush)))
                {
                    _borderBrush = borderBrush;
                }

                if (borders.All(b => b.BorderStyle == borderStyle))
                {
                    _borderStlye = borderStyle;
                }

                if (borders.All(b => Math.Abs(thinkness - b.Thickness) <= Tolerance))
                {
                    _thickness = thinkness;
                }
            }
        }

        protected virtual void UpdateBorders()
        {
        }
    }
}
