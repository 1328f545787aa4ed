using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Queries over a template's elements.
    /// </summary>
    public static class ReportTemplateDocumentHelper
    {
        /// <summary>
        /// The elements of the template bound to a measurement.
        /// </summary>
        public static IEnumerable<IElement> GetTemplateMeasureElements(this ReportTemplateDocument document)
        {
            return document.GetAllElements().Where(e => e.MeasureTag != null);
        }
    }
}
