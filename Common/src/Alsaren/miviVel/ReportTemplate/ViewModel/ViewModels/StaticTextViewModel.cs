using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of fixed text.
    /// </summary>
    public class StaticTextViewModel : TextViewModel
    {
        /// <summary>
        /// Wraps the text.
        /// </summary>
        public StaticTextViewModel(StaticText element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The text.
        /// </summary>
        public string Text
        {
            get => ((StaticText)Element).Text;
            set
            {
                if (Text != value)
                {
                    Change(() => ((StaticText)Element).Text = value);
                }
            }
        }
    }
}
