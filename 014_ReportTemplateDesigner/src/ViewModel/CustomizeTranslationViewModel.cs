/*
 * Builds an editable table of customized translation keywords for a report template and writes it
 * back on close. The constructor adds a key column, two comment flag columns and one column per
 * language, then fills one row per distinct keyword from the template's comment sets, calculation
 * ids and element texts, tags and customized measures. While filling, it records which elements
 * use each keyword, so that ChangeKey can rename a keyword in those elements, in tags, measure
 * tags and calculation formulas, and can merge the row into another row that already holds the new
 * key. Commit rebuilds the template's translation maps and comment sets from the rows, and closing
 * the dialog queues Commit before the common measures are reinitialised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Each row holds a key, then the scan-comment and report-comment flags, then one text cell per
    /// language, in that column order.
    /// </summary>
    public class CustomizeTranslationViewModel : ModalPageViewModel
    {
        #region Static Methods

        /// <summary>
        /// Column titles are translated once per process, so the key and flag columns use the UI
        /// language in effect when the type is first used.
        /// </summary>
        static CustomizeTranslationViewModel()
        {
            CommentColumnName = TranslateHelper.Translate("AsScanComment");
            CommentReportColumnName = TranslateHelper.Translate("AsReportComment");
            KeyColumnName = TranslateHelper.Translate("KeywordBatchEdit");
        }

        #endregion

        #region Fields

        /// <summary>
        /// Maps each keyword to the elements that use it, so a rename can rewrite those elements;
        /// filled while rows are built in the constructor and moved to the new key on each rename.
        /// </summary>
        private readonly Dictionary<string, List<IElement>> _keyToElements =
            new Dictionary<string, List<IElement>>();

        /// <summary>
        /// The template whose keywords are edited; the constructor adds missing languages to it,
        /// and ChangeKey and Commit write changes into it.
        /// </summary>
        private readonly ReportTemplateDocument _template;

        private DataRowView _selectedItem;

        #endregion

        #region Constructors

        public CustomizeTranslationViewModel(ReportTemplateDocument template)
        {
            _template = template;

            AddCommentCommand = new ButtonCommand(OnAddComment);
            AddReportCommentCommand = new ButtonCommand(OnAddReportComment);

            // The view is taken before the columns are added; it reflects the table, so rows added
            // later appear in DataView.
            DataTable table = new DataTable();
            DataView = table.DefaultView;
            table.Columns.Add(KeyColumnName);
            table.Columns.Add(CommentColumnName, typeof(bool));
            table.Columns.Add(CommentReportColumnName, typeof(bool));

            // Every language the program supports gets its column, also in a template that has no
            // translation yet.
            foreach (string language in TranslateHelper.SupportedLanguages.Where(x => !template.CustomizeTranslation.ContainsKey(x)))
            {
                template.CustomizeTranslation.Add(language, new Dictionary<string, string>());
            }

            // Language columns follow the enumeration order of CustomizeTranslation.Keys, which
            // TryAddRow matches by reading Values in the same order.
            DataColumn[] columns = template.CustomizeTranslation.Keys
                .Select(x => new DataColumn(x)).ToArray();
            table.Columns.AddRange(columns);

            // Keys are added from comments, then calculation ids, then elements; TryAddRow skips a
            // key already present, so each keyword gets one row.
            template.CustomizeComments.Concat(template.CustomizeReportComments)
                .ToList()
                .ForEach(TryAddRow);

            template.CustomizeCalculations.Select(x => x.Id)
                .ToList()
                .ForEach(TryAddRow);

            // Only this pass fills _keyToElements, because only elements are rewritten by name
            // during a rename.
            template.GetAllElements()
                .ToList()
                .ForEach(TryAddRows);
        }

        #endregion

        #region Properties

        public ButtonCommand AddCommentCommand { get; }

        public ButtonCommand AddReportCommentCommand { get; }

        public static string CommentColumnName { get; }

        public static string CommentReportColumnName { get; }

        public DataView DataView { get; }

        public static string KeyColumnName { get; }

        public DataRowView SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Change notification is raised only for a different row view, so setting the same
                // selection again is silent.
                if (!Equals(_selectedItem, value))
                {
                    _selectedItem = value;
                    OnPropertyChanged(() => SelectedItem);
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The commit is queued on the dispatcher, so it runs after base.OnExecuteClose returns;
        /// Commit comes first so ReinitCommonMeasures sees the committed ids.
        /// </summary>
        protected override void OnExecuteClose(object o)
        {
            // Callback after modal dialog of Close() is hided.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
            {
                Commit();
                ReinitCommonMeasures();
            }));
            base.OnExecuteClose(o);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false when the new key is blank or the merge is refused, so the caller can keep
        /// the old key; an unchanged key returns true with no work.
        /// </summary>
        public bool ChangeKey(DataRow row, string newKey)
        {
            if (!IsValidKey(newKey))
            {
                return false;
            }

            string oldKey = (string)row[KeyColumnName];
            if (oldKey == newKey)
            {
                return true;
            }

            // MergeRow may delete this row and fold its values into the existing row with newKey.
            if (!MergeRow(row, newKey))
            {
                return false;
            }

            // Elements are rewritten only if they are indexed under the old key; their entries then
            // move to the new key.
            if (_keyToElements.TryGetValue(oldKey, out List<IElement> elements))
            {
                elements.ForEach(x => ChangeKey(x, oldKey, newKey));
                _keyToElements.Remove(oldKey);
                if (_keyToElements.TryGetValue(newKey, out List<IElement> existing))
                {
                    // Except keeps an element that is already indexed under the new key from being
                    // listed twice after the merge.
                    existing.AddRange(elements.Except(existing).ToList());
                }
                else
                {
                    _keyToElements[newKey] = elements;
                }
            }

            // Calculations are always checked, since their ids and formulas can use the key
            // without any element referring to it.
            _template.CustomizeCalculations.ToList()
                .ForEach(x => ChangeKey(x, oldKey, newKey));

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the first matching item is replaced: for items { "A", "B", "A" } and oldKey "A" the
        /// result is { newKey, "B", "A" }.
        /// </summary>
        private static void ChangeKey(IList<string> items, string oldKey, string newKey)
        {
            int index = items.IndexOf(oldKey);
            if (index != -1)
            {
                items[index] = newKey;
            }
        }

        private static void ChangeKey(CustomizeCalculation calculation, string oldKey, string newKey)
        {
            if (calculation.Id == oldKey)
            {
                calculation.Id = newKey;
            }

            // The trailing "|" limits the match to the whole key: with oldKey "Rate",
            // "[ReportTemplate.Rate|x]" becomes "[ReportTemplate.NewRate|x]", but
            // "[ReportTemplate.Rate2|x]" is left unchanged.
            calculation.Formula = calculation.Formula?.Replace(
                "[ReportTemplate." + oldKey + "|",
                "[ReportTemplate." + newKey + "|");
        }

        /// <summary>
        /// Rewrites the element's own text or selector items, then its custom tag and measure tag,
        /// and refreshes the element and the template's current-element state.
        /// </summary>
        private void ChangeKey(IElement element, string oldKey, string newKey)
        {
            if (element is IStaticText staticText)
            {
                if (staticText.Text == oldKey)
                {
                    staticText.Text = newKey;
                }
            }
            else if (element is IMultiSelected multiSelected)
            {
                ChangeKey(multiSelected.Items, oldKey, newKey);
            }
            else if (element is ISingleSelected singleSelected)
            {
                ChangeKey(singleSelected.Items, oldKey, newKey);
            }

            element.UpdateElementProperty(element);
            _template.RaiseCurrentElementChanged();

            // Tag.
            ElementTag elementTag = element.Tag;
            // Default tags are shared and never renamed; a custom tag named after the old key is
            // removed from the template.
            if (elementTag != null && !ElementTag.DefaultTags.Contains(elementTag) &&
                elementTag.Name == oldKey)
            {
                _template.RemoveTag(elementTag);

                // An existing tag with the new name is reused, so two elements renamed to the same
                // key end up sharing one tag instead of creating duplicates.
                if (!_template.Tags.TryGetValue(newKey, out ElementTag newTag))
                {
                    newTag = new ElementTag(Guid.NewGuid().ToString(),
                        newKey,
                        false,
                        elementTag.ElementTagType);
                    _template.AddTag(newTag);
                }

                element.Tag = newTag;
            }

            MeasureTag measureTag = element.MeasureTag;
            // Measure tags refer to keywords with the "ReportTemplate." prefix, e.g. key "Rate" is
            // matched as "ReportTemplate.Rate".
            string oldUserId = "ReportTemplate." + oldKey;
            string newUserId = "ReportTemplate." + newKey;
            if (measureTag?.UserId == oldUserId)
            {
                measureTag.UserId = newUserId;
            }

            // When OutputV2 matches, the calculation id and output are set to the new prefixed id,
            // and the base type gets the bare key.
            if (measureTag?.OutputV2 == oldUserId)
            {
                measureTag.CalculationId = measureTag.OutputV2 = newUserId;
                measureTag.BaseType = newKey;
            }
        }

        /// <summary>
        /// Writes the rows back into the template: one key-to-text map per language, and the
        /// comment sets.
        /// </summary>
        internal void Commit()
        {
            // Each language map is rebuilt from scratch, so keys whose text was cleared or whose
            // row was merged away are dropped.
            _template.CustomizeTranslation = _template.CustomizeTranslation.Keys.ToDictionary(
                x => x,
                GetDictionary);

            // A key goes into a comment set only when its flag cell is true; rows with both flags
            // false are kept only through the language maps.
            _template.CustomizeComments = new HashSet<string>(
                DataView.Table.AsEnumerable().Where(x => (bool)x[CommentColumnName])
                    .Select(x => x[KeyColumnName].ToString()));
            _template.CustomizeReportComments = new HashSet<string>(
               DataView.Table.AsEnumerable().Where(x => (bool)x[CommentReportColumnName])
                   .Select(x => x[KeyColumnName].ToString()));
        }

        /// <summary>
        /// The designer page's common measures list the calculations under their committed ids.
        /// </summary>
        private static void ReinitCommonMeasures()
        {
            // Does nothing when the main window's data context is not the designer page view
            // model.
            ReportTemplateDesignerPageViewModel viewModel =
                Application.Current.MainWindow?.DataContext as ReportTemplateDesignerPageViewModel;
            viewModel?.TagSettingGroupViewModel.CommonMeasureTagSettingViewModel.ReinitCommon();
        }

        private Dictionary<string, string> GetDictionary(string language)
        {
            // Rows whose cell for this language is blank are skipped; an empty DBNull cell gives
            // "" through ToString and is excluded as well.
            return DataView.Table.AsEnumerable().Where(x => IsValidKey(x[language].ToString())).ToDictionary(
                x => x[KeyColumnName].ToString(),
                x => x[language].ToString());
        }

        private static bool IsValidKey(string key)
        {
            // Null, empty and whitespace-only keys are invalid: for null the lifted comparison
            // yields false.
            return key?.Trim().Length > 0;
        }

        private bool MergeRow(DataRow row, string newKey)
        {
            string oldKey = (string)row[KeyColumnName];
            DataTable table = DataView.Table;
            // The search for a duplicate excludes the row being renamed itself.
            DataRow duplicate = table.Select().FirstOrDefault(x => !ReferenceEquals(x, row) &&
                x[KeyColumnName].ToString() == newKey);
            if (duplicate == null)
            {
                return true;
            }

            AppManager uc = AppManager.Instance;
            // Two calculations cannot share an id, so a merge where both keys are calculation ids
            // is refused with a warning.
            if (_template.CustomizeCalculations.Any(x => x.Id == oldKey) &&
                _template.CustomizeCalculations.Any(x => x.Id == newKey))
            {
                uc.GetManager<IUiManager>()
                    .ShowMessageBox("Warning",
                        "CannotCreateDuplicateCalculation",
                        MessageBoxButtonEnum.OK);
                return false;
            }

            // Ask user wether merge or not.
            if (Alsaren.IUS.Common.Client.Enums.MessageBoxResult.Yes !=
                uc.GetManager<IUiManager>().ShowMessageBox("Question",
                    "ConfirmToMergeDuplicateKeyword",
                    MessageBoxButtonEnum.YesNo))
            {
                return false;
            }

            DataColumnCollection columns = table.Columns;

            // The existing row keeps its own values; a cell that is DBNull or false is filled from
            // the renamed row. For example, existing flags false and text "A" with renamed row
            // flags true and text "B" give flags true and text "A".
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != columns[KeyColumnName].Ordinal)
                {
                    if (duplicate[i] == DBNull.Value || duplicate[i].Equals(false))
                    {
                        duplicate[i] = row[i];
                    }
                }
            }

            // The renamed row is removed, and selection is moved to the surviving row once the
            // current dispatcher work finishes.
            row.Delete();
            Dispatcher.CurrentDispatcher.BeginInvoke((Action<DataRow>)UpdateSelect,
                duplicate);
            return true;
        }

        private void OnAddComment(object obj)
        {
            OnAddComment(CommentColumnName);
        }

        /// <summary>
        /// Adds a row with the first free name "NewComment1", "NewComment2" and so on; with
        /// NewComment1 and NewComment3 taken it picks NewComment2, and it marks only the given flag
        /// column true.
        /// </summary>
        private void OnAddComment(string columnName)
        {
            // The dictionary is used only as a set of existing keys for the free-name search.
            Dictionary<string, string> keyToTemplate = DataView.Table.AsEnumerable()
                .Select(x => x[KeyColumnName].ToString())
                .ToDictionary(
                    x => x,
                    x => x);
            for (int i = 0;; i++)
            {
                string key = "NewComment" + (i + 1);
                if (!keyToTemplate.ContainsKey(key))
                {
                    DataRowView view = DataView.AddNew();
                    DataRow row = view.Row;
                    row[KeyColumnName] = key;
                    // Both flags are set false first so neither stays DBNull, which Commit's bool
                    // casts would not accept.
                    row[CommentColumnName] =
                        row[CommentReportColumnName] = false;
                    row[columnName] = true;
                    view.EndEdit();
                    SelectedItem = view;
                    break;
                }
            }
        }

        private void OnAddReportComment(object obj)
        {
            OnAddComment(CommentReportColumnName);
        }

        /// <summary>
        /// Existing comment flags and per-language texts for the key are read from the template; a
        /// language without the key gets a null cell.
        /// </summary>
        private void TryAddRow(string key)
        {
            if (DataView.Table.AsEnumerable().Any(x => x[KeyColumnName].ToString() == key))
            {
                return;
            }

            bool scanComment = _template.CustomizeComments.Contains(key);
            bool reportComment = _template.CustomizeReportComments.Contains(key);
            object[] customizeTranslations = _template.CustomizeTranslation.Values
                .Select(x =>
                {
                    if (!x.TryGetValue(key, out string name))
                    {
                        return null;
                    }

                    return name;
                })
                .ToArray();
            // The key and the two flags are put in front so the array matches the column order set
            // in the constructor.
            customizeTranslations =
                new object[] { key, scanComment, reportComment }.Concat(
                    customizeTranslations).ToArray();
            DataView.Table.Rows.Add(customizeTranslations);
        }

        /// <summary>
        /// Collects every keyword an element uses: static text, selector items, a custom tag's name
        /// and a customized measure tag's id without prefix.
        /// </summary>
        private void TryAddRows(IElement element)
        {
            List<string> keys = new List<string>();
            if (element is IStaticText staticText)
            {
                keys.Add(staticText.Text);
            }
            else if (element is IMultiSelected multiSelected)
            {
                keys.AddRange(multiSelected.Items);
            }
            else if (element is ISingleSelected singleSelected)
            {
                keys.AddRange(singleSelected.Items);
            }

            ElementTag elementTag = element.Tag;
            if (elementTag != null && !ElementTag.DefaultTags.Contains(elementTag))
            {
                keys.Add(elementTag.Name);
            }

            MeasureTag measureTag = element.MeasureTag;
            if (measureTag != null && measureTag.IsCustomize)
            {
                keys.Add(measureTag.UserIdWithoutPrefix);
            }

            foreach (string key in keys)
            {
                if (!IsValidKey(key))
                {
                    continue;
                }

                // An element listed under a key once per occurrence, so a selector with the same
                // item twice is recorded twice.
                if (_keyToElements.TryGetValue(key, out List<IElement> elements))
                {
                    elements.Add(element);
                }
                else
                {
                    _keyToElements[key] = new List<IElement> { element };
                }

                TryAddRow(key);
            }
        }

        private void UpdateSelect(DataRow duplicate)
        {
            // Selection becomes null if the row is no longer present in the view.
            SelectedItem = DataView.OfType<DataRowView>().FirstOrDefault(x => x.Row == duplicate);
        }

        #endregion
    }
}
