using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// Base of the element view models: wraps one element, and records each change made through
    /// it as an undo step on the element (or, for a cell, on its table).
    /// </summary>
    public abstract class ReportElementViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel, IElementViewModel
    {
        private bool _isSelected;

        /// <summary>
        /// Wraps the element.
        /// </summary>
        protected ReportElementViewModel(IElement element, IElementViewModel parent)
        {
            Element = element;
            Parent = parent;
        }

        /// <summary>
        /// The element shown.
        /// </summary>
        public IElement Element { get; protected set; }

        /// <inheritdoc />
        public IElementViewModel Parent { get; set; }

        /// <inheritdoc />
        public string Id => Element.Id;

        /// <inheritdoc />
        public int Index => Element.Index;

        /// <inheritdoc />
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public bool IsChanging { get; set; }

        /// <inheritdoc />
        public ElementTag Tag
        {
            get => Element.Tag;
            set => Change(() => Element.Tag = value);
        }

        /// <inheritdoc />
        public MeasureTag MeasureTag
        {
            get => Element.MeasureTag;
            set => Change(() => Element.MeasureTag = value);
        }

        /// <inheritdoc />
        public HorizontalLayout HorizontalAlignment
        {
            get => Element.HorizontalAlignment;
            set => Change(() => Element.HorizontalAlignment = value);
        }

        /// <summary>
        /// The element an undo step of this view model snapshots: the element itself.
        /// </summary>
        protected virtual IElement UndoTarget => Element;

        /// <inheritdoc />
        public IElement GetElement()
        {
            return Element;
        }

        /// <inheritdoc />
        public T GetParent<T>() where T : class, IElementViewModel
        {
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <inheritdoc />
        public virtual void Delete(bool? isHeader = null)
        {
            var operation = new UndoRedoOperation(
                new List<UndoRedoElement> { new UndoRedoElement(Element, Element.Index) }, null);
            ReportElementContainer.Remove(Element);
            UndoRedoManager.Instance.AddUndoStack(operation);
        }

        /// <summary>
        /// Applies a change to the element and raises PropertyChanged for the calling property;
        /// unless IsChanging, the change is one undo step holding snapshots of UndoTarget before
        /// and after.
        /// </summary>
        protected void Change(Action apply, [CallerMemberName] string propertyName = null)
        {
            var manager = UndoRedoManager.Instance;
            var target = UndoTarget;
            if (IsChanging || !manager.CanAddUndoRedo || target == null)
            {
                apply();
                OnPropertyChanged(propertyName);
                return;
            }
            var before = target.Clone();
            apply();
            RecordUpdate(before);
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Records one undo step from the given snapshot of UndoTarget to its present state.
        /// </summary>
        protected void RecordUpdate(IElement before)
        {
            var target = UndoTarget;
            UndoRedoManager.Instance.AddUndoStack(new UndoRedoOperation
            {
                OriginalValue = new List<UndoRedoElement> { new UndoRedoElement(before, target.Index) },
                NewValue = Snapshot(target),
                RefrenceElement = target,
                IsShown = true
            });
        }

        private static List<UndoRedoElement> Snapshot(IElement element)
        {
            return new List<UndoRedoElement> { new UndoRedoElement(element.Clone(), element.Index) };
        }
    }
}
