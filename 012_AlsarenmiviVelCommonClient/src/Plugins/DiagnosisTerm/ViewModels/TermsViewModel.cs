using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.ViewModels
{
    /// <summary>
    /// The diagnosis terms to pick from: the chosen term template's categories.
    /// </summary>
    public abstract class TermsViewModel : ModalPageViewModel, ITermCarouselPageViewModel
    {
        /// <summary>The term template shown.</summary>
        public TermTemplateViewModel TermTemplate { get; } = new TermTemplateViewModel();

        /// <summary>
        /// Shows the categories of the term manager's chosen template and selects the first.
        /// </summary>
        public void Initialize()
        {
            TermTemplate.Categories.Clear();
            var template = AppManager.Instance.GetManager<IDiagnosisTermManager>()?.SelectedTemplate;
            if (template == null)
            {
                return;
            }
            foreach (var category in template.Categories)
            {
                TermTemplate.Categories.Add(new TermCategoryViewModel(category, TermTemplate));
            }
            TermTemplate.SelectedCategory = TermTemplate.Categories.Count > 0 ? TermTemplate.Categories[0] : null;
        }
    }
}
