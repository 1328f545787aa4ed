using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Lookups over a whole template.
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
