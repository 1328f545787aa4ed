using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.ViewModels
{
    /// <summary>
    /// A category of a term template.
    /// </summary>
    public class TermCategoryViewModel : ViewModel
    {
        /// <summary>Shows the category within its template.</summary>
        public TermCategoryViewModel(TermCategory category, TermTemplateViewModel template)
        {
            Category = category;
            Template = template;
        }

        /// <summary>The category.</summary>
        public TermCategory Category { get; }

        /// <summary>The template it belongs to.</summary>
        public TermTemplateViewModel Template { get; }
    }
}
