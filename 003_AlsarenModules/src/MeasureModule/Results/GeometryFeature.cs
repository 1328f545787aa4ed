/*
 * Base class for measured features drawn as points on an image. It keeps a notifying point list
 * and display state (visibility, re-edit mode, active point index), and it holds the visual area
 * whose Adorners collection it belongs to. The constructor that takes a measure item captures the
 * base type, axis units and calliper setting. It also builds Annotation and BriefAnnotation by
 * walking the item's parent chain. Serialize and Initailize extend the base MeasuredFeature XML
 * with these values and a Points element. The adorner property methods carry only the Guid.
 * Setting HostArea moves the feature between areas, and ReplayOnVisualArea decides whether a
 * replayed feature attaches at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.MeasureModule.Results
{
    public abstract class GeometryFeature : MeasuredFeature, ISerializableAdorner
    {
        /// <summary>
        /// Separates the parent-chain segments in Annotation and BriefAnnotation. It is trimmed
        /// from the end once the chain is built.
        /// </summary>
        public const char AnnotationSpliter = '.';

        public static readonly string MeasureAdornerTypeName = "GeometryFeature";

        private readonly NotificationList<Point> _points;
        /// <summary>
        /// Starts at -1. The setter raises ActivePointChanged only when the value actually changes.
        /// </summary>
        private int _activePointIndex = -1;
        private bool _isVisible;

        private bool _reEditing;
        private IVisualArea _hostArea;

        public event EventHandler<CollectionChangedArgs<Point>> PointsChanged;

        /// <summary>
        /// 水平单位
        /// </summary>
        public Unit XUnit { get; private set; }

        /// <summary>
        /// 垂直单位
        /// </summary>
        public Unit YUnit { get; private set; }

        /// <summary>
        /// 获取或者设置是否重编辑，即处于原特性进行重编辑中的取点状态
        /// </summary>
        public bool ReEditing
        {
            get { return _reEditing; }
            set
            {
                // ReEditingChanged fires only on a real change, so setting the same value again is
                // silent.
                if (_reEditing != value)
                {
                    _reEditing = value;
                    OnReEditingChanged();
                }
            }
        }

        /// <summary>
        /// 获取或者设置重编辑的活动点Id
        /// </summary>
        public int ActivePointIndex
        {
            get { return _activePointIndex; }
            set
            {
                if (_activePointIndex != value)
                {
                    _activePointIndex = value;
                    OnActivePointChanged();
                }
            }
        }

        internal IVisualArea HostArea
        {
            get { return _hostArea; }
            set
            {
                // A new area takes the feature from the old area's Adorners and adds it to the new
                // one, guarding against duplicates. Only this branch calls OnVisualAreaChanged.
                if (_hostArea != value)
                {
                    if (_hostArea != null)
                    {
                        _hostArea.Adorners.Remove(this);
                    }
                    _hostArea = value;
                    if (_hostArea != null && !_hostArea.Adorners.Contains(this))
                    {
                        _hostArea.Adorners.Add(this);
                    }

                    OnVisualAreaChanged();
                }
                else
                {
                    // Setting the same area again removes the feature and adds it back to that
                    // area's Adorners without calling OnVisualAreaChanged. Setting null while
                    // already null does nothing.
                    if (_hostArea != null)
                    {
                        _hostArea.Adorners.Remove(this);
                        _hostArea.Adorners.Add(this);
                    }
                }
            }
        }

        public string Annotation { get; protected set; }

        public string BriefAnnotation { get; protected set; }

        public IReadableList<Point> Points { get { return _points; } }

        /// <summary>
        /// Subclasses change points through this list. Outside code gets only the read-only Points
        /// view.
        /// </summary>
        protected NotificationList<Point> InnerPoints { get { return _points; } }

        public int Index { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnIsVisibleChanged();
                }
            }
        }

        public event EventHandler IsVisibleChanged;

        public event EventHandler ActivePointChanged;

        public event EventHandler ReEditingChanged;

        protected virtual void OnReEditingChanged()
        {
            var reEditingChanged = ReEditingChanged;
            if (reEditingChanged != null)
            {
                reEditingChanged(this, EventArgs.Empty);
            }
        }

        public BaseType BaseType { get; private set; }

        string ISerializableAdorner.TypeName
        {
            get { return MeasureAdornerTypeName; }
        }

        public string CustomizeCalliper { get; private set; }

        protected GeometryFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem)
        {
            // Binding OnPointsChanged means each change to the point list raises PointsChanged
            // with the same arguments.
            _points = new NotificationList<Point>(OnPointsChanged);
            // This goes through the setter. _isVisible starts false, so the change path runs even
            // here in the constructor.
            IsVisible = true;
            this.BaseType = refItem.BaseType;
            this.XUnit = xUnit;
            this.YUnit = yUnit;
            // FormateAnnotation reads Creator and its parents to build both annotation strings.
            FormateAnnotation();
            // An item without a calliper argument gives an empty string, and Serialize then writes
            // no calliper attribute.
            CustomizeCalliper = refItem.Meta.GetArgValue(MeasureParam.CalliperKey, string.Empty);
        }

        /// <summary>
        /// Units, base type, annotations and calliper are not set here. Initailize fills them from
        /// XML.
        /// </summary>
        protected GeometryFeature()
        {
            _points = new NotificationList<Point>(OnPointsChanged);
            IsVisible = true;
        }

        private void OnIsVisibleChanged()
        {
            var isVisibleChanged = IsVisibleChanged;
            if (isVisibleChanged != null)
            {
                isVisibleChanged(this, EventArgs.Empty);
            }
        }

        private void OnActivePointChanged()
        {
            var activeChanged = ActivePointChanged;
            if (activeChanged != null)
            {
                activeChanged(this, EventArgs.Empty);
            }
        }

        protected void OnPointsChanged(object sender, CollectionChangedArgs<Point> e)
        {
            var pointsChanged = PointsChanged;
            if (pointsChanged != null)
            {
                pointsChanged(this, e);
            }
        }

        public virtual IList<AdornerProperty> GetAdornerProperties()
        {
            // Only the Guid is exposed, and PropertyToString converts it to text.
            return new List<AdornerProperty>
            {
                new AdornerProperty("Guid", this.Guid, PropertyToString)
            };
        }

        public virtual void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (var adornerProperty in adornerProperties)
            {
                var property = adornerProperty.Name;
                if (property == "Guid")
                {
                    // Only a property named Guid is applied. Its value is parsed from
                    // Value.ToString(), and other names are ignored.
                    this.Guid = new Guid(adornerProperty.Value.ToString());
                }
            }
        }

        public static string PropertyToString(string propertyName, object propertyValue)
        {
            // Any name other than Guid, or a value that is not a Guid, gives an empty string.
            if (propertyName == "Guid" && propertyValue is Guid)
            {
                return ((Guid)propertyValue).ToString();
            }
            return string.Empty;
        }

        public static object StringToProperty(string propertyName, string propertyValue)
        {
            // Any other name, or an empty value, returns string.Empty rather than null.
            if (propertyName == "Guid" && !string.IsNullOrEmpty(propertyValue))
            {
                return Guid.Parse(propertyValue);
            }
            return string.Empty;
        }

        private void FormateAnnotation()
        {
            // Example: the creator B has parent A, and A's parent is a top item. The loop prepends
            // "B." and then "A.", then stops at the top item, giving Annotation "A.B". Segments
            // for items whose parent is a MultiMethodItem are left out of Annotation.
            // BriefAnnotation takes every non-empty brief annotation in the chain.
            if (this.Creator.Parent != null)
            {
                var item = this.Creator;
                var sbAnnotaion = new StringBuilder();
                var sbBriefAnnotaion = new StringBuilder();

                while (item.Parent != null)//do not include the top no parented item
                {
                    if (!(item.Parent is MultiMethodItem)) {
                        sbAnnotaion.Insert(0, string.Format("{0}{1}", item.Description, AnnotationSpliter));
                    }
                    if (!string.IsNullOrEmpty(item.BriefAnnotation)) {
                        sbBriefAnnotaion.Insert(0, string.Format("{0}{1}", item.BriefAnnotation, AnnotationSpliter));
                    }

                    item = item.Parent;
                }

                this.Annotation = sbAnnotaion.ToString().TrimEnd(AnnotationSpliter);
                this.BriefAnnotation = sbBriefAnnotaion.ToString().TrimEnd(AnnotationSpliter);
            }
            else
            {
                // An item without a parent has an empty Annotation, and its BriefAnnotation is its
                // own.
                this.Annotation = string.Empty;
                this.BriefAnnotation = this.Creator.BriefAnnotation;
            }
        }

        protected override void OnDetachGeometry()
        {
            base.OnDetachGeometry();
            // Detaching clears HostArea, which removes the feature from its area's Adorners.
            this.HostArea = null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            // When the base returns null, nothing is added and null is passed back.
            if (element != null)
            {
                element.Attributes.Append(xmlDoc.CreateAttribute("IsVisible", this.IsVisible));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Annotation", this.Annotation));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefAnnotation", this.BriefAnnotation));

                // BaseType is written only when present. Initailize reads it back through
                // TryParseBaseType.
                if (this.BaseType != null)
                {
                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BaseType", this.BaseType.Id));
                }

                element.Attributes.Append(xmlDoc.CreateAttribute("XUnit", this.XUnit));
                element.Attributes.Append(xmlDoc.CreateAttribute("YUnit", this.YUnit));

                if (!string.IsNullOrEmpty(CustomizeCalliper))
                {
                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, MeasureParam.CalliperKey, CustomizeCalliper));
                }

                // The Points element is always written, even for an empty list, with x and y
                // attributes for each point.
                var pointsElement = xmlDoc.CreateElement("Points");
                foreach (var point in Points)
                {
                    var pointElement = xmlDoc.CreateElement("Point");
                    pointElement.Attributes.Append(xmlDoc.CreateAttribute("x", point.X));
                    pointElement.Attributes.Append(xmlDoc.CreateAttribute("y", point.Y));

                    pointsElement.AppendChild(pointElement);
                }

                element.AppendChild(pointsElement);
            }

            return element;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            // IsVisible defaults to true when the attribute is missing.
            this.IsVisible = xmlElement.ParseAttributeValue("IsVisible", true);
            this.Annotation = xmlElement.ParseAttributeValue("Annotation");
            this.BriefAnnotation = xmlElement.ParseAttributeValue("BriefAnnotation");;
            this.BaseType = MeasureTypes.TryParseBaseType(xmlElement.ParseAttributeValue("BaseType"), true);
            // XUnit and YUnit must hold names of Unit members. Enum.Parse throws on anything else.
            this.XUnit = (Unit)Enum.Parse(typeof(Unit), xmlElement.ParseAttributeValue("XUnit")) ;
            this.YUnit = (Unit)Enum.Parse(typeof(Unit), xmlElement.ParseAttributeValue("YUnit"));
            CustomizeCalliper = xmlElement.ParseAttributeValue(MeasureParam.CalliperKey, string.Empty);

            var pointsElement = xmlElement.SelectSingleNode("Points");
            if (pointsElement != null)
            {
                // Points are appended through InnerPoints, so each one raises PointsChanged. A
                // missing x or y reads as 0.
                foreach (XmlElement pointE in pointsElement.ChildNodes)
                {
                    var point = new Point(pointE.ParseAttributeValue("x", 0d), pointE.ParseAttributeValue("y", 0d));
                    this.InnerPoints.Add(point);
                }
            }
        }
        /// <summary>
        /// 当前特性在VisualArea之前或者重放时，特性的绘制是由特性本身来负责的
        /// 但当特性在VisualArea之前创建时，需要在VisualArea创建之后把自己附加到VisualArea
        /// 但在重放时，特性本身所在的VisualArea就已经存在了，不需要重复附加
        /// </summary>
        internal virtual void ReplayOnVisualArea(IVisualArea visualArea)
        {
            // A null area, a null mode, or a mode visual that is not ISpecialReplayVisual sets
            // HostArea. A null area detaches the feature. Otherwise the current host is left
            // unchanged.
            if (visualArea == null || visualArea.Mode == null || !(visualArea.Mode.Visual is ISpecialReplayVisual))
            {
                this.HostArea = visualArea; 
            }
        }

        protected virtual void OnVisualAreaChanged()
        {            
        }

        internal IDisposable LockOnCollectionChanged()
        {
            // Exposes the point list's lock so callers can group several point changes under one
            // LockOnCollectionChanged scope.
            return _points.LockOnCollectionChanged();
        }
    }
}
