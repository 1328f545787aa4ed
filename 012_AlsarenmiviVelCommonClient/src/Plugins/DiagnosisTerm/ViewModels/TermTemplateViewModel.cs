/*
 * Holds a term template's categories and tracks the selected one. TermsViewModel.Initialize fills
 * Categories and then selects the first entry, or null when the list is empty.
 */
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.ViewModels
{
    /// <summary>
    /// A term template's categories and the one selected.
    /// </summary>
    public class TermTemplateViewModel : ViewModel
    {
        private TermCategoryViewModel _selectedCategory;

        /// <summary>The categories.</summary>
        public ObservableCollection<TermCategoryViewModel> Categories { get; } = new ObservableCollection<TermCategoryViewModel>();

        /// <summary>The category shown.</summary>
        public TermCategoryViewModel SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // There is no equality or membership check. Assigning the same category, null, or
                // a category outside Categories still stores it and raises the notification.
                _selectedCategory = value;
                OnPropertyChanged(() => SelectedCategory);
            }
        }
    }
}
