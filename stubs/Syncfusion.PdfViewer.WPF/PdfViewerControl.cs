// Stand-in for Syncfusion's PdfViewerControl: it cannot lay out PDF pages, so it shows a document
// handed to it as page images (PNG/JPEG streams), one under the other. Its template holds the
// PART_Toolbar and PART_OutlinePane parts callers look up.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// Shows a document's pages.
    /// </summary>
    public class PdfViewerControl : Control
    {
        /// <summary>
        /// Builds the template: toolbar, outline pane and a scrolling page list.
        /// </summary>
        public PdfViewerControl()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var toolbar = new FrameworkElementFactory(typeof(DocumentToolbar), "PART_Toolbar");
            toolbar.SetValue(DockPanel.DockProperty, Dock.Top);
            dock.AppendChild(toolbar);
            var outline = new FrameworkElementFactory(typeof(OutlinePane), "PART_OutlinePane");
            outline.SetValue(DockPanel.DockProperty, Dock.Left);
            dock.AppendChild(outline);
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            var pages = new FrameworkElementFactory(typeof(ItemsControl));
            pages.SetValue(ItemsControl.ItemsSourceProperty, Pages);
            scroll.AppendChild(pages);
            dock.AppendChild(scroll);
            Template = new ControlTemplate(typeof(PdfViewerControl)) { VisualTree = dock };
        }

        /// <summary>
        /// What the toolbar offers.
        /// </summary>
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        /// <summary>
        /// The pages shown.
        /// </summary>
        public ObservableCollection<Image> Pages { get; } = new ObservableCollection<Image>();

        /// <summary>
        /// Shows the given page images in place of what was shown.
        /// </summary>
        public void Load(IEnumerable<Stream> pageImages)
        {
            Pages.Clear();
            foreach (var stream in pageImages)
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                Pages.Add(new Image { Source = bitmap, Margin = new Thickness(8) });
            }
        }
    }
}
