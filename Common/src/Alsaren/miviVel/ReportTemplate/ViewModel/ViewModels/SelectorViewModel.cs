/*
 * Gives single and multiple selectors one shared choice list and one completeness check, choosing
 * between the two selector interfaces the element may implement.
 */
using System.Collections.Generic;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// Base of the selector view models: the choices of a single or multiple selector.
    /// </summary>
    public abstract class SelectorViewModel : TextViewModel, ISelectorViewModel, IInputElementViewModel
    {
        /// <summary>
        /// Wraps the selector.
        /// </summary>
        protected SelectorViewModel(TextElement element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <inheritdoc />
        public List<string> Items
        {
            // Any element that does not implement ISingleSelected is cast to IMultiSelected, so
            // the element must implement one of the two.
            get => Element is ISingleSelected single ? single.Items : ((IMultiSelected)Element).Items;
            // The whole list is replaced inside a single Change call, so one assignment is one
            // undo step.
            set => Change(() =>
            {
                if (Element is ISingleSelected single)
                {
                    single.Items = value;
                }
                else
                {
                    ((IMultiSelected)Element).Items = value;
                }
            });
        }

        /// <inheritdoc />
        public virtual bool ShowDisplayStyle => false;

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            // A selector counts as set up once either a data tag or a measurement tag is chosen.
            return Tag != null || MeasureTag != null;
        }
    }
}
