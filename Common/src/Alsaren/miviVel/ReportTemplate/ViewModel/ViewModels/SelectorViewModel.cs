using System.Collections.Generic;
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
            get
            {
                switch (Element)
                {
                    case SingleSelected single:
                        return single.Items;
                    case MultiSelected multi:
                        return multi.Items;
                    default:
                        return ((MultiSelectedVertical)Element).Items;
                }
            }
            set => Change(() =>
            {
                switch (Element)
                {
                    case SingleSelected single:
                        single.Items = value;
                        break;
                    case MultiSelected multi:
                        multi.Items = value;
                        break;
                    default:
                        ((MultiSelectedVertical)Element).Items = value;
                        break;
                }
            });
        }

        /// <inheritdoc />
        public virtual bool ShowDisplayStyle => false;

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            return Tag != null || MeasureTag != null;
        }
    }
}
