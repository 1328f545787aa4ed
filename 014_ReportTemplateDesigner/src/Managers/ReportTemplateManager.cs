using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client;
using Alsaren.miviVel.Report.Models;


namespace ReportTemplateDesigner.Managers
{
    /// <summary>
    /// Define the methods used to handle report templates, such as saving the report templates to the database
    /// </summary>
    internal class ReportTemplateManager : ClientManager, IReportTemplateManager
    {
        private readonly NotificationList<ReportTemplateDocument> _reportTemplates;

        private readonly ReportTemplateStorage _reportTemplateStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTemplateManager"/> class.
        /// </summary>
        public ReportTemplateManager(ReportTemplateStorage reportTemplateStorage)
        {
            _reportTemplateStorage = reportTemplateStorage;
            _reportTemplates =
                new NotificationList<ReportTemplateDocument>(OnReportTemplatesCollectionChanged);

            LoadAllTemplates();
        }

        /// <summary>
        /// Saves the report template.
        /// </summary>
        /// <param name="reportTemplateDocument">The report template document.</param>
        public void SaveReportTemplate(ReportTemplateDocument reportTemplateDocument)
        {
            // A document whose Id is already stored gets a new Guid, so saving never overwrites by
            // id.
            reportTemplateDocument.UpdateTime = DateTime.Now;
            if (_reportTemplates.FirstOrDefault(t => t.Id == reportTemplateDocument.Id) != null)
                reportTemplateDocument.Id = Guid.NewGuid().ToString();

            // A name match makes this save replace that template under its existing Id.
            var template = _reportTemplates.FirstOrDefault(t => t.Name == reportTemplateDocument.Name);
            if (template != null)
                reportTemplateDocument.Id = template.Id;

            // The list holds a copy of what was saved, so the document the designer goes on
            // editing (and later renames) is never the listed one.
            var saved = reportTemplateDocument.Clone();
            // The list entry is replaced too, so the list and storage hold the same document.
            if (template == null)
                _reportTemplates.Add(saved);
            else
                _reportTemplates[_reportTemplates.IndexOf(template)] = saved;

            // Storage is written whether the template was added or replaced.
            _reportTemplateStorage.Store(saved);

            CurrentTemplateChanged?.Invoke(this, saved);
        }

        /// <summary>
        /// An event occurs when the current template is changed
        /// </summary>
        public event EventHandler<ReportTemplateDocument> CurrentTemplateChanged;

        #region IReportTemplateManager Members

        /// <summary>
        /// The report templates.
        /// </summary>
        public IReadOnlyList<ReportTemplateDocument> ReportTemplates => _reportTemplates.ToList();

        /// <summary>
        /// Delete a report template
        /// </summary>
        /// <param name="reportTemplateDocument">The report template document.</param>
        public void DeleteReportTemplate(ReportTemplateDocument reportTemplateDocument)
        {
            // Deletion matches by Id; an unknown Id changes neither memory nor storage.
            var template = _reportTemplates.FirstOrDefault(t => t.Id == reportTemplateDocument.Id);
            if (template != null)
            {
                _reportTemplates.Remove(template);
                _reportTemplateStorage.Delete(template);
            }
        }

        /// <summary>
        /// An event occurs when the report templates change.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<ReportTemplateDocument>> ReportTemplateCollectionChanged;

        #endregion

        #region Private Method

        private void OnReportTemplatesCollectionChanged(object sender,
            CollectionChangedArgs<ReportTemplateDocument> args)
        {
            ReportTemplateCollectionChanged?.Invoke(this, args);
        }

        private void LoadAllTemplates()
        {
            // Loads storage only into an empty list, so nothing is added twice.
            if (_reportTemplates.Any())
                return;

            var reportTemplates = _reportTemplateStorage.GetAll<ReportTemplateDocument>();
            _reportTemplates.AddRange(reportTemplates);
        }

        #endregion
    }
}
