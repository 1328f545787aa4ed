using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of an atlas: pages of exam images in rows and columns.
    /// </summary>
    public class AtlasViewModel : ReportElementViewModel, IBlockViewModel
    {
        /// <summary>
        /// Wraps the atlas.
        /// </summary>
        public AtlasViewModel(AtlasElement element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// Images per row.
        /// </summary>
        public int Column
        {
            get => ((AtlasElement)Element).Column;
            set => Change(() => ((AtlasElement)Element).Column = value);
        }

        /// <summary>
        /// Rows per page.
        /// </summary>
        public int Row
        {
            get => ((AtlasElement)Element).Row;
            set => Change(() => ((AtlasElement)Element).Row = value);
        }
    }
}
