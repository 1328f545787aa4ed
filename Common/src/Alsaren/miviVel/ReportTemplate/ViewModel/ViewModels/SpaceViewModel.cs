using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of blank space between inline elements.
    /// </summary>
    public class SpaceViewModel : ReportElementViewModel
    {
        /// <summary>
        /// Wraps the space.
        /// </summary>
        public SpaceViewModel(Space element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The width in points.
        /// </summary>
        public double SpaceWidth
        {
            get => ((Space)Element).SpaceWidth;
            set => Change(() => ((Space)Element).SpaceWidth = value);
        }
    }
}
