using System.Collections.Generic;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Keeps the parent links and positions of a container's children.
    /// </summary>
    internal static class ReportTemplateBody
    {
        /// <summary>
        /// Sets each element's position to its index in the list.
        /// </summary>
        internal static void Reindex<T>(IList<T> elements) where T : IReportElement
        {
            for (var i = 0; i < elements.Count; i++)
            {
                if (elements[i] is ReportElement element)
                {
                    element.Index = i;
                }
            }
        }

        /// <summary>
        /// Makes the parent hold every element of the list, as after reading a template.
        /// </summary>
        internal static void Adopt<T>(IReportElement parent, IList<T> elements) where T : IReportElement
        {
            foreach (var element in elements)
            {
                element.Parent = parent;
            }

            Reindex(elements);
        }
    }
}
