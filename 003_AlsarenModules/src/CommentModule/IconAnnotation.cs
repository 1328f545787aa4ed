/*
 * Gives an annotation an arrow shape and saves and restores it as named, JSON-encoded properties.
 * Assigning ArrowOrientation rebuilds Geometry from a new Arrow, so shape and orientation stay in
 * step. GetAdornerProperties hands out TopLeft, Orientation and ArrowOrientation, each paired with
 * PropertyToString as its encoder. StringToProperty decodes the stored strings into typed values,
 * and SetAdornerProperties applies them by name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using System.Windows;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.CommentModule
{
    public class IconAnnotation : Annotation, ISerializableAdorner
    {
        public static readonly string TypeName = "IconAnnotation";
        private ArrowOrientation _arrowOrientation;
        private double _orientation;

        /// <summary>
        /// Explicit implementation so callers that only hold the interface still get the shared
        /// "IconAnnotation" name.
        /// </summary>
        string ISerializableAdorner.TypeName
        {
            get { return TypeName; }
        }
        public IconAnnotation(ArrowOrientation arrowOrientation)
        {
            ArrowOrientation = arrowOrientation;
        }

        /// <summary>
        /// Geometry stays null here until ArrowOrientation is assigned, for example by
        /// SetAdornerProperties.
        /// </summary>
        private IconAnnotation()
        {
        }

        public Geometry Geometry { get; private set; }

        public ArrowOrientation ArrowOrientation
        {
            get { return _arrowOrientation; }
            private set
            {
                _arrowOrientation = value;
                // Geometry is rebuilt on every assignment, even when the orientation is unchanged,
                // and no change event is raised.
                Geometry = new Arrow(_arrowOrientation).Geometry;
            }
        }

        public Uri Uri { get; private set; }

        public double Orientation
        {
            get { return _orientation; }
            set
            {
                // Raises the change event only when the angle really changes, so setting 30.0
                // twice notifies once.
                if (_orientation != value)
                {
                    _orientation = value;
                    RaiseAnnotationChangedEvent();
                }
            }
        }

        #region Save & Restore
        public IList<AdornerProperty> GetAdornerProperties()
        {
            var adornerProperties = new List<AdornerProperty>
                                        {
                                            new AdornerProperty("TopLeft", TopLeft, PropertyToString),
                                            new AdornerProperty("Orientation", Orientation, PropertyToString),
                                            new AdornerProperty("ArrowOrientation", (int)ArrowOrientation, PropertyToString),
                                        };
            return adornerProperties;
        }

        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            // Properties are applied in list order, so if both Uri and ArrowOrientation appear,
            // the later one decides the orientation. Unknown names are ignored.
            foreach (var adornerProperty in adornerProperties)
            {
                switch (adornerProperty.Name)
                {
                    case "TopLeft":
                        TopLeft = (Point)adornerProperty.Value;
                        break;
                    case "Uri":
                        var uri = (Uri)adornerProperty.Value;
                        //兼容
                        string newUri = IconRepository.GetIconImage(IconEnum.Mark);
                        // A stored Uri is not kept in the Uri property; it only chooses the arrow:
                        // Up when it equals the Mark icon image URI, otherwise LeftTop.
                        ArrowOrientation = uri.AbsoluteUri == newUri ? ArrowOrientation.Up : ArrowOrientation.LeftTop;
                        break;
                    case "Orientation":
                        Orientation = (double)adornerProperty.Value;
                        break;
                    case "ArrowOrientation":
                        // Enum.ToObject accepts the int produced by StringToProperty and maps it
                        // to ArrowOrientation without range checking.
                        ArrowOrientation = (ArrowOrientation)Enum.ToObject(typeof(ArrowOrientation), adornerProperty.Value);
                        break;
                    default:
                        break;
                }
            }
        }

        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "Uri":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "Orientation":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "ArrowOrientation":
                    return SerializeHelper.JsonSerialize(propertyValue);
                default:
                    // Unknown names give an empty string rather than an exception.
                    return string.Empty;
            }
        }

        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonDeSerialize(typeof(Point), propertyValue);
                case "Uri":
                    return SerializeHelper.JsonDeSerialize(typeof(Uri), propertyValue);
                case "Orientation":
                    return SerializeHelper.JsonDeSerialize(typeof(double), propertyValue);
                case "ArrowOrientation":
                    // Decoded as int, not as the enum, to match the int cast used when saving.
                    return SerializeHelper.JsonDeSerialize(typeof(int), propertyValue);
                default:
                    // Unknown names give null; SetAdornerProperties ignores such names anyway.
                    return null;
            }
        }
        #endregion
    }
}
