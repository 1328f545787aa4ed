/*
 * Adds a selectable formula to a calculator: subclasses fill the list through
 * InnerAvailableFormulas, while outside callers get the same list as an IReadableList. Setting
 * SelectedFormula to a listed name stores it and raises SelectedFormulaChanged; the selection
 * starts as null.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public abstract class MultiFormulaCal<T> : Calculator<T>
        where T : IMeasureItem
    {
        private NotificationList<string> _availableFormulas = new NotificationList<string>();

        private string _selectedFormula;

        protected MultiFormulaCal(T measureItem)
            : base(measureItem)
        {
        }

        public event EventHandler SelectedFormulaChanged;

        public IReadableList<string> AvailableFormulas
        {
            get { return _availableFormulas; }
        }

        protected NotificationList<string> InnerAvailableFormulas
        {
            get { return _availableFormulas; }
        }

        public string SelectedFormula
        {
            get { return _selectedFormula; }
            // The value is stored only when it is non-null and listed.
            set
            {
                // Choosing the current formula again still raises the event, and removing a
                // formula from the list does not clear the selection.
                if (value != null && AvailableFormulas.Contains(value))
                {
                    _selectedFormula = value;
                    OnSelectedFormulaChanged();
                }
            }
        }

        protected virtual void OnSelectedFormulaChanged()
        {
            var handler = SelectedFormulaChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
