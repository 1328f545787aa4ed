using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a picture the report fills from its data.
    /// </summary>
    public class InputImageViewModel : ReportElementViewModel, IImageViewModel, IInputElementViewModel
    {
        /// <summary>
        /// Wraps the picture.
        /// </summary>
        public InputImageViewModel(InputImage element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <inheritdoc />
        public double Width
        {
            get => ((InputImage)Element).Width;
            set => Change(() => ((InputImage)Element).Width = value);
        }

        /// <inheritdoc />
        public double Height
        {
            get => ((InputImage)Element).Height;
            set => Change(() => ((InputImage)Element).Height = value);
        }

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            return Tag != null;
        }
    }
}
