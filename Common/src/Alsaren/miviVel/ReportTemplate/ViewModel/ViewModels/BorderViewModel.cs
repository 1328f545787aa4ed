using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// One border of a cell or table: colour, style and thickness.
    /// </summary>
    public class BorderViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        private readonly RTBorder _border;

        /// <summary>
        /// Wraps the border.
        /// </summary>
        public BorderViewModel(RTBorder border)
        {
            _border = border;
        }

        /// <summary>
        /// The border colour.
        /// </summary>
        public RTColor BorderBrush
        {
            get => _border.Color;
            set
            {
                _border.Color = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The border style.
        /// </summary>
        public RTBorderStyle BorderStyle
        {
            get => _border.BorderStyle;
            set
            {
                _border.BorderStyle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The thickness in points.
        /// </summary>
        public float Thickness
        {
            get => _border.Thickness;
            set
            {
                _border.Thickness = value;
                OnPropertyChanged();
            }
        }
    }
}
