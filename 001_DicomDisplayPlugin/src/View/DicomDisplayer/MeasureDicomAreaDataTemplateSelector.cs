/*
 * Picks the DataTemplate for each measure or annotation item by testing the item against
 * view-model types in a fixed order. The key for the first match is looked up through the
 * container, whose resource lookup walks up the element tree to the application resources.
 */
using System.Windows;
using System.Windows.Controls;
using DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;

namespace DicomDisplayPlugin.View.DicomDisplayer
{
	/// <summary>
	/// 测量区域的信息选择器
	/// </summary>
	public class MeasureDicomAreaDataTemplateSelector
        : DataTemplateSelector
	{
		/// <summary>
		/// Each key must exist as a resource reachable from the item container, because
		/// FindResource throws when a key is not found.
		/// </summary>
		const string MeasureStraightLineTemplate = "MeasureDicomStraightLineTemplate";
		const string MeasureStandardLineTemplate = "MeasureDicomStandardLineTemplate";
		const string MeasureTraceLineTemplate = "MeasureDicomTraceLineTemplate";
		const string MeasureTraceAreaTemplate = "MeasureDicomTraceAreaTemplate";
		const string MeasureDicomPolylineTemplate = "MeasureDicomPolylineTemplate";
		const string AnnotationEllipseTemplate = "AnnotationEllipseTemplate";
		const string AnnotationArrowTemplate = "AnnotationArrowTemplate";
		const string AnnotationTextTemplate = "AnnotationTextTemplate";

		/// <summary>
		/// 选择
		/// </summary>
		/// <param name="item"></param>
		/// <param name="container"></param>
		/// <returns></returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var element = container as FrameworkElement;
			if (element != null)
			{
				if (item is IMeasureDicomStraightLineViewModel)
				{
					return element.FindResource(MeasureStraightLineTemplate) as DataTemplate;
				}
				if (item is IMeasureDicomStandardLineViewModel)
				{
					return element.FindResource(MeasureStandardLineTemplate) as DataTemplate;
				}
				// The first matching check wins, so an item that is both a trace area and a trace
				// line gets the area template.
				if (item is IMeasureDicomTraceAreaViewModel)
				{
					return element.FindResource(MeasureTraceAreaTemplate) as DataTemplate;
				}
				if (item is IMeasureDicomTraceLineViewModel)
				{
					return element.FindResource(MeasureTraceLineTemplate) as DataTemplate;
				}
				if( item is IMeasureDicomPolylineViewModel )
				{
					return element.FindResource(MeasureDicomPolylineTemplate) as DataTemplate;
				}
				if (item is AnnotationEllipseItemViewModel)
				{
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
			}
			// Reached for unmatched items or when the container is not a FrameworkElement;
			// returning null chooses no template here.
			return null;
		}
	}
}
