using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// Interaction logic for StaticImageView.xaml
    /// </summary>
    public partial class StaticImageView
    {
        /// <summary>
        /// The _wrap panel parent contain this control
        /// </summary>
        private WrapPanel _wrapPanelParent;
        /// <summary>
        /// The _image rio it is width / height of image
        /// </summary>
        private double _imageRio;
        /// <summary>
        /// The _max width is be used to resolve out of range when resize image
        /// </summary>
        private double _maxWidth;
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticImageView" /> class.
        /// </summary>
        public StaticImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when [mouse left button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selecting this element makes it the page's current element and marks the click
            // handled so it does not also reach the containers.
            if (DataContext is StaticImageViewModel imageModel)
            {
                var mainWindow = UIHelper.FindVisualParent<MainWindow>(this);
                if (mainWindow.DataContext is ReportTemplateDesignerPageViewModel pageViewModel)
                {
                    pageViewModel.CurrentElement = imageModel;
                    Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Occurs when [drag delta] in right bottom control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void RightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb?.Parent is Grid)
            {
                if (DataContext is StaticImageViewModel imageModel)
                {
                    var width = 0.0;
                    // Width is kept at least 20 units; past the limit from GetMaxWidth it is set 4
                    // units under that limit, and it never exceeds the panel's width.
                    if (img.Width + e.HorizontalChange < 20)
                    {
                        width = 20;
                    }
                    else if (_maxWidth > 0.0 && img.Width + e.HorizontalChange > _maxWidth)
                    {
                        width = _maxWidth - 4;
                    }
                    else
                    {
                        width = img.Width + e.HorizontalChange;
                    }

                    // Height is derived from the width and the stored ratio, so dragging
                    // vertically alone never changes the size; only the horizontal change counts.
                    var tempWidth = Math.Min(width, _wrapPanelParent.ActualWidth);
                    img.Width = tempWidth;
                    img.Height = tempWidth / _imageRio;
                    // Screen units are converted to points at 3/4 (96 units per inch vs 72 points
                    // per inch), e.g. a 200-unit-wide image is stored as 150 points.
                    imageModel.Width = (img.Width * 3) / 4;
                    imageModel.Height = (img.Height * 3) / 4;
                }
            }
        }

        /// <summary>
        /// Occurs when [drag delta] in left top control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void LeftTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb?.Parent is Grid)
            {
                if (DataContext is StaticImageViewModel imageModel)
                {
                    var width = 0.0;
                    // On the left-hand handles a drag to the left (negative change) widens the
                    // image, so the change is subtracted.
                    if (img.Width - e.HorizontalChange < 20)
                    {
                        width = 20;
                    }
                    else if (_maxWidth > 0.0 && img.Width - e.HorizontalChange > _maxWidth)
                    {
                        width = _maxWidth - 4;
                    }
                    else
                    {
                        width = img.Width - e.HorizontalChange;
                    }

                    var tempWidth = Math.Min(width, _wrapPanelParent.ActualWidth);
                    img.Width = tempWidth;
                    img.Height = tempWidth / _imageRio;
                    imageModel.Width = (img.Width * 3) / 4;
                    imageModel.Height = (img.Height * 3) / 4;
                }
            }
        }

        /// <summary>
        /// Occurs when [drag delta] in left bottom control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void LeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb?.Parent is Grid)
            {
                if (DataContext is StaticImageViewModel imageModel)
                {
                    var width = 0.0;
                    // Same rule as the top-left handle: moving left widens the image.
                    if (img.Width - e.HorizontalChange < 20)
                    {
                        width = 20;
                    }
                    else if (_maxWidth > 0.0 && img.Width - e.HorizontalChange > _maxWidth)
                    {
                        width = _maxWidth - 4;
                    }
                    else
                    {
                        width = img.Width - e.HorizontalChange;
                    }

                    var tempWidth = Math.Min(width, _wrapPanelParent.ActualWidth);
                    img.Width = tempWidth;
                    img.Height = tempWidth / _imageRio;
                    imageModel.Width = (img.Width * 3) / 4;
                    imageModel.Height = (img.Height * 3) / 4;
                }
            }
        }

        /// <summary>
        /// Occurs when [drag delta] in right top control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void RightTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb?.Parent is Grid)
            {
                if (DataContext is StaticImageViewModel imageModel)
                {
                    var width = 0.0;
                    // Same rule as the bottom-right handle: moving right widens the image.
                    if (img.Width + e.HorizontalChange < 20)
                    {
                        width = 20;
                    }
                    else if (_maxWidth > 0.0 && img.Width + e.HorizontalChange > _maxWidth)
                    {
                        width = _maxWidth - 4;
                    }
                    else
                    {
                        width = img.Width + e.HorizontalChange;
                    }

                    var tempWidth = Math.Min(width, _wrapPanelParent.ActualWidth);
                    img.Width = tempWidth;
                    img.Height = tempWidth / _imageRio;
                    imageModel.Width = (img.Width * 3) / 4;
                    imageModel.Height = (img.Height * 3) / 4;
                }
            }
        }

        /// <summary>
        /// Grids the mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            thbLeftTop.Visibility = Visibility.Hidden;
            thbLeftBottom.Visibility = Visibility.Hidden;
            thbRightBottom.Visibility = Visibility.Hidden;
            thbRightTop.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Grids the mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            thbLeftTop.Visibility = Visibility.Visible;
            thbLeftBottom.Visibility = Visibility.Visible;
            thbRightBottom.Visibility = Visibility.Visible;
            thbRightTop.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is StaticImageViewModel imageModel)
            {
                // Nothing is subscribed when there is no enclosing WrapPanel, so the resize
                // handlers, which read _wrapPanelParent, rely on this lookup having found one.
                _wrapPanelParent = UIHelper.FindVisualParent<WrapPanel>(this);
                if (_wrapPanelParent != null)
                {
                    imageModel.SourceChanged += OnSourceChanged;
                    // Called once directly so the initial size is applied before any source change
                    // is raised.
                    OnSourceChanged(imageModel, EventArgs.Empty);
                    imageModel.WidthChanged += StaticImageViewModel_WidthChanged;
                }
            }
        }

        /// <summary>
        /// Statics the image view model width changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void StaticImageViewModel_WidthChanged(object sender, EventArgs e)
        {
            if (DataContext is StaticImageViewModel imageModel)
            {
                // The reverse of the drag conversion, points times 4/3, e.g. 150 points give 200
                // screen units.
                img.Width = (imageModel.Width * 4) / 3;
                img.Height = (imageModel.Height * 4) / 3;
            }
        }

        /// <summary>
        /// Called when [source changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSourceChanged(object sender, EventArgs e)
        {
            var imageModel = sender as StaticImageViewModel;
            if (imageModel != null)
            {
                // IsChanging is held true while the model's size is rewritten here, and reset at
                // the end.
                imageModel.IsChanging = true;
                // The ratio is taken from the model before any clamping, so every later resize
                // keeps the picture's original proportions; a zero height gives an infinite or
                // undefined ratio.
                _imageRio = imageModel.Width / imageModel.Height;
                var width = (imageModel.Width * 4) / 3;
                var height = (imageModel.Height * 4) / 3;
                // An image wider than the panel is scaled down to the panel width with its height
                // reduced by the same factor, and the model is written back in points so both
                // sides agree.
                if (width > _wrapPanelParent.ActualWidth)
                {
                    img.Width = _wrapPanelParent.ActualWidth;
                    img.Height = (_wrapPanelParent.ActualWidth * height) / width;
                    imageModel.Width = (_wrapPanelParent.ActualWidth * 3) / 4;
                    imageModel.Height = (img.Height * 3) / 4;
                }
                else
                {
                    img.Width = width;
                    img.Height = height;
                }

                imageModel.IsChanging = false;
            }
        }

        private void thbRightCenter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is StaticImageViewModel imageModel)
            {
                // Before the drag, the current size is kept as the original so the finished resize
                // can be recorded as one step for undo and redo.
                imageModel.IsChanging = true;
                imageModel.OriginalWidth = imageModel.Width;
                imageModel.OriginalHeight = imageModel.Height;
            }
        }

        private void thbRightCenter_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is StaticImageViewModel imageModel)
            {
                imageModel.IsChanging = false;
                // The size at release is recorded, pairing with the original stored when the
                // button went down.
                imageModel.AddStaticImageUoDoRedo(imageModel.Width, imageModel.Height);
            }
        }

        private void GetMaxWidth()
        {
            if (DataContext is StaticImageViewModel staticImageViewModel)
            {
                var paragraphView = UIHelper.FindVisualParent<ParagraphView>(this);
                // A limit is only worked out when other elements come before this one in the
                // paragraph; the first element is bounded by the panel width alone.
                if (paragraphView.DataContext is ParagraphViewModel paragraphViewModel
                    && paragraphViewModel.Elements
                        .Where(a => a.Index < staticImageViewModel.Index)
                        .ToList().Count > 0)
                {
                    var pointRelative = TranslatePoint(new Point(0, 0), paragraphView);
                    // At the paragraph's left edge no limit is set, leaving _maxWidth at 0, which
                    // the drag handlers treat as no limit.
                    if (pointRelative.X == 0)
                    {
                        return;
                    }

                    // The room left is the paragraph width minus this control's offset from its
                    // left edge, e.g. 600 wide at offset 150 leaves 450.
                    _maxWidth = paragraphView.ActualWidth - pointRelative.X;
                }
            }
        }

        private void thbLeftCenter_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The limit is reset on every drag start so one worked out for an earlier position is
            // never reused.
            _maxWidth = 0;
            GetMaxWidth();
        }
    }
}
