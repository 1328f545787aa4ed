namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// Marks the view model of a straight line measurement, which picks its data template.
    /// </summary>
    public interface IMeasureDicomStraightLineViewModel
    {
    }
}
