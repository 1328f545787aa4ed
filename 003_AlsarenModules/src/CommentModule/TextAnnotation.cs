/*
 * Holds editable annotation text and saves and restores it, together with its position, as named
 * JSON-encoded properties. Content raises the annotation-changed event only when the text actually
 * differs. GetAdornerProperties pairs each value with PropertyToString, StringToProperty decodes
 * stored strings, and SetAdornerProperties applies the decoded values by name.
 */
using System.Collections.Generic;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.CommentModule
{
    public class TextAnnotation : Annotation, ISerializableAdorner
    {
        public static readonly string TypeName = "TextAnnotation";

        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                // Ordinal string comparison, so changing only letter case still counts as a change
                // and raises the event.
                if (_content != value)
                {
                    _content = value;
                    RaiseAnnotationChangedEvent();
                }
            }
        }

        /// <summary>
        /// Explicit implementation exposes the shared "TextAnnotation" name through the interface.
        /// </summary>
        string ISerializableAdorner.TypeName
        {
            get { return TypeName; }
        }

        #region Save & Restore
        public IList<AdornerProperty> GetAdornerProperties()
        {
            var adornerProperties = new List<AdornerProperty>
                                        {
                                            new AdornerProperty("TopLeft", TopLeft, PropertyToString),
                                            new AdornerProperty("Content", Content , PropertyToString),
                                        };
            return adornerProperties;
        }

        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            // Applied in list order; names other than TopLeft and Content are skipped silently.
            foreach (var adornerProperty in adornerProperties)
            {
                switch (adornerProperty.Name)
                {
                    case "TopLeft":
                        TopLeft = (Point)adornerProperty.Value;
                        break;
                    case "Content":
                        // ToString throws on a null Value; values decoded by StringToProperty are
                        // never null for Content, because null becomes an empty string.
                        Content = adornerProperty.Value.ToString();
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
                case "Content":
                    return SerializeHelper.JsonSerialize(propertyValue);
                default:
                    // Unknown names serialize to an empty string.
                    return string.Empty;
            }
        }

        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonDeSerialize(typeof (Point), propertyValue);
                case "Content":
                    var json = SerializeHelper.JsonDeSerialize(typeof(string), propertyValue);
                    // A JSON null, or a failed decode returning null, is turned into an empty
                    // string so the annotation always gets text.
                    if(json==null)
                    {
                        return string.Empty;
                    }
                    return json;
                default:
                    // Unknown names decode to null.
                    return null;
            }
        }
        #endregion
    }
}
