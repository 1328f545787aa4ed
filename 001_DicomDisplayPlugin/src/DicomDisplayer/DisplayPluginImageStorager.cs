/*
 * Captures snapshots of off-screen WPF windows as PNG images, with one window per image category.
 * Callers give a category its content with Register, the window renders it, and Store turns the
 * rendered pixels into PNG bytes. Scan-image snapshots go to the local exam image manager supplied
 * through Initialize, tagged with the ids from CurrentExamData. A non-blank folder argument writes
 * a PNG file there instead. The single instance builds and shows its windows when the class is
 * first used, and the default store path reports a success or failure hint through the UI manager.
 */
namespace DicomDisplayPlugin.DicomDisplayer {

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using DisplayPlugin.Managers.Interfaces;
    using DisplayPlugin.Managers.Interfaces.Data;
    using Common.Interfaces;
    using DicomDisplayPlugin.Manager;
    using Alsaren.IUS.Common.Log;
    using Managers;
    using Alsaren.IUS.Common.Client.ViewModels;
    using Alsaren.miviVel.Common.Client.Managers.Interfaces;
    using IExamDataManager = Alsaren.miviVel.Common.Client.Managers.Interfaces.IExamDataManager;
    using ExamData = Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.ExamData;

    public class DisplayPluginImageStorager {

        #region Fields

        /// <summary>
        /// Receives the scan images; it is set only by Initialize, which must run before a scan
        /// image is stored, or Store reports SaveFailed.
        /// </summary>
        private IDisplayPluginLocalExamImageManager _locaImageManager;

        /// <summary>
        /// Holds one hidden snapshot window per category. The constructor fills it with ScanImage,
        /// ObGraph and WorkSheet, so those are the only keys that Register and Store accept.
        /// </summary>
        private Dictionary<ImageCategories, Window> _templates;

        private int _index;

        private IExamDataManager _examDataManager;

        #endregion Fields

        #region Properties

        public int Index {
            get {
                return _index;
            }
            set {
                _index = value;
            }
        }

        public VidExamData CurrentExamData { get; set; }

        #endregion Properties

        #region Singleton

        private static DisplayPluginImageStorager _instance = new DisplayPluginImageStorager();

        public static DisplayPluginImageStorager Instance {
            get {
                return _instance ?? (_instance = new DisplayPluginImageStorager());
            }
        }

        #endregion Singleton

        #region Methods

        /// <summary>
        /// Snapshots the scan-image window with no special folder, so the image goes to the local
        /// exam image manager.
        /// </summary>
        public void Store() {
            Store(ImageCategories.ScanImage);
        }

        public void Initialize(IDisplayPluginLocalExamImageManager locaImageManager) {
            _locaImageManager = locaImageManager;
        }

        private ExamData GetExamData() {
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();

            var examdataList = _examDataManager.ExamDatas.ToList();
            if (!examdataList.All(d => d.ExamRecordId != CurrentExamData.ExamRecordId)) {
                return examdataList.Find(d => d.ExamRecordId == CurrentExamData.ExamRecordId);
            }

            return null;
        }

        /// <summary>
        /// Builds the three snapshot windows; none has a border or a taskbar entry.
        /// </summary>
        private DisplayPluginImageStorager() {
            _templates = new Dictionary<ImageCategories, Window>();

            //hidden to the left - 5000 because user maybe set the second screen to the left of main screen with an offset. we offset the hidden window to a farther position
            _templates[ImageCategories.ScanImage] = new Window {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Left = -5000,
                Top = -2000,
                Title = "TakeSnapShot.TempWindow1",
                Visibility = Visibility.Hidden,
                Background = Brushes.Black,
            };
            // Has a fixed size, so ObGraph snapshots are 1035 by 690 pixels at the 96 DPI used
            // when rendering.
            _templates[ImageCategories.ObGraph] = new Window {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Width = 1035,
                Height = 690,
                Left = -5000,
                Top = -2000,
                Title = "TakeSnapShot.TempWindow2",
                Visibility = Visibility.Hidden,
            };
            // Sizes itself to its content like the scan window, but MinWidth keeps worksheet
            // snapshots at least 1035 pixels wide.
            _templates[ImageCategories.WorkSheet] = new Window {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                MinWidth = 1035,
                Left = -5000,
                Top = -2000,
                Title = "TakeSnapShot.WorkSheet.TempWindow",
                Visibility = Visibility.Hidden,
            };

            // Each window is shown once so WPF lays it out and gives it a real ActualWidth and
            // ActualHeight to render; the -5000/-2000 position keeps it out of sight.
            foreach (var window in _templates) {
                window.Value.Show();
            }
        }

