using System;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of the list of exam images the report fills in.
    /// </summary>
    public class InputImageListViewModel : ReportElementViewModel, IBlockViewModel, IInputElementViewModel
    {
        /// <summary>
        /// Wraps the image list.
        /// </summary>
        public InputImageListViewModel(InputImageList element, IElementViewModel parent) : base(element, parent)
        {
        }

        private InputImageList List => (InputImageList)Element;

        /// <summary>
        /// Images per row.
        /// </summary>
        public int Column
        {
            get => List.Column;
            set
            {
                Change(() => List.Column = value);
                OnColumnChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after Column changes (the settings panel fits the image size to it).
        /// </summary>
        public event EventHandler OnColumnChanged;

        /// <summary>
        /// Each image's width in points.
        /// </summary>
        public double ImageWidth
        {
            get => List.ImageWidth;
            set => Change(() => List.ImageWidth = value);
        }

        /// <summary>
        /// Each image's height in points.
        /// </summary>
        public double ImageHeight
        {
            get => List.ImageHeight;
            set => Change(() => List.ImageHeight = value);
        }

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            return Tag != null;
        }
    }
}
