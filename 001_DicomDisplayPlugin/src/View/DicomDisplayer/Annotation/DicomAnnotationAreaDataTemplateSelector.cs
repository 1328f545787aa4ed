/*
 * Picks the data template for each annotation view model by its runtime type, mapping ellipse,
 * arrow and text items to resources found from the container upward. Any other item, or a
 * container that is not a FrameworkElement, gets null.
 */
namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    using System.Windows;
    using System.Windows.Controls;

    using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;

    /// <summary>
    /// 标注区域 模板选择器
    /// </summary>
    public class DicomAnnotationAreaDataTemplateSelector : DataTemplateSelector
    {
        private const string AnnotationEllipseTemplate = "AnnotationEllipseTemplate";
        private const string AnnotationArrowTemplate = "AnnotationArrowTemplate";
        private const string AnnotationTextTemplate = "AnnotationTextTemplate";


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }
            if (item is AnnotationEllipseItemViewModel)
            {
                // FindResource throws when the key is missing, and the as cast turns a resource of
                // another type into null.
                return element.FindResource(AnnotationEllipseTemplate) as DataTemplate;
            }

            if (item is AnnotationArrowItemViewModel)
            {
                return element.FindResource(AnnotationArrowTemplate) as DataTemplate;
            }

            if (item is AnnotationTextItemViewModel)
            {
                return element.FindResource(AnnotationTextTemplate) as DataTemplate;
            }
            return null;
        }
    }
}
