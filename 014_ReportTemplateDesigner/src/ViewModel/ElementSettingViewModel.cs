/*
 * Provides the base settings view model for a report element: it holds the element's view model
 * and the shared undo/redo manager. Derived settings view models use its helpers to capture an
 * element's state before an edit, building an undo/redo entry that keeps a cloned snapshot of the
 * element as the original value, together with a reference to the live element. The same class is
 * also used directly for element kinds that need no extra settings.
 */
using ReportTemplateDesigner.Interfaces;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ReportTemplateDesigner.ViewModel
{
    public class ElementSettingViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel, IElementSettingViewModel, IViewModel
    {
        #region Fileds

        /// <summary>
        /// The UndoRedoManagerInstance.
        /// </summary>
        protected readonly UndoRedoManager _undoredoManager;

        #endregion

        #region Properties

        public IElementViewModel ElementViewModel { get; }

        #endregion

        #region Constructor

        public ElementSettingViewModel(IElementViewModel elementViewModel)
        {
            // The instance comes from UndoRedoManager.Instance, so every settings view model
            // records into the same undo/redo history.
            _undoredoManager = UndoRedoManager.Instance;
            ElementViewModel = elementViewModel;
        }

        #endregion

        #region Protects

        /// <summary>
        /// Create UndoRedoElement List by IElement.
        /// </summary>
        /// <param name="element">The IElement object.</param>
        /// <returns>The UndoRedoElements</returns>
        protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement>
            {
                new UndoRedoElement(element, element.Index)
            };
        }

        /// <summary>
        /// Create update element undo redo .
        /// </summary>
        /// <param name="element">the element.</param>
        /// <returns>The UndoRedoOperation</returns>
        protected UndoRedoOperation CreateUpdateElementUndoRedo(IElement element)
        {
            // The original value is taken from a clone, while RefrenceElement points to the live
            // element that later edits change.
            return new UndoRedoOperation
            {
                OriginalValue = CreateUndoReDoValue(element.Clone()),
                RefrenceElement = element
            };
        }

        #endregion
    }
}
