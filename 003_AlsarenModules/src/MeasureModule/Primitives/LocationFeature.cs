/*
 * Holds the one point of a location measurement as the first entry of the inherited point list,
 * plus a flag that tells whether the value still follows the pointer. The public constructor
 * stores the point at once. The protected constructor leaves the list empty for ToObject, which
 * fills the feature from XML through Initailize.
 */
using System;
using System.Windows;
using System.Xml;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class LocationFeature : GeometryFeature
    {
        public event EventHandler IsMeasureDepthOnMoveChanged;

        /// <summary>
        /// Reads and writes index 0 of InnerPoints, so the list must already hold a point; the
        /// setter writes only when the new point differs from the stored one.
        /// </summary>
        public Point Point
        {
            get
            {
                return InnerPoints[0];
            }
            set
            {
                if (InnerPoints[0] != value)
                {
                    InnerPoints[0] = value;
                }
            }
        }

        /// <summary>
        /// Set by Location: true while the point follows mouse moves, false once a click fixes it.
        /// </summary>
        public bool MeasureDepthOnMove { get; set; }

        #region Override
        protected override string TypeName
        {
            get { return _typeName; }
        }
        #endregion

        #region Constructors and Factories

        public LocationFeature(Point point, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            InnerPoints.Add(point);
        }

        protected LocationFeature()
        {
        }

        #endregion

        #region DeSerialization

        /// <summary>
        /// Returns null for any object that is not a LocationFeature, including null.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as LocationFeature;
            if (feature != null)
                return feature.Serialize(xmlDocument);
            else
                return null;
        }

        /// <summary>
        /// A null element yields null rather than an empty feature.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var feature = new LocationFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            else
                return null;
        }

        #endregion

        #region private fields
        private static readonly string _typeName = "Measure.LocationFeature";
        #endregion
    }
}
