using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a page number field.
    /// </summary>
    public class PageNumberElementViewModel : TextViewModel
    {
        /// <summary>
        /// Wraps the page number.
        /// </summary>
        public PageNumberElementViewModel(PageNumberElement element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// Which number is written.
        /// </summary>
        public PageNumberStyle PageNumberStyle
        {
            get => ((PageNumberElement)Element).PageNumberStyle;
            set => Change(() => ((PageNumberElement)Element).PageNumberStyle = value);
        }
    }
}
