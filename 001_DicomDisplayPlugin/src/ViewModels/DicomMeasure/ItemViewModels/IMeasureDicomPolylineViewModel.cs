namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// Marks the view model of a polyline measurement, which picks its data template.
    /// </summary>
    public interface IMeasureDicomPolylineViewModel
    {
    }
}
