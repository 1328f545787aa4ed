using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a fixed picture (a logo, for example).
    /// </summary>
    public class StaticImageViewModel : ReportElementViewModel, IImageViewModel
    {
        /// <summary>
        /// Wraps the picture.
        /// </summary>
        public StaticImageViewModel(StaticImage element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The picture's bytes.
        /// </summary>
        public byte[] Source
        {
            get => ((StaticImage)Element).Source;
            set => Change(() => ((StaticImage)Element).Source = value);
        }

        /// <inheritdoc />
        public double Width
        {
            get => ((StaticImage)Element).Width;
            set => Change(() => ((StaticImage)Element).Width = value);
        }

        /// <inheritdoc />
        public double Height
        {
            get => ((StaticImage)Element).Height;
            set => Change(() => ((StaticImage)Element).Height = value);
        }
    }
}
