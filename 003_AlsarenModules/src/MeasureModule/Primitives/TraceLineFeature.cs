/*
 * A PolyLineFeature subtype for traced lines. It adds a fixed persistence type name and static XML
 * hooks for saving and restoring such features.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Items;
using System.Xml;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TraceLineFeature : PolyLineFeature
    {
        public TraceLineFeature(IEnumerable<System.Windows.Point> vertices, IMeasureItem refItem, Unit xUnit,Unit yUnit)
            : base(vertices, refItem, xUnit, yUnit)
        {
            
        }

        private static readonly string _typeName = "Measure.TraceLineFeature";
        protected override string TypeName
        {
            get { return _typeName; }
        }

        protected TraceLineFeature()
        { }

        /// <summary>
        /// Serializes only TraceLineFeature instances; any other object yields null.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var settingsItem = obj as TraceLineFeature;

            if (settingsItem != null)
            {
                return settingsItem.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// Builds a feature through the protected parameterless constructor and fills it from the
        /// element with a null second argument. A null element yields null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var feature = new TraceLineFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }
    }
}
