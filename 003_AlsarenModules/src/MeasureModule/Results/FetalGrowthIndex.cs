/*
 * Holds one growth result for a measured value: a percentile, a growth age in days, and an
 * estimated due date derived from that age and the exam time. Percentile and GrowthAge look their
 * values up from the given table category and table names, and the due date follows GrowthAge
 * whenever it is built or cloned. Serialize and Initailize round-trip all three through XML, with
 * the owning FloatValue passed as context.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Models.Base.Persistence;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FetalGrowthIndex : ISerializableData
    {
        public const string Id = "FetalGrowthIndex";
        /// <summary>
        /// Read once, when the type is first used, from the FactoryDebug resource.
        /// </summary>
        internal static readonly string[] AllowedPercentileTables = ParseAllowedPercentileTables();

        private static IObstetricDataProvider _obstetricDataProvider;
        internal static IObstetricDataProvider ObstetricDataProvider
        {
            get
            {
                // Looked up on first access and cached in the static field afterwards.
                return _obstetricDataProvider ??
                       (_obstetricDataProvider = ServiceManager.Instance.GetService<IMeasureService>().ObstetricDataProvider);
            }
        }

        private DateTime _examTime;
        public GrowthPercentile Percentile { get; private set; }
        public GrowthAge GrowthAge { get; private set; }
        public DateTime? EstimateDueDate { get; private set; }

        public string TypeName { get { return Id; } }

        public FetalGrowthIndex(OBTableCategory tableCategory, FloatValue measuredValue, string measureNomenclature, string percentileTable, string gaTable, DateTime examTime, int? gaByLMP)
        {
            _examTime = examTime;
            Percentile = new GrowthPercentile(tableCategory, percentileTable, measuredValue, measureNomenclature);
            if (gaByLMP.HasValue)
            {
                // The percentile is updated with the LMP-based age only when one is given.
                Percentile.Update(gaByLMP.Value);
            }
            GrowthAge = new GrowthAge(tableCategory, gaTable, measuredValue, measureNomenclature);
            UpdateEDD();
        }

        private void UpdateEDD()
        {
            // A negative growth age is treated as no age, which leaves the due date null.
            if (GrowthAge.Days >= 0)
            {
                EstimateDueDate = PatientUtilities.CalculateEDD(_examTime, GrowthAge.Days);
            }
            else
            {
                EstimateDueDate = null;
            }
        }

        private FetalGrowthIndex()
        {
        }

        #region Helpers

        private static string[] ParseAllowedPercentileTables()
        {
            var text =
                Alsaren.Infrastructure.ResourceManager.GetValue<string>("FactoryDebug",
                                                                      "PercentileTables", string.Empty);
            // Splits on ';' and drops empty parts, so "A;;B" gives two names; a missing or empty
            // setting gives null.
            return string.IsNullOrEmpty(text)
                       ? null
                       : text.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion

        /// <summary>
        /// Percentile and GrowthAge are cloned against the new owner, and the due date is
        /// recomputed from the copied exam time.
        /// </summary>
        internal FetalGrowthIndex Clone(FloatValue owner)
        {
            var result = new FetalGrowthIndex
                {
                    Percentile = Percentile.Clone(owner),
                    GrowthAge = GrowthAge.Clone(owner),
                    _examTime = _examTime
                };
            result.UpdateEDD();
            return result;
        }

        #region Serialize / Deserialize

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            // Direct cast: an object of another type throws InvalidCastException.
            return ((FetalGrowthIndex)obj).Serialize(xmlDocument);
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var ele = xmlDoc.CreateElement(Id);
            ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ExamDate", _examTime));
            var childEle = Percentile.Serialize(xmlDoc);
            ele.AppendChild(childEle);
            childEle = GrowthAge.Serialize(xmlDoc);
            ele.AppendChild(childEle);
            // EstimateDueDate is written only when it has a value.
            if (EstimateDueDate != null)
            {
                var dueDateEle = xmlDoc.CreateElement("EstimateDueDate");
                dueDateEle.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "DateTime",
                                                                             EstimateDueDate.Value));
                ele.AppendChild(dueDateEle);
            }

            return ele;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            // Without a FloatValue context, nothing is built and null is returned.
            var owner = context as FloatValue;
            if (owner != null)
            {
                var result = new FetalGrowthIndex();
                result.Initailize(xmlElement, owner);
                return result;
            }
            return null;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            var owner = (FloatValue)context;
            // A missing ExamDate leaves the exam time at DateTime.MinValue.
            _examTime = SerializeHelper.ParseAttributeValue(xmlElement, "ExamDate", DateTime.MinValue);
            // Children are matched by element name and others are ignored; a missing
            // GrowthPercentile or GrowthAge child leaves that property null.
            foreach (var ele in xmlElement.ChildNodes.OfType<XmlElement>())
            {
                if (ele.Name == "GrowthPercentile")
                {
                    Percentile = new GrowthPercentile(owner, ele);
                }
                else if (ele.Name == "GrowthAge")
                {
                    GrowthAge = new GrowthAge(owner, ele);
                }
                else if (ele.Name == "EstimateDueDate")
                {
                    var dateTime = SerializeHelper.ParseAttributeValue(ele, "DateTime", DateTime.MinValue);
                    // MinValue means no date was stored, so the due date stays null; it is read
                    // back as stored, not recomputed.
                    if (dateTime != DateTime.MinValue)
                    {
                        EstimateDueDate = dateTime;
                    }
                }
            }
        }
        #endregion
    }
}
