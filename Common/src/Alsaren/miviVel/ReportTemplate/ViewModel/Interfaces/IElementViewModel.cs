using System.ComponentModel;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of one template element.
    /// </summary>
    public interface IElementViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The view model holding this one, or null for a top-level block.
        /// </summary>
        IElementViewModel Parent { get; set; }

        /// <summary>
        /// The element's id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The element's index in its parent.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Whether the element is the selected one.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// While true, changes are not recorded for undo.
        /// </summary>
        bool IsChanging { get; set; }

        /// <summary>
        /// The data the element is bound to.
        /// </summary>
        ElementTag Tag { get; set; }

        /// <summary>
        /// The measurement the element is bound to.
        /// </summary>
        MeasureTag MeasureTag { get; set; }

        /// <summary>
        /// The element's horizontal alignment.
        /// </summary>
        HorizontalLayout HorizontalAlignment { get; set; }

        /// <summary>
        /// The element shown.
        /// </summary>
        IElement GetElement();

        /// <summary>
        /// The nearest ancestor view model of type T, or null.
        /// </summary>
        T GetParent<T>() where T : class, IElementViewModel;

        /// <summary>
        /// Removes the element from the template (an undoable step).
        /// </summary>
        void Delete(bool? isHeader = null);
    }
}
