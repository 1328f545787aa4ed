using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Finds the measurement data a measure tag stands for.
    /// </summary>
    public static class MeasureTagExtensions
    {
        /// <summary>
        /// The results of the tag's mode, type, method (none matches ""), output, calculation and
        /// unit.
        /// </summary>
        public static IEnumerable<MeasureXmlData> Match(this MeasureTag tag, IEnumerable<MeasureXmlData> datas)
        {
            return datas.Where(x => x.ModeId == tag.Mode && x.TypeId == tag.BaseType
                && x.MethodId == (tag.Method ?? "") && x.OutputDescriptionKey == tag.Output
                && x.CalculationId == (tag.CalculationId ?? "") && x.UnitId == tag.Unit);
        }
    }
}
