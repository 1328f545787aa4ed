/*
 * Keeps the vertex list of a polyline measurement, which vertex is being edited, whether the
 * outline is closed, and its spline tension. The constructor copies the given vertices and, when
 * the owning item is a Polyline, also takes that item's closed flag and tension. The editing
 * methods move ActivePointIndex to the last vertex, so writes through ActivePoint reshape the
 * vertex most recently appended. Serialize and Initailize add IsClosed and SplineTension to what
 * the base class writes and reads, and the static ToXml and ToObject wrap those two calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class PolyLineFeature : GeometryFeature
    {
        #region Private Fields

        private bool _isClosed;
        private static readonly string _typeName = "Measure.PolyLineFeature";

        #endregion

        #region Events

        public event EventHandler IsClosedChanged;

        #endregion

        #region Ctors

        public PolyLineFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // Each vertex advances ActivePointIndex by one, so after n vertices the index has
            // moved n places from wherever the base constructor left it.
            foreach (var vertice in vertices)
            {
                InnerPoints.Add(vertice);
                ActivePointIndex++;
            }

            // The closed flag and the tension are copied only when the owning item is a Polyline;
            // otherwise IsClosed keeps its default false and SplineTension stays 0.
            var polylineItem = refItem as Polyline;
            if (polylineItem != null)
            {
                IsClosed = polylineItem.IsClosed;
                SplineTension = polylineItem.SplineTension;
            }
        }

        /// <summary>
        /// ToObject uses this to make an empty feature, which Initailize then fills from XML.
        /// </summary>
        protected PolyLineFeature()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads or replaces the vertex at ActivePointIndex. Both accessors throw
        /// InvalidOperationException when the index is out of range, for example -1 after
        /// ClearPoints.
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

        protected override string TypeName
        {
            get { return _typeName; }
        }

        /// <summary>
        /// The setter raises IsClosedChanged on every assignment, even when the value is the same.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
            set
            {
                _isClosed = value;
                OnIsClosedChanged(EventArgs.Empty);
            }
        }

        public double SplineTension { get; protected set; }

        #endregion

        #region Public Method

        #region ISerializableObject impl

        /// <summary>
        /// The new point becomes the active one, so later ActivePoint writes move it rather than an
        /// earlier vertex.
        /// </summary>
        public virtual void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        /// <summary>
        /// Index -1 means there is no active point, and ActivePoint throws until AddPoint sets the
        /// index again.
        /// </summary>
        public void ClearPoints()
        {
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        /// <summary>
        /// Removes a vertex matched by value, then makes the last remaining vertex active. If the
        /// list is now empty, the index becomes -1.
        /// </summary>
        public virtual void RemovePoint(Point point)
        {

            InnerPoints.Remove(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        public virtual void UpdateActivePoint(Point point)
        {
            ActivePoint = point;
        }

        /// <summary>
        /// Returns null for any object that is not a PolyLineFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var polyLineFeature = obj as PolyLineFeature;
            if (polyLineFeature != null)
            {
                var xmlEle = polyLineFeature.Serialize(xmlDocument);
                return xmlEle;
            }
            return null;
        }

        /// <summary>
        /// Null XML gives null. Otherwise a new feature reads the element with a null context.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var polyLinFeature = new PolyLineFeature();
                polyLinFeature.Initailize(xmlElement, null);
                return polyLinFeature;
            }
            return null;
        }

        /// <summary>
        /// The two attributes are appended only when the base call produced an element.
        /// </summary>
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var xmlNode = base.Serialize(xmlDoc);
            if (xmlNode != null)
            {
                xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsClosed", IsClosed));
                xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "SplineTension", SplineTension));
            }
            return xmlNode;
        }

        /// <summary>
        /// Base state is read first, then the two attributes that Serialize appends. Assigning
        /// IsClosed here also raises IsClosedChanged.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            IsClosed = SerializeHelper.ParseAttributeValue(xmlElement, "IsClosed", true);
            SplineTension = SerializeHelper.ParseAttributeValue(xmlElement, "SplineTension", 0.0);
        }

        #endregion

        #endregion

        #region Protected Method

        /// <summary>
        /// The delegate is copied first, so a handler removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        public void OnIsClosedChanged(EventArgs e)
        {
            var handler = IsClosedChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion
    }
}
