/*
 * Holds the two points of a straight-line measurement as entries 0 and 1 of the inherited point
 * list. For vertical-distance and time-span measures it keeps one axis of the end point fixed to
 * the start point. The shape type is chosen at construction from the creating item's parent, and
 * it is written to and read back from XML as a ShapeType attribute alongside the base
 * serialization.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Results;
using System.Windows;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class StraightLineFeature : GeometryFeature
    {
        private static readonly string _typeName = "Measure.StraightLineFeature";
        public Point EndPoint
        {
            get { return InnerPoints[1]; }
            set
            {
                // When there is no Creator, the assigned value is silently ignored.
                if (Creator != null)
                {
                    var point = value;
                    // Vertical distance copies the start X and time span copies the start Y, so
                    // with start (1,2) an end of (5,7) becomes (1,7) or (5,2) respectively.
                    if (BaseType == MeasureTypes.VerticalDistance)
                    {
                        point.X = StartPoint.X;
                    }
                    else if (BaseType == MeasureTypes.TimeSpan)
                    {
                        point.Y = StartPoint.Y;
                    }

                    InnerPoints[1] = point;
                }
            }
        }

        /// <summary>
        /// Euclidean distance between the points, recomputed on each read.
        /// </summary>
        public double Length
        {
            get { return (EndPoint - StartPoint).Length; }
        }

        public Point StartPoint
        {
            get { return InnerPoints[0]; }
            set { InnerPoints[0] = value; }
        }


        protected override string TypeName
        {
            get { return _typeName; }
        }

        public StraightLineShapeEnum ShapeType { get; private set; }


        public StraightLineFeature(Point startPoint, Point endPoint,
            IMeasureItem refItem, Unit xUnit, Unit yUnit, string description = "")
            : base(refItem, xUnit, yUnit)
        {
            // Order matters: the accessors above read index 0 as the start and index 1 as the end.
            InnerPoints.Add(startPoint);
            InnerPoints.Add(endPoint);
            if (!string.IsNullOrEmpty(description))
            {
                Annotation += string.Format(".{0}", description);
            }

            // Lines whose creator's parent is a Pisa item are drawn as a half circle, and all
            // others as a straight line.
            if (Creator != null && Creator.Parent is Pisa)
            {
                ShapeType = StraightLineShapeEnum.HalfCircle;
            }
            else
            {
                ShapeType = StraightLineShapeEnum.StraightLine;
            }
        }

        #region Ctor
        protected StraightLineFeature()
        {
        }

        #endregion

        #region serialize methods
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as StraightLineFeature;
            if (feature != null) return feature.Serialize(xmlDocument);
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // Uses the parameterless constructor and lets Initailize fill the feature from the
                // XML element, with no context.
                var feature = new StraightLineFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var xmlNode = base.Serialize(xmlDoc);
            if (xmlNode != null)
            {
                xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShapeType", ShapeType.ToString()));
            }
            return xmlNode;
        }
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            string shapeType = SerializeHelper.ParseAttributeValue(xmlElement, "ShapeType", string.Empty);
            if (!string.IsNullOrEmpty(shapeType))
            {
                StraightLineShapeEnum slShapeType;
                // A missing or unrecognised shape name falls back to StraightLine.
                this.ShapeType = Enum.TryParse(shapeType, out slShapeType) ? slShapeType : StraightLineShapeEnum.StraightLine;
            }
            else
            {
                this.ShapeType = StraightLineShapeEnum.StraightLine;
            }
        }
        #endregion
    }

}
