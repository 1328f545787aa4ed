/*
 * A rectangle geometry feature stored as four points in InnerPoints: the start corner, the corner
 * sharing its Y, the opposite corner, and the corner sharing its X. It also owns child geometries
 * made by automatic measurement, and only these decide whether it is valid. Children are detached
 * and replaced by UpdateChildFeatures or Edit, and follow the rectangle on detach, result-index
 * change and replay. They are written to XML inside one group element and read back from it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class RectFeature : GeometryFeature
    {
        private static readonly string AutoEllipseNodeKey = "AutoEllipse";
        /// <summary>
        /// Name of the XML element that groups every child geometry, ellipses as well as polylines.
        /// </summary>
        private static readonly string AutoLinesNodeKey = "AutoLines";
        private static readonly string _typeName = "Measure.RectFeature";

        private Point _topLeft;
        private Point _bottomRight;

        private readonly List<GeometryFeature> _childGeometries;

        /// <summary>
        /// These are the start and opposite corners, not necessarily the upper-left and lower-right
        /// ones: dragging from (10,10) to (2,3) gives TopLeft (10,10) and BottomRight (2,3).
        /// </summary>
        public Point TopLeft { get { return _topLeft; } }
        public Point BottomRight { get { return _bottomRight; } }

        protected override string TypeName { get { return _typeName; } }
        /// <summary>
        /// Set by the Rect item when input ends and cleared by Edit.
        /// </summary>
        internal bool IsCompleted { get; set; }
        protected internal override bool IsValid
        {
            get
            {
                // A rectangle with no valid child, such as one just drawn by hand with no auto
                // result, is not valid.
                return _childGeometries.Any(x => x != null && x.IsValid);
            }
        }

        public bool ShowRootFeature { get; private set; }

        /// <summary>
        /// Used by ToObject; it adds no points, because Initailize fills them from XML.
        /// </summary>
        protected RectFeature()
            : base()
        {
            _childGeometries = new List<GeometryFeature>();
            IsCompleted = false;
            ShowRootFeature = true;
        }

        public RectFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit, bool showRootFeature = true)
            : base(refItem, xUnit, yUnit)
        {
            // The start point is added four times, so indexes 1 to 3 exist for AdjustPoints and
            // Edit.
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            _topLeft = _bottomRight = startPoint;
            _childGeometries = new List<GeometryFeature>();
            IsCompleted = false;
            ShowRootFeature = showRootFeature;
        }

        /// <summary>
        /// Old children are detached before the new ones are attached. Null or repeated entries are
        /// skipped, and each child takes this feature's host area, parent link, result index and no
        /// active point.
        /// </summary>
        public void UpdateChildFeatures(IList<GeometryFeature> childFeatures)
        {
            foreach (var childFeature in _childGeometries)
            {
                childFeature.DetachGeometry();
            }
            _childGeometries.Clear();
            if (childFeatures != null && childFeatures.Count > 0)
            {
                foreach (var childFeature in childFeatures)
                {
                    if (childFeature != null && !_childGeometries.Contains(childFeature))
                    {
                        childFeature.HostArea = HostArea;
                        childFeature.Parent = this;
                        childFeature.ActivePointIndex = -1;
                        childFeature.IndexInResults = IndexInResults;
                        _childGeometries.Add(childFeature);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps point 0 fixed and builds the other corners from the pointer, e.g. start (1,1) and
        /// pointer (5,4) give (1,1),(5,1),(5,4),(1,4).
        /// </summary>
        public void AdjustPoints(Point point)
        {
            InnerPoints[1] = new Point(point.X, InnerPoints[0].Y);
            InnerPoints[2] = new Point(point.X, point.Y);
            InnerPoints[3] = new Point(InnerPoints[0].X, point.Y);

            _topLeft = InnerPoints[0];
            _bottomRight = InnerPoints[2];
        }

        /// <summary>
        /// Children are always cleared; the corners collapse onto the new point and the feature
        /// becomes uncompleted only when all four points exist.
        /// </summary>
        public void Edit(Point point)
        {
            foreach (var childFeature in _childGeometries)
            {
                childFeature.DetachGeometry();
            }
            _childGeometries.Clear();

            if (InnerPoints.Count == 4)
            {
                InnerPoints[0] = point;
                InnerPoints[1] = point;
                InnerPoints[2] = point;
                InnerPoints[3] = point;

                _topLeft = _bottomRight = point;
                IsCompleted = false;
            }
        }

        /// <summary>
        /// Children are detached first, so their overlays go together with the rectangle's.
        /// </summary>
        protected override void OnDetachGeometry()
        {
            foreach (var childFeature in _childGeometries)
            {
                childFeature.DetachGeometry();
            }

            base.OnDetachGeometry();
        }

        /// <summary>
        /// Keeps every child's result index equal to the rectangle's.
        /// </summary>
        protected override void OnIndexInResultsChanged()
        {
            foreach (var childFeature in _childGeometries)
            {
                childFeature.IndexInResults = IndexInResults;
            }
            base.OnIndexInResultsChanged();
        }

        /// <summary>
        /// Returns null for a null element; otherwise it fills a new feature through Initailize
        /// with no context.
        /// </summary>
        public static Alsaren.Models.Base.Persistence.ISerializableData ToObject(object context, System.Xml.XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var resultFeature = new RectFeature();
                resultFeature.Initailize(xmlElement, null);
                return resultFeature;
            }
            return null;
        }

        public static System.Xml.XmlElement ToXml(Alsaren.Models.Base.Persistence.ISerializableData obj, System.Xml.XmlDocument xmlDocument)
        {
            var resultFeature = obj as RectFeature;
            if (resultFeature != null)
            {
                return resultFeature.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// Adds the ShowRootFeature attribute and an AutoLines group. Each child sits in a wrapper
        /// named after its Name with whitespace removed, e.g. "Trace Line" becomes "TraceLine". The
        /// group is written even when there are no children.
        /// </summary>
        public override System.Xml.XmlElement Serialize(System.Xml.XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShowRootFeature", ShowRootFeature));
                if (_childGeometries != null)
                {
                    XmlElement featureGroupEle = xmlDoc.CreateElement(AutoLinesNodeKey);
                    foreach (var geo in _childGeometries)
                    {
                        var nodeName = System.Text.RegularExpressions.Regex.Replace(geo.Name, @"\s", string.Empty);
                        var geoEle = xmlDoc.CreateElement(nodeName);
                        geoEle.AppendChild(geo.Serialize(xmlDoc));
                        featureGroupEle.AppendChild(geoEle);
                    }
                    element.AppendChild(featureGroupEle);
                }
            }
            return element;
        }

        /// <summary>
        /// ShowRootFeature defaults to true when the attribute is missing. Each wrapper's
        /// "MeasuredFeature" element is deserialized, and entries that do not give a
        /// GeometryFeature are skipped. Children are added directly, without the host area and
        /// parent setup done by UpdateChildFeatures.
        /// </summary>
        public override void Initailize(System.Xml.XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            ShowRootFeature = SerializeHelper.ParseAttributeValue(xmlElement, "ShowRootFeature", true);
            var group = xmlElement.SelectSingleNode(AutoLinesNodeKey);
            if (group != null)
            {
                foreach (var childNode in group.ChildNodes)
                {
                    var node = childNode as XmlElement;
                    if (node != null)
                    {
                        var lineElement = node.SelectSingleNode("MeasuredFeature") as XmlElement;
                        var lineFeature = SerializeHelper.DeSerialize(this, lineElement) as GeometryFeature;
                        if (lineFeature != null)
                        {
                            _childGeometries.Add(lineFeature);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays the rectangle first and then every child on the same visual area.
        /// </summary>
        internal override void ReplayOnVisualArea(IVisualArea visualArea)
        {
            base.ReplayOnVisualArea(visualArea);
            foreach (var childGeo in _childGeometries)
            {
                childGeo.ReplayOnVisualArea(visualArea);
            }
        }

    }
}