        /// <summary>
        /// Replaces any earlier content of the category's window; a category without a window is
        /// only logged.
        /// </summary>
        public void Register(ImageCategories imageCategory, FrameworkElement content) {
            if (_templates.ContainsKey(imageCategory)) {
                _templates[imageCategory].Content = content;
            } else {
                Logger.WriteLineError("Invalid image category");
            }
        }

        /// <summary>
        /// Clears the window content; unknown categories are ignored without logging.
        /// </summary>
        public void Unregister(ImageCategories imageCategory) {
            if (_templates.ContainsKey(imageCategory)) {
                _templates[imageCategory].Content = null;
            }
        }

        /// <summary>
        /// Renders the category window and, by default, stores it for the current exam. Any
        /// exception on the way, such as a missing key in _templates, a null CurrentExamData or a
        /// skipped Initialize, is caught and shown as the SaveFailed hint.
        /// </summary>
        private void Store(ImageCategories imageCategory, string speicalFolder = "") {
            IUiManager uiManager = AppManager.Instance.GetManager<IUiManager>();
            try {
                var image = GenerateBmpFromSnapshotWindow(_templates[imageCategory]);
                if (image != null) {
                    // A non-blank folder skips both the exam store and the hint.
                    if (!string.IsNullOrWhiteSpace(speicalFolder)) {
                        SaveAs(image, speicalFolder);
                        return;
                    }
                    var examRecordId = CurrentExamData.ExamRecordId;
                    var systemId = CurrentExamData.Id;
                    var imageBytes = GetImageBytes(image);
                    // Only scan images reach the local exam image manager; the other categories
                    // still get the SaveSuccess hint.
                    if (imageCategory == ImageCategories.ScanImage) {
                        _locaImageManager.Store(new LocalExamImage(imageBytes, examRecordId, systemId));
                    }

                    uiManager.ShowHintMessage("SaveSuccess");
                }
            } catch (Exception) {
                uiManager.ShowHintMessage("SaveFailed");
            }
        }

        /// <summary>
        /// Creates the folder when it is missing, then writes the snapshot as a PNG under a random
        /// file name.
        /// </summary>
        private void SaveAs(BitmapSource image, string speicalFolder) {
            if (!Directory.Exists(speicalFolder)) {
                Directory.CreateDirectory(speicalFolder);
            }

            // Guid format N gives 32 hex digits without hyphens, so a name is OB_ followed by 32
            // upper-case characters and .png.
            var fileName = Path.Combine(speicalFolder, $"OB_{Guid.NewGuid().ToString("N").ToUpper()}.png");

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            var frame = BitmapFrame.Create(image);
            encoder.Frames.Add(frame);

            using (var stream = new MemoryStream()) {
                encoder.Save(stream);
                File.WriteAllBytes(fileName, stream.ToArray());
            }
        }

        /// <summary>
        /// Encodes the bitmap as a single-frame PNG and returns its bytes, the form handed to
        /// LocalExamImage.
        /// </summary>
        private byte[] GetImageBytes(BitmapSource image) {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            var frame = BitmapFrame.Create(image);
            encoder.Frames.Add(frame);

            using (var stream = new MemoryStream()) {
                encoder.Save(stream);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Renders the window at its laid-out size; the int casts truncate fractions, so a width of
        /// 1035.6 gives 1035 pixels.
        /// </summary>
        private BitmapSource GenerateBmpFromSnapshotWindow(Window window) {
            var image = new RenderTargetBitmap((int)window.ActualWidth, (int)window.ActualHeight, 96,
                                                96, PixelFormats.Pbgra32);

            image.Render(window);
            // Freezing makes the bitmap read-only, so it can be encoded and passed between
            // threads.
            image.Freeze();

            return image;
        }

        #endregion Methods
    }
}
