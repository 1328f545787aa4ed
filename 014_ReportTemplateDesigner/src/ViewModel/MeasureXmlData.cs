using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// One measurement result a template field can show: mode, category, type or item, method,
    /// output, calculation and unit, each as id and display text. The list comes from the
    /// designer's measurement data file (Resources/MeasureData.xml).
    /// </summary>
    public class MeasureXmlData
    {
        private const string DataResourceName = "ReportTemplateDesigner.Resources.MeasureData.xml";
        private static readonly XElement Data = LoadData();

        /// <summary>The units by id; each element holds the unit's Description and Group.</summary>
        public static Dictionary<string, XElement> UnitExs { get; } = Data.Element("Units").Elements("Unit")
            .ToDictionary(u => (string)u.Attribute("Id"), u => u);

        /// <summary>Every measurement result, one per unit.</summary>
        public static MeasureXmlData[] XmlDatas { get; } = Data.Elements("Measure").Select(FromXml).SelectMany(FromDefaultUnit).ToArray();

        /// <summary>The results by calculation id, current ones first.</summary>
        public static Dictionary<string, MeasureXmlData[]> CalculationDatasById { get; } = XmlDatas
            .GroupBy(x => x.CalculationId).ToDictionary(g => g.Key, g => g.OrderBy(x => x.Obsolete).ToArray());

        /// <summary>Measurement mode id ("Tissue", "M", "Doppler").</summary>
        public string ModeId { get; set; }
        /// <summary>Measurement mode as shown ("2D", "M", "Doppler").</summary>
        public string ModeDescription { get; set; }
        /// <summary>Category id ("Common", "OB" ...).</summary>
        public string CategoryId { get; set; }
        /// <summary>Category as shown.</summary>
        public string CategoryDescription { get; set; }
        /// <summary>Measurement type id (the tool: "Distance", "Area" ...).</summary>
        public string TypeId { get; set; }
        /// <summary>Measurement type as shown.</summary>
        public string TypeDescription { get; set; }
        /// <summary>Measurement item id ("BPD", "FL" ...).</summary>
        public string ItemId { get; set; }
        /// <summary>Measurement item as shown.</summary>
        public string ItemDescription { get; set; }
        /// <summary>Method id, "" when the type has one method.</summary>
        public string MethodId { get; set; }
        /// <summary>Method as shown.</summary>
        public string MethodDescription { get; set; }
        /// <summary>The type's default method id.</summary>
        public string DefaultMethodId { get; set; }
        /// <summary>The type's default method as shown.</summary>
        public string DefaultMethodDescription { get; set; }
        /// <summary>Output id.</summary>
        public string OutputId { get; set; }
        /// <summary>Output id as referenced in custom calculations.</summary>
        public string OutputIdForCc { get; set; }
        /// <summary>Output key stored in measure tags.</summary>
        public string OutputDescriptionKey { get; set; }
        /// <summary>Output as shown.</summary>
        public string OutputDescriptionValue { get; set; }
        /// <summary>Output as shown where the default output is visible.</summary>
        public string VisibleDefaultOutputDescriptionValue { get; set; }
        /// <summary>Calculation id.</summary>
        public string CalculationId { get; set; }
        /// <summary>Calculation as shown.</summary>
        public string CalculationDescription { get; set; }
        /// <summary>Unit id.</summary>
        public string UnitId { get; set; }
        /// <summary>Unit as shown.</summary>
        public string UnitDescription { get; set; }
        /// <summary>The result's default unit id.</summary>
        public string DefaultUnitId { get; set; }
        /// <summary>The result's default unit as shown.</summary>
        public string DefaultUnitDescription => DescriptionOf(DefaultUnitId);
        /// <summary>Id matched against measure tags of other (non-common) measurements.</summary>
        public string MatchId { get; set; }
        /// <summary>Whether the result was replaced by another of the same calculation.</summary>
        public bool Obsolete { get; set; }

        /// <summary>
        /// The translation of the key, or the key itself.
        /// </summary>
        public static string TryTranslate(string key)
        {
            return TranslateHelper.Translate(key);
        }

        /// <summary>
        /// One copy of the result per unit of its default unit's group.
        /// </summary>
        public static List<MeasureXmlData> FromDefaultUnit(MeasureXmlData data)
        {
            var group = UnitExs.TryGetValue(data.DefaultUnitId ?? "", out var defaultUnit) ? (string)defaultUnit.Attribute("Group") : null;
            var unitIds = group == null
                ? new List<string> { data.DefaultUnitId }
                : UnitExs.Where(u => (string)u.Value.Attribute("Group") == group).Select(u => u.Key).ToList();
            return unitIds.Select(unitId =>
            {
                var copy = (MeasureXmlData)data.MemberwiseClone();
                copy.UnitId = unitId;
                copy.UnitDescription = DescriptionOf(unitId);
                return copy;
            }).ToList();
        }

        /// <summary>
        /// The unit's description, or the id when the unit is not listed.
        /// </summary>
        private static string DescriptionOf(string unitId)
        {
            return UnitExs.TryGetValue(unitId ?? "", out var unit) ? MeasureXmlDataHelper.GetElementValue(unit, "Description") : unitId;
        }

        private static MeasureXmlData FromXml(XElement measure)
        {
            string Get(string name) => MeasureXmlDataHelper.GetElementValue(measure, name) ?? "";
            return new MeasureXmlData
            {
                ModeId = Get("Mode"),
                ModeDescription = Get("ModeDescription"),
                CategoryId = Get("Category"),
                CategoryDescription = TryTranslate(Get("Category")),
                TypeId = Get("Type"),
                TypeDescription = TryTranslate(Get("Type")),
                ItemId = Get("Item"),
                ItemDescription = TryTranslate(Get("Item")),
                MethodId = Get("Method"),
                MethodDescription = TryTranslate(Get("Method")),
                DefaultMethodId = Get("Method"),
                DefaultMethodDescription = TryTranslate(Get("Method")),
                OutputId = Get("Output"),
                OutputIdForCc = Get("Output"),
                OutputDescriptionKey = Get("Output"),
                OutputDescriptionValue = TryTranslate(Get("Output")),
                VisibleDefaultOutputDescriptionValue = TryTranslate(Get("Output")),
                CalculationId = Get("Calculation"),
                CalculationDescription = TryTranslate(Get("Calculation")),
                DefaultUnitId = Get("DefaultUnit"),
                MatchId = Get("Item"),
                Obsolete = Get("Obsolete") == "true"
            };
        }

        private static XElement LoadData()
        {
            using (var stream = typeof(MeasureXmlData).Assembly.GetManifestResourceStream(DataResourceName))
            {
                return stream == null ? new XElement("MeasureData", new XElement("Units")) : XElement.Load(new StreamReader(stream));
            }
        }
    }
}
