using System;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of fixed text.
    /// </summary>
    public class StaticTextViewModel : TextViewModel
    {
        /// <summary>
        /// Wraps the text.
        /// </summary>
        public StaticTextViewModel(StaticText element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The text; each edit is an undo step while IsNeedUndo.
        /// </summary>
        public string Text
        {
            get => ((StaticText)Element).Text;
            set
            {
                if (Text == value)
                {
                    return;
                }
                if (IsNeedUndo)
                {
                    Change(() => ((StaticText)Element).Text = value);
                }
                else
                {
                    ((StaticText)Element).Text = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Whether text edits are recorded for undo (the view turns it off while it takes back
        /// input that does not fit).
        /// </summary>
        public bool IsNeedUndo { get; set; } = true;

        /// <summary>
        /// The text selected in the view (what cut and copy take).
        /// </summary>
        public string SelectionText { get; set; }

        /// <summary>
        /// Asks the view to remove the selected text (cut).
        /// </summary>
        public event EventHandler RemoveSelectedText;

        /// <summary>
        /// Asks the view to insert text (paste); the text is the sender.
        /// </summary>
        public event EventHandler InsertCopyText;

        /// <summary>
        /// Drops the undo step of the last text edit.
        /// </summary>
        public void RemoveUndo()
        {
            UndoRedoManager.Instance.RemoveLastUndo();
        }

        /// <summary>
        /// Removes the selected text.
        /// </summary>
        public void CutSelectedText()
        {
            RemoveSelectedText?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts the text at the caret, replacing the selection.
        /// </summary>
        public void PasteText(string text)
        {
            InsertCopyText?.Invoke(text, EventArgs.Empty);
        }
    }
}
