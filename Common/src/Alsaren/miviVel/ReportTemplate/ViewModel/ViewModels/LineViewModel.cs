using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a horizontal line.
    /// </summary>
    public class LineViewModel : ReportElementViewModel
    {
        /// <summary>
        /// Wraps the line.
        /// </summary>
        public LineViewModel(Line element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The length in points.
        /// </summary>
        public double Width
        {
            get => ((Line)Element).Width;
            set => Change(() => ((Line)Element).Width = value);
        }

        /// <summary>
        /// The stroke thickness in points.
        /// </summary>
        public double Thickness
        {
            get => ((Line)Element).Thickness;
            set => Change(() => ((Line)Element).Thickness = value);
        }

        /// <summary>
        /// The stroke colour.
        /// </summary>
        public RTColor Stroke
        {
            get => ((Line)Element).Stroke;
            set => Change(() => ((Line)Element).Stroke = value);
        }

        /// <summary>
        /// The stroke style.
        /// </summary>
        public RTBorderStyle BorderStyle
        {
            get => ((Line)Element).BorderStyle;
            set => Change(() => ((Line)Element).BorderStyle = value);
        }
    }
}
