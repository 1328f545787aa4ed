using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// One report: its template and the values of its tags and measurements.
    /// </summary>
    public class ReportInfo
    {
        /// <summary>
        /// An empty report with no template.
        /// </summary>
        public ReportInfo()
        {
            Id = Guid.NewGuid().ToString();
            ElementValues = new Dictionary<ElementTag, IElementValue>();
            MeasureElementValues = new Dictionary<string, Dictionary<MeasureTag, IElementValue>>
            {
                { string.Empty, new Dictionary<MeasureTag, IElementValue>() }
            };
        }

        /// <summary>
        /// Unique id of the report.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The template the report is laid out by.
        /// </summary>
        public IReportTemplateDocument Template { get; set; }

        /// <summary>
        /// Codes of the custom tags chosen for the report.
        /// </summary>
        public List<string> CustomTagList { get; set; } = new List<string>();

        /// <summary>
        /// The values by tag.
        /// </summary>
        public Dictionary<ElementTag, IElementValue> ElementValues { get; set; }

        /// <summary>
        /// Measured values by fetus tag (the empty string when there is one fetus), then by
        /// measurement.
        /// </summary>
        public Dictionary<string, Dictionary<MeasureTag, IElementValue>> MeasureElementValues { get; set; }

        /// <summary>
        /// The quality control state of the report (0 when it has not been checked).
        /// </summary>
        public int QualifiedState { get; set; }

        /// <summary>
        /// The organs the report's AI diagnosis covers (0 when none).
        /// </summary>
        public EnumOrgansMirror EnumOrgansMirror { get; set; }

        /// <summary>
        /// A copy with its own template copy and its own value maps (the values are shared).
        /// </summary>
        public ReportInfo Clone()
        {
            return new ReportInfo
            {
                Id = Id,
                QualifiedState = QualifiedState,
                EnumOrgansMirror = EnumOrgansMirror,
                Template = Template?.Clone(),
                CustomTagList = new List<string>(CustomTagList),
                ElementValues = new Dictionary<ElementTag, IElementValue>(ElementValues),
                MeasureElementValues = MeasureElementValues.ToDictionary(x => x.Key, x => new Dictionary<MeasureTag, IElementValue>(x.Value))
            };
        }

        /// <summary>
        /// Gives every measurement of the template a sample value, "0.00" and its unit, passed
        /// through the selector, as a preview of the template does.
        /// </summary>
        public void SimuMeasureTagValues(Func<string, string> selector)
        {
            foreach (var element in ((ReportTemplateDocument)Template).GetTemplateMeasureElements())
            {
                var fetusTag = element.GetFetusTag();
                if (!MeasureElementValues.TryGetValue(fetusTag, out var values))
                {
                    values = MeasureElementValues[fetusTag] = new Dictionary<MeasureTag, IElementValue>();
                }

                values[element.MeasureTag] = new TextElementValue(selector(("0.00 " + element.MeasureTag.Unit).Trim()));
            }
        }
    }
}
