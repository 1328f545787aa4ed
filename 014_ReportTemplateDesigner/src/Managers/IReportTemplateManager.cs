using System;
using System.Collections.Generic;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client;
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.Managers
{
    /// <summary>
    /// Lists, saves and deletes the report templates.
    /// </summary>
    public interface IReportTemplateManager : IClientManager
    {
        /// <summary>
        /// The report templates, default ones first.
        /// </summary>
        IReadOnlyList<ReportTemplateDocument> ReportTemplates { get; }

        /// <summary>
        /// Saves a template, replacing the one of the same name.
        /// </summary>
        void SaveReportTemplate(ReportTemplateDocument reportTemplateDocument);

        /// <summary>
        /// Deletes a custom template.
        /// </summary>
        void DeleteReportTemplate(ReportTemplateDocument reportTemplateDocument);

        /// <summary>
        /// Raised after a template is saved.
        /// </summary>
        event EventHandler<ReportTemplateDocument> CurrentTemplateChanged;

        /// <summary>
        /// Raised when templates are added to or removed from the list.
        /// </summary>
        event EventHandler<CollectionChangedArgs<ReportTemplateDocument>> ReportTemplateCollectionChanged;
    }
}
