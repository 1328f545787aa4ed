/*
 * Holds a ray's anchor point, inherited from LocationFeature, plus an integer angle, a unit and a
 * flag for a mirrored host view. It stores the angle and the flag as XML attributes next to the
 * base data. ToXml and ToObject are static converters between this feature and XML, and ToObject
 * rebuilds it through the parameterless constructor with a null context.
 */
using System;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class RayFeature : LocationFeature
    {
        private int _angle;

        /// <summary>
        /// Invoked by the Angle setter only when the value actually changes, including when
        /// Initailize loads a different angle.
        /// </summary>
        public EventHandler AngleChanged;

        private static readonly string _typeName = "Measure.RayFeature";
        protected override string TypeName
        {
            get { return _typeName; }
        }

        public Unit Unit { get; set; }

        public int Angle
        {
            get { return _angle; }
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    var h = AngleChanged;
                    if (h != null)
                    {
                        h(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// True when exactly one of the horizontal and vertical flips is on: flipped horizontally
        /// only gives true, flipped both ways gives false.
        /// </summary>
        public bool IsReverse { get; private set; }

        /// <summary>
        /// A feature created for a Ray starts at that ray's InitializeAngle; for any other item the
        /// angle stays 0.
        /// </summary>
        public RayFeature(Point point, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(point, refItem, xUnit, yUnit)
        {
            var refLine = refItem as Ray;
            if (refLine != null)
            {
                this.Angle = refLine.InitializeAngle;
            }
        }

        protected RayFeature()
        {

        }

        protected override void OnVisualAreaChanged()
        {
            base.OnVisualAreaChanged();

            if (HostArea != null)
            {
                // Recomputed only while a host area is attached; with no area the last value is
                // kept.
                IsReverse = HostArea.ViewPort.IsFlipHorizontal ^ HostArea.ViewPort.IsFlipVertical;
            }
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);

            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Angle", Angle));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsReverse", IsReverse));
            }

            return element;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            // Missing attributes fall back to an angle of 0 and no reversal.
            Angle = SerializeHelper.ParseAttributeValue(xmlElement, "Angle", 0);
            IsReverse = SerializeHelper.ParseAttributeValue(xmlElement, "IsReverse", false);
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as RayFeature;
            if (feature != null)
            {
                return feature.Serialize(xmlDocument);
            }
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var rayFeature = new RayFeature();
                rayFeature.Initailize(xmlElement, null);
                return rayFeature;
            }
            return null;
        }
    }
}
