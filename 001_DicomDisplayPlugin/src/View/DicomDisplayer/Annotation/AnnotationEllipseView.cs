/*
 * Draws an ellipse annotation that fills the element's Width and Height, stroked in yellow and
 * stretched to fill.
 */
using System.Windows;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    /// <summary>
    /// AnnotationEllipseView 椭圆
    /// </summary>
    public sealed class AnnotationEllipseView : AnnotationShape
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AnnotationEllipseView()
            : base()
        {
            // These values are set locally in the constructor, so they take precedence over style
            // setters for the same properties.
            this.Stroke = Brushes.Yellow;
            this.Stretch = Stretch.Fill;
        }
        #endregion

        #region AnnotationShape Overrides

        /// <summary>
        /// DefiningGeometry
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                // The ellipse's bounds start at (0,0) and use the element's Width and Height, not
                // its actual size after layout.
                EllipseGeometry eg = new EllipseGeometry(
                    new Rect(
                        0.0,
                        0.0,
                        Width,
                        Height
                        ));
                return eg;
            }
        }
        #endregion
    }
}
