/*
 * Stores the ordered points of a manual trace together with ActivePointIndex, the position of the
 * point currently being edited. ClearPoints, AddPoint and RemovePoint keep that index in step with
 * the list, and ActivePoint reads or replaces the point at it. The static ToXml and ToObject
 * methods convert the feature to and from XML, the latter through the protected empty constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class ManualTraceFeature : GeometryFeature
    {
        #region Override
        protected override string TypeName
        {
            get { return _typeName; }
        }
        #endregion

        /// <summary>
        /// Both accessors throw InvalidOperationException when the index is outside the list, for
        /// example -1 after ClearPoints, or any index on an empty list.
        /// </summary>
        protected internal Point ActivePoint
        {
            get
            {
                if (ActivePointIndex < 0 || ActivePointIndex >= InnerPoints.Count)
                {
                    throw new InvalidOperationException("No endpoint found: MLineString has no vertices.");
                }

                return InnerPoints[ActivePointIndex];
            }
            set
            {
                if (ActivePointIndex < 0 || ActivePointIndex >= InnerPoints.Count)
                {
                    throw new InvalidOperationException("No endpoint found: MLineString has no vertices.");
                }

                InnerPoints[ActivePointIndex] = value;
            }
        }

        #region Constructors and Factories

        public ManualTraceFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // The index is incremented once per vertex, so for n vertices it ends n higher than
            // its starting value.
            foreach (Point vertex in vertices)
            {
                InnerPoints.Add(vertex);
                ++ActivePointIndex;
            }
            this.Annotation = String.Empty;
        }

        protected ManualTraceFeature()
        {
        }

        #endregion

        #region Manual Trace Operations

        /// <summary>
        /// After clearing, -1 marks that no point is active.
        /// </summary>
        public void ClearPoints()
        {
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        /// <summary>
        /// The new point always becomes the active one.
        /// </summary>
        public void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        /// <summary>
        /// The active index is reset to the last point whatever position the removed point had, and
        /// it becomes -1 when the list is left empty.
        /// </summary>
        public void RemovePoint(Point point)
        {
            InnerPoints.Remove(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }
        #endregion

        #region DeSerialization

        /// <summary>
        /// Returns null for any object that is not a ManualTraceFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as ManualTraceFeature;
            if (feature != null)
                return feature.Serialize(xmlDocument);
            else
                return null;
        }

        /// <summary>
        /// A null element yields null; otherwise the feature is filled by Initailize, with null as
        /// its second argument.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                ManualTraceFeature feature = new ManualTraceFeature();

                feature.Initailize(xmlElement, null);

                return feature;
            }
            else
                return null;
        }

        #endregion

        #region private fields
        private static readonly string _typeName = "Measure.ManualTraceFeature";
        #endregion
    }
}
