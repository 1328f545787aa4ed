/*
 * Stores the points of the cardiac axis shape in drawing order: indices 0–1 form the baseline and
 * 2–3 form the axis. Each segment begins as two identical points, and its second point is then
 * moved. The add and adjust methods check the point count first, so a call made out of sequence is
 * ignored. The static ToXml and ToObject pair is the serialization entry point.
 */
using System;
using System.Xml;
using System.Windows;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class CardiacAxisFeature : GeometryFeature
    {
        private static readonly string _typeName = "Measure.CardiacAxisFeature";
        protected override string TypeName
        {
            get { return _typeName; }
        }

        public CardiacAxisFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
		{
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
		}

        /// <summary>
        /// Used only by ToObject; the points come from Initailize.
        /// </summary>
        protected CardiacAxisFeature()
        {
        }

        public void AddBaselinePoints(Point point)
        {
            // Restarts the shape: any axis points are dropped and the baseline starts over as two
            // identical points.
            InnerPoints.Clear();
            InnerPoints.Add(point);
            InnerPoints.Add(point);
        }

        public void AddCardiacAxisPoints(Point point)
        {
            // Appends the axis only when exactly the baseline exists, so a repeated call cannot
            // grow the list past four points.
            if (InnerPoints.Count == 2)
            {
                InnerPoints.Add(point);
                InnerPoints.Add(point);
            }
        }

        public void AdjustBaselinePoint(Point point)
        {
            if (InnerPoints.Count >= 2)
            {
                InnerPoints[1] = point;
            }
        }

        public void AdjustCardiacAxisPoint(Point point)
        {
            if (InnerPoints.Count == 4)
            {
                InnerPoints[3] = point;
            }
        }

        /// <summary>
        /// Removes the last point only while at least two remain, so the first point is never
        /// removed. The new last point becomes active; for example, 4 points become 3 with
        /// ActivePointIndex 2.
        /// </summary>
        internal void RemoveLastPoint()
        {
            int endIndex = InnerPoints.Count - 1;
            if (endIndex > 0 && endIndex < InnerPoints.Count)
            {
                InnerPoints.RemoveAt(endIndex);
                ActivePointIndex = InnerPoints.Count - 1;
            }
        }

        #region Static ISerializedHandler

        /// <summary>
        /// 静态转换函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var trace = obj as CardiacAxisFeature;
            // Returns null for any object that is not a CardiacAxisFeature.
            return trace == null ? null : trace.Serialize(xmlDocument);
        }

        public static ISerializableData ToObject(Object context, XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                return null;
            }

            var measurement = new CardiacAxisFeature();
            // The context argument is not passed on; Initailize receives null.
            measurement.Initailize(xmlElement, null);

            return measurement;
        }

        #endregion Static ISerializedHandler
    }
}
