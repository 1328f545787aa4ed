/*
 * Holds one fetus's BPS data (a method id, a list of points and a result) and saves it to and
 * loads it from XML. ToObject reads FetusIndex to build the node, then Initailize parses the other
 * attributes and children and passes them to Update, which replaces all three values in one step.
 * Serialize writes the same attribute names that Initailize reads. The result is read back only
 * from a child element named BPSResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FetalBPSInfoNode : IFetalBPSInfoNode, ISerializableData, INamedObject<int>
    {
        private const string TypeName = "Measure.FetalBPSInfoNode";

        private readonly int _fetusIndex;
        private readonly NotificationList<IFetalBPSPoint> _parameters;

        /// <summary>
        /// The fetus index given at construction serves as the name key, and it cannot change
        /// afterwards.
        /// </summary>
        int INamedObject<int>.Name => _fetusIndex;

        public string MethodId { get; private set; }

        public IReadableList<IFetalBPSPoint> Parameters { get { return _parameters; } }

        public IFetalBPSResult Result { get; private set; }

        public bool IsWorking { get; set; }

        string ISerializableData.TypeName => TypeName;

        public FetalBPSInfoNode(int fetusIndex) 
        {
            _fetusIndex = fetusIndex;
            _parameters = new NotificationList<IFetalBPSPoint>(capacity: 4);
            // New nodes start as working. Initailize later overwrites this with the stored flag,
            // which defaults to false when the attribute is missing.
            IsWorking = true;
        }

        public void Update(string method, IEnumerable<IFetalBPSPoint> parameters, IFetalBPSResult result)
        {
            MethodId = method;
            // Clearing before AddRange makes each call replace the point list rather than append
            // to it. After Update(m, [p1, p2], r), Parameters holds exactly p1 and p2.
            _parameters.Clear();
            _parameters.AddRange(parameters);
            Result = result;
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var node = obj as FetalBPSInfoNode;
            return node?.Serialize(xmlDoc);
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // A missing FetusIndex attribute yields -1 as the fetus index.
                var fetusIndex = xmlElement.ParseAttributeValue("FetusIndex", -1);
                var node = new FetalBPSInfoNode(fetusIndex);
                // A null context is passed on, so every point and result is deserialized without a
                // context object.
                node.Initailize(xmlElement, null);
                return node;
            }

            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = xmlDoc.CreateElement("FetalBPS");
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            element.Attributes.Append(xmlDoc.CreateAttribute("FetusIndex", _fetusIndex));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MethodId", MethodId));
            element.Attributes.Append(xmlDoc.CreateAttribute("IsWorking", IsWorking));

            // The Parameters element is written only if at least one point is non-null. An empty
            // or all-null list writes nothing, and loading then yields an empty list.
            if (Parameters.Where(x => x != null).Count() > 0)
            {
                var parametersElement = xmlDoc.CreateElement("Parameters");
                foreach (var parameter in Parameters)
                {
                    if (parameter != null)
                    {
                        var parameterElement = SerializeHelper.Serialize(parameter, xmlDoc);
                        parametersElement.AppendChild(parameterElement);
                    }
                }

                element.AppendChild(parametersElement);
            }

            if (Result != null)
            {
                var resultElement = SerializeHelper.Serialize(Result, xmlDoc);
                element.AppendChild(resultElement);
            }

            return element;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // A missing MethodId becomes an empty string.
            var method = xmlElement.ParseAttributeValue("MethodId", string.Empty);
            IsWorking = xmlElement.ParseAttributeValue("IsWorking", false);

            var parameters = new List<IFetalBPSPoint>();
            IFetalBPSResult result = null;

            var parametersNode = xmlElement.SelectSingleNode("Parameters");
            if (parametersNode != null)
            {
                foreach (XmlElement pElement in parametersNode.ChildNodes)
                {
                    if (pElement != null)
                    {
                        // Children that do not deserialize to an IFetalBPSPoint are dropped
                        // without error.
                        var point = SerializeHelper.DeSerialize(context, pElement) as IFetalBPSPoint;
                        if (point != null)
                        {
                            parameters.Add(point);
                        }
                    }
                }
            }

            var rElement = xmlElement.SelectSingleNode("BPSResult") as XmlElement;
            if (rElement != null)
            {
                result = SerializeHelper.DeSerialize(context, rElement) as IFetalBPSResult;
            }

            // Update runs only after all parsing is done, so the node's state changes in one step.
            Update(method, parameters, result);
        }
    }
}
