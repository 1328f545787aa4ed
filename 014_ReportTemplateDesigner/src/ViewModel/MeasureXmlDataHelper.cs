using System.Xml.Linq;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Reads values from the measurement data file.
    /// </summary>
    public static class MeasureXmlDataHelper
    {
        /// <summary>
        /// The named attribute's value, else the named child element's value, else null.
        /// </summary>
        public static string GetElementValue(XElement element, string name)
        {
            return (string)element?.Attribute(name) ?? (string)element?.Element(name);
        }
    }
}
