/*
 * Provides four static wrappers that turn BPS point and BPS result data into XML elements and
 * back. Each passes its arguments unchanged to the matching ObstetricDataProvider method and
 * returns that result, so callers here need no direct reference to the provider.
 */
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public static class BPSSerializeHelper
    {
        public static XmlElement BPSPointToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return ObstetricDataProvider.BPSPointToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSPoint(object context, XmlElement xmlElement)
        {
            return ObstetricDataProvider.ToBPSPoint(context, xmlElement);
        }

        public static XmlElement BPSResultToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return ObstetricDataProvider.BPSResultToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSResult(object context, XmlElement xmlElement)
        {
            return ObstetricDataProvider.ToBPSResult(context, xmlElement);
        }
    }
}
