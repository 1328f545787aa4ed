namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// Marks the view model of a trace area measurement, which picks its data template.
    /// </summary>
    public interface IMeasureDicomTraceAreaViewModel
    {
    }
}
