/*
 * Edits the custom calculations stored on a ReportTemplateDocument. The constructor copies the
 * document's calculations into Items, trims the tag-setting panels down to what a formula may
 * reference, and subscribes to their property changes so InsertFormulaCommand is re-evaluated.
 * Users add or remove calculations, select one, and build its Formula by inserting tag keys or
 * operator snippets over the current text selection. The new selection is queued on the dispatcher
 * and announced through FormulaTextSelectRequested. Verification parses the formula and checks
 * each referenced item against known units, and closing writes Items back to the document as a new
 * set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class CustomizeCalculationWindowViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Mode descriptions accepted by Simplify; filled once in the static constructor.
        /// </summary>
        private static readonly HashSet<string> AllowModes;

        /// <summary>
        /// Custom measure tags from the template open in the main window, captured once in the
        /// constructor; they filter the common panel's data and resolve "ReportTemplate."
        /// references in VerifyUnits.
        /// </summary>
        private readonly List<MeasureTag> _customizeMeasureTags;

        /// <summary>
        /// Text inserted into a formula for each patient-info tag; it also decides which general
        /// tags are offered and which PatientInfo references VerifyUnits accepts.
        /// </summary>
        private readonly Dictionary<ElementTag, string> _generalTagUnits;

        private ObservableCollection<CustomizeCalculationViewmodel> _items;

        private string _newItem;

        private CustomizeCalculationViewmodel _selectedItem;

        private KeyValuePair<string, string> _selectedUnit;

        #region Ctor

        static CustomizeCalculationWindowViewModel()
        {
            AllowModes = new HashSet<string> { "2D", "M", "Doppler" };
            // Unit keys left out of Units.
            HashSet<string> filters = new HashSet<string> { "week", "Tick", "fraction" };
            // Units maps each remaining unit key to its Description element, sorted by that
            // description; ToDictionary throws if two entries share a key.
            Units = MeasureXmlData.UnitExs.Where(x => !filters.Contains(x.Key))
                .ToDictionary(x => x.Key, x => MeasureXmlDataHelper.GetElementValue(x.Value, "Description"))
                .OrderBy(x => x.Value).ToList();
        }

        public CustomizeCalculationWindowViewModel(ReportTemplateDocument reportTemplateDocument)
        {
            ReportTemplateDocument = reportTemplateDocument;
            // A separate designer page view model, with a placeholder input-text element, supplies
            // the tag-setting group this window uses.
            ReportTemplateDesignerPageViewModel settingViewModel = new ReportTemplateDesignerPageViewModel()
            {
                CurrentElement = new InputTextViewModel(new InputText(new Paragraph(new ReportTemplateDocument())), null)
            };
            MeasureSettingGroup = settingViewModel.TagSettingGroupViewModel;
            MeasureSettingGroup.ResetCommand.IsVisible = false;

            _generalTagUnits = new Dictionary<ElementTag, string>
            {
                {ElementTag.BSA, "[BSA\"m2;PatientInfo\"]"},
                {ElementTag.PatientGA, "[GA\"day;PatientInfo\"]"},
                {ElementTag.PatientHeight, "[Height\"cm;PatientInfo\"]"},
                {ElementTag.HR, "[HR\"HR;PatientInfo\"]"},
                {ElementTag.PPSACoefficient, "[PPSA Coefficient\";PatientInfo\"]"},
                {ElementTag.PSA, "[PSA\"ng;PatientInfo\"]"},
                {ElementTag.PatientWeight, "[Weight\"kg;PatientInfo\"]"}
            };
            // The general tag list is edited in place: only tags with an entry in _generalTagUnits
            // stay, in their original order, and the first becomes selected, or null if none
            // remain.
            IList<ElementTag> tags = GeneralTagSettingViewModel.Tags;
            var filteredTags = tags.Where(x => _generalTagUnits.ContainsKey(x)).ToList();
            // filteredTags is already a List here; a lazy query over tags would be empty after
            // Clear.
            tags.Clear();
            filteredTags.ForEach(tags.Add);
            GeneralTagSettingViewModel.SelectedTag = tags.FirstOrDefault();
            GeneralTagSettingViewModel.AddCommand.IsVisible = false;

            MeasureSettingGroup.TagTypes.Remove(TagTypesEnum.DiagnosticEntryContent);

            AddCalculationCommand = new ButtonCommand(OnAddCalculation, "Add");
            InsertFormulaCommand = new ButtonCommand(OnInsertFormula, "Add", OnCanInsertFormula);
            RemoveCommand = new ButtonCommand(OnRemove, "Remove");
            VerifyCommand = new ButtonCommand(OnVerify, "Measure.Verify");
            Opertators = new List<ButtonCommand>
            {
                new ButtonCommand(OnOpertator, "sin(x)"),
                new ButtonCommand(OnOpertator, "cos(x)"),
                new ButtonCommand(OnOpertator, "tan(x)"),
                new ButtonCommand(OnOpertator, "atan(x)"),
                new ButtonCommand(OnOpertator, "min(x,y,...)"),
                new ButtonCommand(OnOpertator, "max(x,y,...)"),
                new ButtonCommand(OnOpertator, "sqrt(x)"),
                new ButtonCommand(OnOpertator, "pow(x,y)"),
                new ButtonCommand(OnOpertator, "exp(x)"),
                new ButtonCommand(OnOpertator, "ln(x)"),
                new ButtonCommand(OnOpertator, "log(x,y)"),
                new ButtonCommand(OnOpertator, "avg(x,y,...)"),
                new ButtonCommand(OnOpertator, "3.1415926"),
                new ButtonCommand(OnOpertator, "abs(x)")
            };

            // One wrapper per stored calculation, in the order the document's collection yields
            // them.
            IEnumerable<CustomizeCalculationViewmodel> elements = ReportTemplateDocument.CustomizeCalculations
                .Select(x => new CustomizeCalculationViewmodel(x));
            Items = new ObservableCollection<CustomizeCalculationViewmodel>(elements);

            // Selection changes in the common, other and general panels all feed
            // OnSettingPropertyChanged.
            CommonMeasureTagSettingViewModel.PropertyChanged += OnSettingPropertyChanged;
            CommonMeasureTagSettingViewModel.UserIdEditable = false;
            // The tags come from PageViewModel.TemplateDocument, the main window's template, not
            // from the reportTemplateDocument argument.
            _customizeMeasureTags = ReportTemplateDocumentHelper.GetTemplateMeasureElements(PageViewModel.TemplateDocument)
                                                                .Select(x => x.MeasureTag).Where(x => x.IsCustomize).ToList();
            // Writes back into the group: common data keeps only allowed modes with an empty
            // CalculationId that match one of the custom tags.
            CommonCategoryData =
                CommonCategoryData.Where(Simplify).Where(MatchCustomizeMeasureTags).ToArray();
            CommonMeasureTagSettingViewModel.Reinit(CommonCategoryData);
            OtherMeasureTagSettingViewModel.PropertyChanged += OnSettingPropertyChanged;
            // The other panel gets every Simplify-passing entry, without the custom-tag filter.
            MeasureXmlData[] datas = MeasureXmlData.XmlDatas.Where(Simplify).ToArray();
            OtherMeasureTagSettingViewModel.Reinit(datas);
            GeneralTagSettingViewModel.PropertyChanged += OnSettingPropertyChanged;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Matches on mode, base type and method; a null Method compares as "", so it matches data
        /// whose MethodId is "".
        /// </summary>
        private bool MatchCustomizeMeasureTags(MeasureXmlData data)
        {
            return _customizeMeasureTags.Any(x => x.Mode == data.ModeId && x.BaseType == data.TypeId && (x.Method ?? "") == data.MethodId);
        }

        /// <summary>
        /// Checks run in order: trim, invalid file-name characters, duplicate Id, empty. For
        /// example "  QA " becomes "QA"; if an item with Id "QA" exists, a hint is shown and
        /// nothing is added. Empty or null input only clears the selection and NewItem.
        /// </summary>
        private void OnAddCalculation(object obj)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            NewItem = NewItem?.Trim();
            // A null NewItem makes this comparison false, so it falls through to the empty check.
            if (NewItem?.IndexOfAny(invalidFileNameChars) > -1)
            {
                AppManager.Instance.GetManager<IUiManager>().ShowHintMessage("InvalidName");
                return;
            }
            if (Items.Any(x => x.Model.Id == NewItem))
            {
                AppManager.Instance.GetManager<IUiManager>().ShowHintMessage("CannotCreateDuplicateCalculation");
                return;
            }

            if (string.IsNullOrEmpty(NewItem))
            {
                SelectedItem = null;
                NewItem = "";
                return;
            }

            var newModel = new CustomizeCalculation { Id = NewItem };
            SelectedItem = new CustomizeCalculationViewmodel(newModel);
            // Selected before being added; the SelectedItem setter has already set NewItem back to
            // this Id.
            _items.Add(SelectedItem);
        }

        /// <summary>
        /// Needs a selected calculation plus one of: a selected general panel with a tag, any
        /// selection in the other panel, or the common panel with its UserId among UserIds.
        /// </summary>
        private bool OnCanInsertFormula(object arg)
        {
            if (SelectedItem == null)
            {
                return false;
            }
            // && binds tighter than ||, so the SelectedTag null check applies only to the general
            // panel.
            if (GeneralTagSettingViewModel.IsSelected && GeneralTagSettingViewModel.SelectedTag != null
                || OtherMeasureTagSettingViewModel.IsSelected)
            {
                return true;
            }
            return CommonMeasureTagSettingViewModel.IsSelected
                   && CommonMeasureTagSettingViewModel.UserIds.Contains(CommonMeasureTagSettingViewModel.UserId);
        }

        protected override void OnExecuteClose(object o)
        {
            // Clearing the selection runs the setter, which stores SelectedUnit.Key into the last
            // selected model's Unit; without this the last unit choice would not be saved.
            SelectedItem = null;
            IEnumerable<CustomizeCalculation> models = Items.Select(x => x.Model);
            // Replaces the document's collection with a new HashSet, so models equal to one
            // another collapse into one.
            ReportTemplateDocument.CustomizeCalculations = new HashSet<CustomizeCalculation>(models);
            PageViewModel.TagSettingGroupViewModel.CommonMeasureTagSettingViewModel.ReinitCommon();
            base.OnExecuteClose(o);
        }

        protected virtual void OnFormulaTextSelectRequested()
        {
            FormulaTextSelectRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs only when OnCanInsertFormula allowed it, so SelectedItem is non-null. For a measure
        /// tag the key has the form [UserId|OutputIdForCc"UnitId;ModeDescription"], taken from the
        /// first data entry of the selected unit; e.g. UserId "A", output "B", unit "cm", mode "2D"
        /// gives [A|B"cm;2D"].
        /// </summary>
        private void OnInsertFormula(object obj)
        {
            string formula = SelectedItem.Model.Formula ?? "";
            string key;
            if (MeasureSettingGroup.SelectedTagSettingViewModel is MeasureTagSettingViewModel model)
            {
                MeasureXmlData data = model.SelectedUnit.Value[0];
                MeasureTag measureTag = model.GetMeasureTag();
                key = "[" + measureTag.UserId + "|" + data.OutputIdForCc + "\"" + data.UnitId + ";" + data.ModeDescription + "\"]";
            }
            else
            {
                // General tags use the fixed text from _generalTagUnits.
                key = _generalTagUnits[GeneralTagSettingViewModel.SelectedTag];
            }

            // The current selection is replaced by the key; start and length must lie within the
            // formula text.
            SelectedItem.Model.Formula = formula.Remove(FormulaSelectionStart, FormulaSelectionLength).Insert(FormulaSelectionStart, key);
            // Puts the caret just after the inserted key with an empty selection; queued on the
            // dispatcher, so it runs after this handler returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action<int, int>(OnOpertatorDelayAction), FormulaSelectionStart + key.Length, 0);
            // Formula was set on the model, so SelectedItem is re-announced for bindings that read
            // through it.
            OnPropertyChanged(() => SelectedItem);
        }

        /// <summary>
        /// Inserts the button's Description over the selection, then selects its first argument.
        /// Example: empty formula, caret 0, "pow(x,y)": "(" is at 3, so start is 4; the first ','
        /// or ')' from 0 is at 5, so length is 1 and "x" is selected.
        /// </summary>
        private void OnOpertator(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            var button = (ButtonCommand)obj;
            string formula = SelectedItem.Model.Formula ?? "";
            SelectedItem.Model.Formula = formula.Remove(FormulaSelectionStart, FormulaSelectionLength).Insert(FormulaSelectionStart, button.Description);
            // Finds the first "(" from the insertion point; IndexOf returning -1 makes this 0.
            int selectionStart = SelectedItem.Model.Formula.IndexOf("(", FormulaSelectionStart, StringComparison.Ordinal) + 1;
            // No "(" at all, or one past the inserted text: the caret goes after the insertion.
            // Inserting "3.1415926" at 0 before "(a)" finds "(" at 9, so 10 > 9 and the start
            // becomes 9.
            if (selectionStart == 0 || selectionStart > FormulaSelectionStart + button.Description.Length)
            {
                selectionStart = FormulaSelectionStart + button.Description.Length;
            }
            // Measured from FormulaSelectionStart, not from selectionStart; a negative or too-long
            // result (no ',' or ')' in range) falls back to an empty selection.
            int selectionLength = SelectedItem.Model.Formula.IndexOfAny(new[] { ',', ')' }, FormulaSelectionStart) - selectionStart;
            if (selectionLength < 0 || selectionLength > button.Description.Length)
            {
                selectionLength = 0;
            }
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action<int, int>(OnOpertatorDelayAction), selectionStart, selectionLength);
            OnPropertyChanged(() => SelectedItem);
        }

        /// <summary>
        /// Stores the deferred selection, then asks the view to apply it.
        /// </summary>
        private void OnOpertatorDelayAction(int newSelectionStart, int newSelectionLenghth)
        {
            FormulaSelectionStart = newSelectionStart;
            FormulaSelectionLength = newSelectionLenghth;
            OnFormulaTextSelectRequested();
        }

        /// <summary>
        /// The item arrives as the command parameter and is removed only after the user confirms
        /// with OK.
        /// </summary>
        private void OnRemove(object obj)
        {
            if (obj is CustomizeCalculationViewmodel model
                && Alsaren.IUS.Common.Client.Enums.MessageBoxResult.OK == AppManager.Instance.GetManager<IUiManager>().ShowMessageBox("Question","ConfirmToDeleteTemplate"))
            {
                _items.Remove(model);
            }
        }

        /// <summary>
        /// Only these property names can change what OnCanInsertFormula returns.
        /// </summary>
        private void OnSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected" || e.PropertyName == "UserId" || e.PropertyName == "UserIds" || e.PropertyName == "SelectedTag")
            {
                InsertFormulaCommand.OnCanExecuteChanged();
            }
        }

        private void OnVerify(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            var hint = VerifyFormula() ? "Measure.LegalFormula" : "Measure.IllegalFormula";
            AppManager.Instance.GetManager<IUiManager>().ShowHintMessage(hint);
        }

        /// <summary>
        /// Keeps data whose mode is in AllowModes and whose CalculationId is exactly "", so a null
        /// CalculationId is excluded.
        /// </summary>
        private static bool Simplify(MeasureXmlData data)
        {
            return AllowModes.Contains(data.ModeDescription) && data.CalculationId == "";
        }

        private bool VerifyFormula()
        {
            return VerifyFormula(SelectedItem.Model);
        }

        /// <summary>
        /// ParseFormula runs before the checks that read ReferencedItems and ParsedFormula. At
        /// least one reference is required, so a formula made only of constants, such as
        /// "3.1415926", fails.
        /// </summary>
        public bool VerifyFormula(CustomizeCalculation calculation)
        {
            calculation.ParseFormula();
            if (string.IsNullOrWhiteSpace(calculation.Formula))
            {
                return false;
            }
            var referenceItems = new List<ReferenceItem>(calculation.ReferencedItems);
            return referenceItems.Count > 0 
                && referenceItems.All(VerifyUnits)
                && MathCalculator.Instance.IsValidFormula(calculation.ParsedFormula);
        }

        /// <summary>
        /// Checks one reference against three sources: patient-info keys, custom tags whose names
        /// start with "ReportTemplate.", and all measure data.
        /// </summary>
        private bool VerifyUnits(ReferenceItem referenceItem)
        {
            string category = referenceItem.Category;
            // "2D" is mapped to "Tissue" before any mode comparison below.
            if (category == "2D")
            {
                category = "Tissue";
            }
            if (category == "PatientInfo")
            {
                // Rebuilds the inserted key; e.g. Name "Height", Unit "cm" gives
                // [Height"cm;PatientInfo"], which is in the table.
                return _generalTagUnits.Values.Contains("[" + referenceItem.Name + "\"" + referenceItem.Unit + ";PatientInfo\"]");
            }
            if (referenceItem.Name.StartsWith("ReportTemplate."))
            {
                // The custom tag must have the same mode and a UserId that, followed by "|",
                // prefixes the name.
                MeasureTag sampleTag =
                    _customizeMeasureTags.FirstOrDefault(x => x.Mode == category && referenceItem.Name.StartsWith(x.UserId + "|"));
                if (sampleTag == null)
                {
                    return false;
                }
                // The rest after "UserId|" is the output id; e.g. UserId "ReportTemplate.X" and
                // name "ReportTemplate.X|Y" give "Y".
                string outputForCc = referenceItem.Name.Substring(sampleTag.UserId.Length + 1);
                return CommonCategoryData.Any(
                    x => x.ModeId == category
                         && x.TypeId == sampleTag.BaseType && x.OutputIdForCc == outputForCc
                         && x.UnitId == referenceItem.Unit);
            }

            // Other references must match an entry's "ItemId|OutputIdForCc" name, mode and unit.
            return MeasureXmlData.XmlDatas.Any(
                       x => x.ModeId == category && x.ItemId + "|" + x.OutputIdForCc == referenceItem.Name
                                                 && x.UnitId == referenceItem.Unit);
        }

        #endregion

        #region Properties

        public ButtonCommand AddCalculationCommand { get; }

        /// <summary>
        /// Proxies the group's data; setting it changes the group's state.
        /// </summary>
        private MeasureXmlData[] CommonCategoryData
        {
            get => MeasureSettingGroup.CommonCategoryData;
            set => MeasureSettingGroup.CommonCategoryData = value;
        }

        private MeasureTagSettingViewModel CommonMeasureTagSettingViewModel => MeasureSettingGroup.CommonMeasureTagSettingViewModel;

        /// <summary>
        /// Selection range in the formula text; read by the insertion handlers and set by
        /// OnOpertatorDelayAction.
        /// </summary>
        public int FormulaSelectionLength { get; set; }

        public int FormulaSelectionStart { get; set; }

        private TagSettingViewModel GeneralTagSettingViewModel => MeasureSettingGroup.GeneralTagSettingViewModel;

        public ButtonCommand InsertFormulaCommand { get; }

        public ObservableCollection<CustomizeCalculationViewmodel> Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(() => Items);
                }
            }
        }

        public TagSettingGroupViewModel MeasureSettingGroup { get; }

        public string NewItem
        {
            get => _newItem;
            set
            {
                if (_newItem != value)
                {
                    _newItem = value;
                    OnPropertyChanged(() => NewItem);
                }
            }
        }

        public List<ButtonCommand> Opertators { get; }

        private MeasureTagSettingViewModel OtherMeasureTagSettingViewModel => MeasureSettingGroup.OtherMeasureTagSettingViewModel;

        /// <summary>
        /// Main window's DataContext cast to the designer page; null when the main window is null.
        /// </summary>
        private static ReportTemplateDesignerPageViewModel PageViewModel => (ReportTemplateDesignerPageViewModel)Application.Current.MainWindow?.DataContext;

        public ButtonCommand RemoveCommand { get; }

        public ReportTemplateDocument ReportTemplateDocument { get; }

        /// <summary>
        /// Order matters: the old item's unit is saved, then the new item's unit is loaded (a
        /// default pair with a null key if none matches), and NewItem follows the new Id, null when
        /// cleared.
        /// </summary>
        public CustomizeCalculationViewmodel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                if (_selectedItem != null)
                {
                    // Units are kept on the view model while an item is selected and copied to the
                    // model only here.
                    _selectedItem.Model.Unit = SelectedUnit.Key;
                }
                _selectedItem = value;
                SelectedUnit = Units.FirstOrDefault(
                    x => x.Key == value?.Model.Unit);

                NewItem = value?.Model.Id;
                InsertFormulaCommand.OnCanExecuteChanged();
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public KeyValuePair<string, string> SelectedUnit
        {
            get => _selectedUnit;
            set
            {
                if (!Equals(_selectedUnit, value))
                {
                    _selectedUnit = value;
                    OnPropertyChanged(() => SelectedUnit);
                }
            }
        }

        /// <summary>
        /// Shared by all instances; built once by the static constructor.
        /// </summary>
        public static List<KeyValuePair<string, string>> Units { get; }

        public ButtonCommand VerifyCommand { get; }

        #endregion

        /// <summary>
        /// Raised after FormulaSelectionStart and FormulaSelectionLength change, so the view can
        /// apply the new selection.
        /// </summary>
        public event EventHandler FormulaTextSelectRequested;
    }
}
