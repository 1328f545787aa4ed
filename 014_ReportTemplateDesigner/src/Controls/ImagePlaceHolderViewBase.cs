using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// Base of the image place holders: a picture (Source) standing for an image the report fills.
    /// </summary>
    public class ImagePlaceHolderViewBase : UserControl
    {
        /// <summary>
        /// The picture shown.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(ImageSource), typeof(ImagePlaceHolderViewBase), new PropertyMetadata(null));

        /// <summary>
        /// The picture shown.
        /// </summary>
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
