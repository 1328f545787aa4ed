using System;
using Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm
{
    /// <summary>
    /// The term template chosen for a report's description and summary.
    /// </summary>
    public class DiagnosisTermManager : IDiagnosisTermManager
    {
        private TermTemplate _selectedTemplate;

        /// <inheritdoc />
        public event EventHandler SelectedTemplateChanged;

        /// <inheritdoc />
        public event EventHandler<TermSelectedArgs> SelectTermCompleted;

        /// <inheritdoc />
        public TermTemplate SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                _selectedTemplate = value;
                SelectedTemplateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public bool IsDescription { get; set; }

        /// <summary>
        /// Forgets the terms picked. The term picking pages, which would hold the picked terms and
        /// raise <see cref="SelectTermCompleted"/>, are not in this part, so none are held here.
        /// </summary>
        public void ClearSelectTermItems()
        {
        }
    }
}
