using System;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a fixed picture (a logo, for example). While IsChanging (a drag or a new
    /// picture), size edits are not recorded one by one; the view records the whole change from
    /// OriginalWidth/OriginalHeight as one undo step.
    /// </summary>
    public class StaticImageViewModel : ReportElementViewModel, IImageViewModel
    {
        /// <summary>
        /// Wraps the picture.
        /// </summary>
        public StaticImageViewModel(StaticImage element, IElementViewModel parent) : base(element, parent)
        {
        }

        private StaticImage Image => (StaticImage)Element;

        /// <summary>
        /// Raised after Source changes.
        /// </summary>
        public event EventHandler SourceChanged;

        /// <summary>
        /// Raised after Width changes.
        /// </summary>
        public event EventHandler WidthChanged;

        /// <summary>
        /// The width before a drag or a picture change began.
        /// </summary>
        public double OriginalWidth { get; set; }

        /// <summary>
        /// The height before a drag or a picture change began.
        /// </summary>
        public double OriginalHeight { get; set; }

        /// <summary>
        /// The width fitted to a new picture.
        /// </summary>
        public double NewWidth { get; set; }

        /// <summary>
        /// The height fitted to a new picture.
        /// </summary>
        public double NewHeight { get; set; }

        /// <summary>
        /// The picture's bytes; a new picture set while IsChanging is one undo step together with
        /// the size change since OriginalWidth/OriginalHeight.
        /// </summary>
        public byte[] Source
        {
            get => Image.Source;
            set
            {
                if (IsChanging)
                {
                    var before = (StaticImage)Image.Clone();
                    before.Width = OriginalWidth;
                    before.Height = OriginalHeight;
                    Image.Source = value;
                    RecordUpdate(before);
                    OnPropertyChanged();
                }
                else
                {
                    Change(() => Image.Source = value);
                }
                SourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public double Width
        {
            get => Image.Width;
            set
            {
                Change(() => Image.Width = value);
                WidthChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public double Height
        {
            get => Image.Height;
            set => Change(() => Image.Height = value);
        }

        /// <summary>
        /// Records the resize from OriginalWidth/OriginalHeight to the given size as one undo step.
        /// </summary>
        public void AddStaticImageUoDoRedo(double width, double height)
        {
            var before = (StaticImage)Image.Clone();
            before.Width = OriginalWidth;
            before.Height = OriginalHeight;
            Image.Width = width;
            Image.Height = height;
            RecordUpdate(before);
        }
    }
}
