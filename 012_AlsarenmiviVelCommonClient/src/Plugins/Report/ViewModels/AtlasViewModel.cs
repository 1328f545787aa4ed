using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// An atlas of the report being edited, with the report's images for it.
    /// </summary>
    public class AtlasViewModel : Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels.AtlasViewModel, IInputElementViewModel
    {
        /// <summary>Shows the atlas with the report's images.</summary>
        public AtlasViewModel(AtlasElement atlas, ImageListElementValue value) : base(atlas, null)
        {
            Value = value;
        }

        /// <summary>The report's images.</summary>
        public ImageListElementValue Value { get; }

        /// <inheritdoc />
        public IElementValue GetElementValue() => Value;
    }
}
