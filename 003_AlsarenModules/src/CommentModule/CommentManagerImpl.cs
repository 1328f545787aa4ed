/*
 * Coordinates comment annotations on the scan image. DoComment freezes the live image or pauses
 * the cine player, then opens the comment window. Handlers on the sequence manager and on the live
 * image's freeze state remove annotation adorners from visual areas, so they stay in step with the
 * entry sequence. Rotate turns the selected icon annotation and moves it to the end of the
 * sequence. Per-application frequent comment lists live in a static dictionary, reloaded from a
 * per-language XML file when the language changes and rewritten on each update. PostInitialize
 * must run first, since it fetches the scan image and sequence manager that the other members use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Collections;
namespace Alsaren.Modules.CommentModule
{
    public class CommentManagerImpl : ICommentManager, IPostInitialize
    {
        /// <summary>
        /// Each comment is stored followed by this mark, so ["A", "B"] becomes "A*B*". Splitting
        /// with RemoveEmptyEntries gives the two items back, and a comment that itself contains the
        /// mark comes back as two items.
        /// </summary>
        private const string Seprator = "*";
        /// <summary>
        /// Written into the comments file and compared on load; a file with any other version is
        /// ignored.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 0);
        /// <summary>
        /// Static, so every instance shares one table from comment key to joined comment string,
        /// filled for the current language only.
        /// </summary>
        private static readonly Dictionary<string, string> UserDefinedFrequentComments = new Dictionary<string, string>();
        protected IScanImage _scanImage;
        private ISequenceManager _sequenceManager;
        /// <summary>
        /// Win32 call that moves the screen cursor to screen pixel coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int SetCursorPos(int x, int y);
        #region Event

        public event EventHandler CommentsUpdated;

        public event EventHandler CommentWindowOpenedChanged;

        public event EventHandler CurrntCommentFinished;

        public event EventHandler<CursorMovedEventArgs> CursorMoved;

        public event EventHandler CommentRemoved;

        #endregion

        #region Property

        public bool IsCommentWindowOpened { get; protected set; }

        public bool IsCursorShow { get; set; }

        #endregion

        /// <summary>
        /// Icon annotation that Rotate acts on; DoComment and the window close handler reset it to
        /// null.
        /// </summary>
        public IconAnnotation ItemInRotation { get; set; }

        protected virtual void OnCurrntCommentFinished()
        {
            var handle = CurrntCommentFinished;
            if (handle != null)
            {
                handle(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCommentWindowOpenedChanged()
        {
            var handle = CommentWindowOpenedChanged;
            if (handle != null) handle(this, EventArgs.Empty);
        }


        #region IApp Member

        /// <summary>
        ///     Initializes the current Object.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // This first call loads the frequent comments for the current language before any
            // change notification arrives.
            OnSystemSettingLanguageChanged(null, null);
            systemSetting.Parameters["Language"].ValueChanged += OnSystemSettingLanguageChanged;
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Freeze tracking is attached only when a live visual exists at this point; without
            // one, comments are not cleared on unfreeze.
            if (_scanImage.LiveVisual != null)
            {
                _scanImage.LiveVisual.FreezedChanged += OnFreezedChanged;
            }
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            // These handlers make deleting or clearing sequence entries also take the matching
            // annotation adorners off the image.
            _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
            _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;
        }

        /// <summary>
        /// A value of 0 resets the orientation to 0; any other value is added, e.g. orientation 30
        /// and value 15 give 45. Returns false and changes nothing when no item is selected.
        /// </summary>
        public bool Rotate(int value)
        {
            if (null != ItemInRotation)
            {
                double angle = ItemInRotation.Orientation + value;
                ItemInRotation.Orientation = value == 0 ? 0 : angle;
                // Replayed items are left in place; other items are moved to the end of the
                // sequence through EditEntry.
                if (!ItemInRotation.IsReplayed)
                {
                    _sequenceManager.EditEntry(ItemInRotation);
                }
                return true;
            }
            return false;
        }


        #endregion

        #region Method - SequenceManager
        /// <summary>
        /// The sequence manager raises this before it empties its entries, so the annotations are
        /// still listed here. It runs while the sequence manager's processing is paused, so these
        /// adorner removals are not fed back into it.
        /// </summary>
        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            var commentsList = _sequenceManager.Entries.OfType<Annotation>().ToList();
            if (commentsList.Count == 0)
            {
                return;
            }
            foreach (var visualArea in _scanImage.CurrentVisuals.Values.SelectMany(x => x.VisualAreas))
            {
                // Walking backwards keeps RemoveAt from shifting adorners not yet visited.
                for (var i = visualArea.Adorners.Count - 1; i >= 0; i--)
                {
                    var comment = visualArea.Adorners[i] as Annotation;
                    if (comment != null)
                    {
                        var index = commentsList.FindIndex(x => x == comment);
                        if (index != -1)
                        {
                            visualArea.Adorners.RemoveAt(i);
                            // Each match is struck from the list, so the search ends once every
                            // listed annotation is removed. CommentRemoved is raised only in that
                            // case.
                            commentsList.RemoveAt(index);
                            if (commentsList.Count == 0)
                            {
                                OnCommentRemoved(null, null);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs inside the sequence manager's paused scope, before it drops its last entry unless a
        /// handler cancels.
        /// </summary>
        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            var annotation = e.Instance as Annotation;
            if (annotation != null)
            {
                foreach (var visual in _scanImage.CurrentVisuals.Values)
                {
                    foreach (var visualArea in visual.VisualAreas)
                    {
                        if (visualArea.Adorners.Remove(annotation))
                        {
                            // Only the inner loop ends here; the annotation is still searched for
                            // in the areas of each remaining visual.
                            break;
                        }
                    }
                }
            }
            // Raised whether or not the last entry was an annotation.
            OnCommentRemoved(null, null);
        }
        #endregion

        // Dispacting the event to global.
        protected virtual void OnCursorMoved(CursorMovedEventArgs e)
        {
            var handle = CursorMoved;
            if (handle != null) handle(this, e);
        }

        /// <summary>
        /// Acts only on unfreeze, and not while a clipboard image is being taken. Comments are kept
        /// when the CommentsRetainAfterUnfreeze setting exists and is true; otherwise they are
        /// cleared.
        /// </summary>
        private void OnFreezedChanged(object sender, EventArgs e)
        {
            IClipboardService clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            if (!_scanImage.LiveVisual.Freezed && !clipboardService.IsTakingClipImage)
            {
                var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSetting != null)
                {
                    var isCommentsRetainAfterUnfreeze = systemSetting.Parameters.TryGetItem("CommentsRetainAfterUnfreeze") as BoolParameter;
                    if (isCommentsRetainAfterUnfreeze != null && isCommentsRetainAfterUnfreeze.Value)
                    {
                        return;
                    }
                }
                ClearComments();
            }
        }

        // Delete all comments.
        public void ClearComments()
        {
            // Only visible areas are cleared. Each annotation adorner is removed and its sequence
            // entry is dropped too, walking backwards so that RemoveAt skips nothing.
            foreach (var visualArea in _scanImage.CurrentVisuals.Values.SelectMany(x => x.VisualAreas).Where(x => x.IsVisible))
            {
                for (int i = visualArea.Adorners.Count - 1; i >= 0; i--)
                {
                    var comment = visualArea.Adorners[i] as Annotation;
                    if (comment != null)
                    {
                        visualArea.Adorners.RemoveAt(i);
                        _sequenceManager.RemoveEntry(comment);
                    }
                }
            }
            // Raised even when no annotation was found.
            OnCommentRemoved(null, null);
        }

        /// <summary>
        /// Passes the received args through, so handlers get null from the callers in this class.
        /// </summary>
        private void OnCommentRemoved(object sender, EventArgs e)
        {
            var handle = CommentRemoved;
            if (handle != null) handle(this, e);
        }

        public virtual void DoComment()
        {
            ItemInRotation = null;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            IWindow commentWindow = uiService.CreateWindow("CommentWindow", null);
            IVisual visual = _scanImage.ActiveVisual;
            // A live visual is frozen; for any other visual, its cine player, if present, is
            // paused, so the image stays still while commenting.
            if (visual is ILiveVisual)
            {
                ((ILiveVisual) visual).Freezed = true;
            }
            else
            {
                var player = visual.CinePlayer;
                if (player != null)
                {
                    player.Pause();
                }
            }
            uiService.ShowUi(commentWindow);
            // The close handler unsubscribes itself, so each opened window's subscription is
            // released when that window closes.
            commentWindow.ViewModel.CloseViewResponded += CommentWindowCloseViewResponded;
            IsCommentWindowOpened = true;
            OnCommentWindowOpenedChanged();
        }

        public void FinishCurrentComment()
        {
            // Only raises CurrntCommentFinished; the work of finishing is left to its handlers.
            OnCurrntCommentFinished();
        }

        private void CommentWindowCloseViewResponded(object sender, EventArgs e)
        {
            ItemInRotation = null;
            // The sender must be a ModalUiViewModel; the cast throws otherwise.
            var viewModel = (ModalUiViewModel)sender;
            viewModel.CloseViewResponded -= CommentWindowCloseViewResponded;
            IsCommentWindowOpened = false;
            OnCommentWindowOpenedChanged();
        }

    #region User Define Frequent Comments
        /// <summary>
        /// Update a new or a exists user define comment
        /// </summary>
        /// <param name="application">application information of the target comment combine</param>
        /// <param name="comments">frequent comments list</param>
        public void UpdateComments(ApplicationInfo application, IEnumerable<string> comments)
        {
            try
            {
                // Saved under the key that includes OriginalId when present, which is the first
                // key GetComments looks up.
                string key = GetCommentKey(application, true);
                string value = comments.Aggregate(string.Empty, (sum, next) => sum + next + Seprator);
                // The in-memory table is updated before saving, so a failed save still leaves the
                // new list in use until the next reload.
                UserDefinedFrequentComments[key] = value;
                // The whole table is written, replacing the file for the current language.
                string filePath = GetUserDefineFilePath();
                SerializeHelper.XmlSerialize(UserDefinedFrequentComments.Select(pair =>
                    new LocaleItem() {Key = pair.Key, Value = pair.Value}).ToList(), filePath, CurrentVersion);
            }
            catch (Exception e)
            {
                // Errors are logged and not thrown to the caller.
                Logger.WriteLineError("Failed to save frequent comment list, category:{0}, application:{1}, error:{2}.", application.CategoryName, application.Id, e);
            }
        }

        /// <summary>
        /// Get frequent comments list for the application
        /// </summary>
        /// <param name="application"></param>
        /// <returns>return the list of comment</returns>
        public IEnumerable<string> GetComments(ApplicationInfo application)
        {
            try
            {
                string source;
                // Lookup order: the user key with OriginalId, then the key by OriginalId alone,
                // then the translation resource for that key. E.g. category Abd, Id 5 and
                // OriginalId 7 give Comments_Abd_5:7, then Comments_Abd_7. Without OriginalId,
                // both keys are Comments_Abd_5 and the second lookup is skipped.
                string sensitiveKey = GetCommentKey(application, true);
                string insensitiveKey = GetCommentKey(application, false);
                bool hasValue = UserDefinedFrequentComments.TryGetValue(sensitiveKey, out source);
                if (!hasValue && insensitiveKey != sensitiveKey)
                {
                    hasValue = UserDefinedFrequentComments.TryGetValue(insensitiveKey, out source);
                }
                if (!hasValue)
                {
                    source = TranslateHelper.Translate(insensitiveKey, true, false);
                    // Translate returning the key unchanged is taken to mean that no built-in list
                    // exists.
                    hasValue = insensitiveKey != source;
                }
                if (hasValue)
                {
                    return source.Split(new []{Seprator}, StringSplitOptions.RemoveEmptyEntries);
                }                
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed to get frequent comment list, category:{0}, application:{1}, error:{2}.", application.CategoryName, application.Id, e);
            }
            // Reached when nothing is found or an error was logged, so callers get an empty list,
            // not null.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Also called once from PostInitialize with null arguments. An empty language value leaves
        /// the table as it is and raises no CommentsUpdated.
        /// </summary>
        private void OnSystemSettingLanguageChanged(object sender, EventArgs e)
        {
            bool updated = false;
            var language = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters["Language"];
            if (!string.IsNullOrEmpty(language.GetAsString()))
            {
                LoadUserDefinedFrequentComments();
                updated = true;
            }

            if (updated)
            {
                var handle = CommentsUpdated;
                if (handle != null) handle(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Coordinates are truncated for the Win32 call, e.g. (10.7, 5.2) moves the cursor to (10,
        /// 5), while CursorMoved carries the unrounded point.
        /// </summary>
        public void MoveCursor(Point position)
        {
            SetCursorPos((int)position.X, (int)position.Y);
            OnCursorMoved(new CursorMovedEventArgs(position));
        }

        /// <summary>
        /// Gives the Comments user folder joined with the language name, falling back to English
        /// when the setting is missing or empty.
        /// </summary>
        private static string GetUserDefineFilePath()
        {
            var sm =  ServiceManager.Instance.GetService<ISystemSettingManager>();
            string root = sm.ParseUserFolderPath("Comments");
            string languageKey = "English";
            var language = sm.Parameters.TryGetItem("Language") as StringParameter;
            if (language != null && !string.IsNullOrEmpty(language.Value))
            {
                languageKey = language.Value;
            }
            return Path.Combine(root, languageKey);
        }

        /// <summary>
        /// Without OriginalId, both forms are Comments_{category}_{Id}. With it, the sensitive form
        /// appends :OriginalId, and the other form uses OriginalId in place of Id.
        /// </summary>
        private string GetCommentKey(ApplicationInfo application, bool userdefineSensitive)
        {
            string category = application.CategoryName;
            string key = string.Format("Comments_{0}_{1}", category, application.Id);
            if (!string.IsNullOrEmpty(application.OriginalId))
            {
                key = userdefineSensitive
                    ? string.Format("Comments_{0}_{1}:{2}", application.CategoryName, application.Id,
                        application.OriginalId)
                    : string.Format("Comments_{0}_{1}", application.CategoryName, application.OriginalId);
            }
            return key;
        }

        private static void LoadUserDefinedFrequentComments()
        {
            // Cleared first, so a missing, unreadable, empty or other-version file leaves no user
            // lists. A key repeated in the file keeps its last value.
            UserDefinedFrequentComments.Clear();
            string filePath = GetUserDefineFilePath();
            if (File.Exists(filePath))
            {
                try
                {
                    List<LocaleItem> items;
                    Version version;
                    if (SerializeHelper.XmlDeserialize(filePath, out items, out version) && items != null && items.Count > 0 && version == CurrentVersion)
                    {
                        foreach (var item in items)
                        {
                            UserDefinedFrequentComments[item.Key] = item.Value;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Failed to parse user defined frequent comment list file: {0}, exception:{1}", filePath, e.Message);
                }
            }
        }

        #endregion
    }
}
