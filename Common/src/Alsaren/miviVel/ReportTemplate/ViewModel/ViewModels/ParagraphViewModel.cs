using System.Collections.ObjectModel;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a paragraph: its inline elements in order.
    /// </summary>
    public class ParagraphViewModel : ReportElementViewModel, IBlockViewModel
    {
        /// <summary>
        /// Wraps the paragraph and its elements.
        /// </summary>
        public ParagraphViewModel(Paragraph element, IElementViewModel parent) : base(element, parent)
        {
            Elements = new ObservableCollection<IElementViewModel>();
            foreach (var child in element.Elements)
            {
                var viewModel = ElementViewModelFactory.Create(child, this);
                if (viewModel != null)
                {
                    Elements.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// The paragraph.
        /// </summary>
        public Paragraph Paragraph => (Paragraph)Element;

        /// <summary>
        /// The view models of the inline elements.
        /// </summary>
        public ObservableCollection<IElementViewModel> Elements { get; }
    }
}
