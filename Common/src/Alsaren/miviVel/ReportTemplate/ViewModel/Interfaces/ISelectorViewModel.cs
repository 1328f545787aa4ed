using System.Collections.Generic;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of a selector (check boxes or options).
    /// </summary>
    public interface ISelectorViewModel : IElementViewModel
    {
        /// <summary>
        /// The choices offered.
        /// </summary>
        List<string> Items { get; set; }

        /// <summary>
        /// Whether the display style can be chosen for this selector.
        /// </summary>
        bool ShowDisplayStyle { get; }
    }
}
