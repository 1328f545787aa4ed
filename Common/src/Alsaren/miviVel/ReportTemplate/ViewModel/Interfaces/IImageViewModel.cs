namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of an image element, sized in points.
    /// </summary>
    public interface IImageViewModel : IElementViewModel
    {
        /// <summary>
        /// The width in points.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// The height in points.
        /// </summary>
        double Height { get; set; }
    }
}
