/*
 * Drives a chain of dependent selections (mode, category, item or type, method, output,
 * calculation, unit) over MeasureXmlData entries and turns the final choice into a MeasureTag on
 * an element view model. Each selected-pair setter groups the chosen entry's array by the next
 * level's description and picks a default for it, so one assignment cascades down to the unit.
 * Reinit must seed the data before any selection, and Update walks the chain from an element's
 * existing tag. The _syncing and _canSetUndoRedo flags decide when the cascade may write the tag
 * back to the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class MeasureTagSettingViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        /// <summary>
        /// Every option dictionary maps a display description to the entries sharing it, and each
        /// selected pair's value feeds the next level's grouping.
        /// </summary>
        private Dictionary<string, MeasureXmlData[]> _categories;

        private bool _isSelected;

        private Dictionary<string, MeasureXmlData[]> _itemOrTypes;

        private Dictionary<string, MeasureXmlData[]> _methods;

        private Dictionary<string, MeasureXmlData[]> _modes;

        private Dictionary<string, MeasureXmlData[]> _outputs;

        private KeyValuePair<string, MeasureXmlData[]> _selectedCategory;

        private KeyValuePair<string, MeasureXmlData[]> _selectedItemOrType;

        private KeyValuePair<string, MeasureXmlData[]> _selectedMethod;

        private KeyValuePair<string, MeasureXmlData[]> _selectedMode;

        private KeyValuePair<string, MeasureXmlData[]> _selectedOutput;

        private KeyValuePair<string, MeasureXmlData[]> _selectedUnit;

        private KeyValuePair<string, MeasureXmlData[]> _selectedCalculation;

        /// <summary>
        /// True while Reinit or Update drives the selections, so SetMeasureTag does not write
        /// unless forced.
        /// </summary>
        private bool _syncing;

        private Dictionary<string, MeasureXmlData[]> _units;

        private Dictionary<string, MeasureXmlData[]> _calculations;

        private string _userId;

        /// <summary>
        /// Assigned only in Update, so SetMeasureTag's write expects Update to have run first.
        /// </summary>
        private IElementViewModel _elementViewModel;

        /// <summary>
        /// Starts false, so no tag is written until a selection setter has completed once; each
        /// setter clears it while rebuilding lower lists, which suppresses writes from the UserId
        /// and SelectedUnit setters it triggers.
        /// </summary>
        private bool _canSetUndoRedo;

        private List<string> _userIds;

        private bool _userIdEditable;

        /// <summary>
        /// Entries without the Obsolete flag; only these are offered as choices.
        /// </summary>
        private MeasureXmlData[] _validDatas;

        /// <summary>
        /// Keeps obsolete entries too, so Update can still match an existing tag that points at
        /// one.
        /// </summary>
        private MeasureXmlData[] _allDatas;

        public Dictionary<string, MeasureXmlData[]> Categories
        {
            get => _categories;
            set
            {
                if (_categories != value)
                {
                    _categories = value;
                    OnPropertyChanged(() => Categories);
                }
            }
        }

        public bool IsCommon { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    SetMeasureTag();
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        public string Type { get; }

        public Dictionary<string, MeasureXmlData[]> ItemOrTypes
        {
            get => _itemOrTypes;
            set
            {
                if (_itemOrTypes != value)
                {
                    _itemOrTypes = value;
                    OnPropertyChanged(() => ItemOrTypes);
                }
            }
        }

        public Dictionary<string, MeasureXmlData[]> Methods
        {
            get => _methods;
            set
            {
                if (_methods != value)
                {
                    _methods = value;
                    OnPropertyChanged(() => Methods);
                }
            }
        }

        public Dictionary<string, MeasureXmlData[]> Modes
        {
            get => _modes;
            set
            {
                if (_modes != value)
                {
                    _modes = value;
                    OnPropertyChanged(() => Modes);
                }
            }
        }

        public Dictionary<string, MeasureXmlData[]> Outputs
        {
            get => _outputs;
            set
            {
                if (_outputs != value)
                {
                    _outputs = value;
                    OnPropertyChanged(() => Outputs);
                }
            }
        }

        /// <summary>
        /// Selecting a category regroups its entries by GetItemOrType and selects the first item or
        /// type, which in turn cascades through method, output, calculation and unit.
        /// </summary>
        public KeyValuePair<string, MeasureXmlData[]> SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (!Equals(_selectedCategory, value))
                {
                    _selectedCategory = value;
                    _canSetUndoRedo = false;
                    ItemOrTypes = GetSortedDictionary(value.Value, GetItemOrType);
                    SelectedItemOrType = ItemOrTypes.FirstOrDefault();
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedCategory);
                }
            }
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedItemOrType
        {
            get => _selectedItemOrType;
            set
            {
                if (!Equals(_selectedItemOrType, value))
                {
                    _selectedItemOrType = value;
                    _canSetUndoRedo = false;
                    // Value is null for a default pair, and GetDefaultUserId then yields "", so
                    // the user id resets to the new item's default id.
                    UserId = GetDefaultUserId(value.Value?[0]);

                    Methods = GetSortedDictionary(value.Value, x => x.MethodDescription);
                    var method = Methods.FirstOrDefault(x => x.Key == value.Value[0].DefaultMethodDescription);
                    // A default pair, with a null key and null array, means no method matched the
                    // default description, so the first method in sorted order is used instead.
                    SelectedMethod = Equals(method, new KeyValuePair<string, MeasureXmlData[]>())
                        ? Methods.FirstOrDefault()
                        : method;
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedItemOrType);
                }

                // Runs on every assignment, even when the pair is unchanged, so assigning the same
                // item again still refreshes the user id list.
                UpdateUserIds();
            }
        }

        /// <summary>
        /// Builds the user id choices: a non-common instance, or one whose main window is not the
        /// designer page, offers only the current UserId; otherwise it collects ids from customized
        /// measure elements in the template that share this tag's mode and base type.
        /// </summary>
        private void UpdateUserIds()
        {
            if (!IsCommon || !(Application.Current.MainWindow?.DataContext is
                ReportTemplateDesignerPageViewModel viewModel))
            {
                UserIds = new List<string> { UserId };
                return;
            }

            var tag = GetMeasureTag();
            var items = viewModel.TemplateDocument.GetTemplateMeasureElements()
                .Where(x => x.MeasureTag.IsCustomize && x.MeasureTag.Mode == tag.Mode &&
                            x.MeasureTag.BaseType == tag.BaseType)
                .Select(x => x.MeasureTag.UserIdWithoutPrefix);
            if (UserIdEditable)
            {
                // With editing allowed, the current and default ids are appended so they remain
                // choices even when no element uses them yet.
                items = items.Concat(new[] { UserId, GetDefaultUserId(SelectedItemOrType.Value?[0]) });
            }

            // GroupBy removes duplicates and keeps first-seen order, e.g. ids A, B, A, C give A,
            // B, C.
            UserIds = items.GroupBy(x => x)
                .Select(x => x.Key)
                .ToList();
        }

        /// <summary>
        /// Common tags are identified by TypeId, item tags by ItemId; a null entry or a null id
        /// gives "".
        /// </summary>
        public string GetDefaultUserId(MeasureXmlData data)
        {
            return (IsCommon ? data?.TypeId : data?.ItemId) ?? "";
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedMethod
        {
            get => _selectedMethod;
            set
            {
                if (!Equals(_selectedMethod, value))
                {
                    _selectedMethod = value;
                    _canSetUndoRedo = false;
                    Outputs = GetSortedDictionary(value.Value, x => x.OutputDescriptionValue);
                    // There is no fallback here: if no output matches the first entry's default,
                    // the default pair is selected and Calculations becomes empty.
                    SelectedOutput = Outputs.FirstOrDefault(x => x.Key == value.Value[0].VisibleDefaultOutputDescriptionValue);
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedMethod);
                }
            }
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedMode
        {
            get => _selectedMode;
            set
            {
                if (!Equals(_selectedMode, value))
                {
                    _selectedMode = value;
                    _canSetUndoRedo = false;
                    Categories = GetSortedDictionary(value.Value, data => data.CategoryDescription);
                    // A common instance selects the translated "Common" category, while any other
                    // instance takes the first category in sorted order; with no match the pair is
                    // default and every lower list becomes empty.
                    SelectedCategory =
                        Categories.FirstOrDefault(x => !IsCommon || x.Key == MeasureXmlData.TryTranslate("Common"));
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedMode);
                }
            }
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedOutput
        {
            get => _selectedOutput;
            set
            {
                if (!Equals(_selectedOutput, value))
                {
                    _selectedOutput = value;
                    _canSetUndoRedo = false;
                    Calculations = GetSortedDictionary(value.Value, x => x.CalculationDescription);
                    SelectedCalculation = Calculations.FirstOrDefault();
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedOutput);
                }
            }
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedCalculation
        {
            get => _selectedCalculation;
            set
            {
                if (!Equals(_selectedCalculation, value))
                {
                    _selectedCalculation = value;
                    _canSetUndoRedo = false;
                    Units = GetSortedDictionary(value.Value, x => x.UnitDescription);
                    // Picks the unit named by the first entry's default unit description; without
                    // a match SelectedUnit is a default pair and GetMeasureTag falls back to a
                    // blank entry.
                    SelectedUnit = Units.FirstOrDefault(x => x.Key == value.Value[0].DefaultUnitDescription);
                    _canSetUndoRedo = true;
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedCalculation);
                }
            }
        }

        public Dictionary<string, MeasureXmlData[]> Calculations
        {
            get => _calculations;
            private set
            {
                if (_calculations != value)
                {
                    _calculations = value;
                    OnPropertyChanged(() => Calculations);
                }
            }
        }

        public KeyValuePair<string, MeasureXmlData[]> SelectedUnit
        {
            get => _selectedUnit;
            set
            {
                if (!Equals(_selectedUnit, value))
                {
                    _selectedUnit = value;
                    // This setter never touches _canSetUndoRedo, so when SelectedCalculation
                    // assigns it during its cascade the write is held back.
                    SetMeasureTag();
                    OnPropertyChanged(() => SelectedUnit);
                }
            }
        }

        public Dictionary<string, MeasureXmlData[]> Units
        {
            get => _units;
            set
            {
                if (_units != value)
                {
                    _units = value;
                    OnPropertyChanged(() => Units);
                }
            }
        }

        public List<string> UserIds
        {
            // Lazily creates an empty list, so the getter never returns null.
            get => _userIds ?? (_userIds = new List<string>());
            set
            {
                if (_userIds != value)
                {
                    _userIds = value;
                    OnPropertyChanged(() => UserIds);
                }
            }
        }

        public bool UserIdEditable
        {
            get => _userIdEditable;
            set
            {
                if (_userIdEditable != value)
                {
                    _userIdEditable = value;
                    OnPropertyChanged(() => UserIdEditable);
                }
            }
        }

        public string UserId
        {
            get => _userId;
            set
            {
                // Trims and removes every asterisk before comparing, e.g. " A*B " becomes "AB";
                // null stays null.
                value = value?.Trim().Replace("*", "");
                if (_userId != value)
                {
                    _userId = value;
                    SetMeasureTag();
                    OnPropertyChanged(() => UserId);
                }
            }
        }

        /// <summary>
        /// UserIdEditable is set before Reinit so that the UpdateUserIds calls made during the
        /// first cascade already add the current and default ids.
        /// </summary>
        public MeasureTagSettingViewModel(MeasureXmlData[] datas, bool isCommon, TagTypesEnum type)
        {
            IsCommon = isCommon;
            Type = type.ToString();
            UserIdEditable = true;
            Reinit(datas);
        }

        /// <summary>
        /// Replaces both data sets and selects the first mode, which rebuilds every lower list;
        /// _syncing stops that cascade from writing a tag to the element.
        /// </summary>
        public void Reinit(MeasureXmlData[] datas)
        {
            _syncing = true;
            _allDatas = datas;
            _validDatas = datas.Where(x => !x.Obsolete).ToArray();
            Modes = GetSortedDictionary(_validDatas, x => x.ModeDescription);
            SelectedMode = Modes.FirstOrDefault();
            _syncing = false;
        }

        /// <summary>
        /// Loads an element's existing tag into the selections and returns true, or returns false
        /// when the element does not belong to this instance; a common instance takes customized
        /// tags and the other takes non-customized ones, and only for input-text elements with no
        /// Tag set.
        /// </summary>
        public bool Update(IElementViewModel elementViewModel)
        {
            try
            {
                _syncing = true;
                _elementViewModel = elementViewModel;
                var tag = elementViewModel.MeasureTag;
                if (elementViewModel is InputTextViewModel && elementViewModel.Tag == null &&
                    IsCommon == tag?.IsCustomize)
                {
                    var userId = tag.UserIdWithoutPrefix;
                    // For a non-common instance the matching entry must also have an ItemId equal
                    // to the tag's user id without its prefix.
                    var data = tag.Match(_allDatas).FirstOrDefault(x => IsCommon || x.ItemId == userId);
                    if (data == null)
                    {
                        // A tag that matches no entry is removed from the element.
                        elementViewModel.MeasureTag = null;
                        return false;
                    }

                    if (data.Obsolete)
                    {
                        // An obsolete entry is replaced by the first entry registered for its
                        // calculation id, and the user id follows that entry's ItemId.
                        data = MeasureXmlData.CalculationDatasById[data.CalculationId].First();
                        userId = data.ItemId;
                    }

                    // Selections run top-down so each lookup searches a list that the previous
                    // step rebuilt; First throws when a level has no matching key, and the finally
                    // block still clears _syncing.
                    SelectedMode = Modes.First(x => x.Key == data.ModeDescription);
                    SelectedCategory = Categories.First(x => x.Key == data.CategoryDescription);
                    SelectedItemOrType = ItemOrTypes.First(x => x.Key == GetItemOrType(data));
                    var method = Methods.FirstOrDefault(x => x.Key == data.MethodDescription);
                    // A missing method is allowed and keeps whichever method the item-or-type
                    // cascade chose.
                    if (method.Key != null)
                    {
                        SelectedMethod = method;
                    }

                    SelectedOutput = Outputs.First(x => x.Key == data.OutputDescriptionValue);
                    SelectedCalculation = Calculations.First(x => x.Key == data.CalculationDescription);
                    SelectedUnit = Units.First(x => x.Key == data.UnitDescription);
                    UpdateUserIds();
                    // Set last, because the SelectedItemOrType cascade had already reset the user
                    // id to its default.
                    UserId = userId;
                    return true;
                }

                return false;
            }
            finally
            {
                _syncing = false;
            }
        }

        private string GetItemOrType(MeasureXmlData data)
        {
            // Common instances group items by type description and the others by item description.
            return IsCommon ? data.TypeDescription : data.ItemDescription;
        }

        private static Dictionary<string, MeasureXmlData[]> GetSortedDictionary(MeasureXmlData[] datas,
            Func<MeasureXmlData, string> selector)
        {
            // Groups by the selector and orders keys with the default string comparer, e.g.
            // descriptions b, a, b give {a: 1 entry, b: 2 entries}; a null array gives an empty
            // dictionary, so default pairs cascade into empty lists.
            return datas?.GroupBy(selector)
                       .OrderBy(x => x.Key)
                       .ToDictionary(x => x.Key, x => x.ToArray()) ??
                   new Dictionary<string, MeasureXmlData[]>();
        }

        public void SetMeasureTag(bool forcelySet = false)
        {
            // Writes when the instance is selected and not syncing, or when forced; in both cases
            // _canSetUndoRedo must be true.
            if (((IsSelected && !_syncing) || forcelySet) && _canSetUndoRedo)
            {
                _elementViewModel.MeasureTag = GetMeasureTag();
                _elementViewModel.IsChanging = true;
                // Clearing Tag keeps the element eligible for later Update calls, which skip
                // elements that have a Tag, and the clear is wrapped in IsChanging set to true and
                // then back to false.
                _elementViewModel.Tag = null;
                _elementViewModel.IsChanging = false;
            }
        }

        public MeasureTag GetMeasureTag()
        {
            // The first entry under the selected unit supplies every id in the tag; with no unit
            // selected a blank entry is used.
            var data = SelectedUnit.Value?[0] ?? new MeasureXmlData();
            var method = SelectedMethod.Key;
            // Lists the distinct non-empty method ids of valid entries in the same mode with the
            // same default user id, i.e. the same TypeId for common instances or the same ItemId
            // otherwise.
            var availableMethods = _validDatas
                .Where(x => x.MethodId != "" && x.ModeId == data.ModeId && GetDefaultUserId(x) == GetDefaultUserId(data))
                .Select(x => x.MethodId).Distinct().ToArray();
            // An empty method key becomes null. A common instance leaves MatchId empty and
            // prefixes the user id, e.g. "Speed" becomes "ReportTemplate.Speed".
            var tag = new MeasureTag
            {
                AvailableMethods = availableMethods,
                BaseType = data.TypeId,
                CalculationId = data.CalculationId ?? "",
                MatchId = IsCommon ? "" : data.MatchId,
                Method = method == "" ? null : method,
                Mode = data.ModeId,
                Output = data.OutputDescriptionKey,
                OutputV2 = data.OutputId,
                Unit = data.UnitId,
                UserId = IsCommon ? "ReportTemplate." + UserId : UserId
            };
            return tag;
        }

        /// <summary>
        /// Selects mode, category and item by key; an empty category picks the first one, and a key
        /// that is not found selects a default pair, which empties every lower list.
        /// </summary>
        public void SetTag(string model, string category, string item)
        {
            SelectedMode = Modes.FirstOrDefault(a => a.Key == model);
            if (!string.IsNullOrEmpty(category))
            {
                SelectedCategory = Categories.FirstOrDefault(a => a.Key == category);
            }
            else
            {
                SelectedCategory = Categories.FirstOrDefault();
            }

            SelectedItemOrType = ItemOrTypes.FirstOrDefault(a => a.Key == item);
        }

        /// <summary>
        /// Applies only to a common instance hosted by the designer page: it rebuilds the choices
        /// from the XML entries in the translated Common category plus one set per customized
        /// calculation in the template.
        /// </summary>
        public void ReinitCommon()
        {
            if (!IsCommon || !(Application.Current.MainWindow?.DataContext is
                    ReportTemplateDesignerPageViewModel viewModel))
            {
                return;
            }

            var datas = viewModel.TemplateDocument.CustomizeCalculations.SelectMany(FromCalculation);
            var allDatas = MeasureXmlData.XmlDatas.Where(x => x.CategoryDescription == MeasureXmlData.TryTranslate("Common")).Concat(datas)
                .ToArray();
            Reinit(allDatas);
        }

        /// <summary>
        /// Builds an entry in the CustomizeCalculation mode and the Common category with empty
        /// method fields, so GetMeasureTag leaves it out of the available methods and gives it a
        /// null method.
        /// </summary>
        private static List<MeasureXmlData> FromCalculation(CustomizeCalculation calculation)
        {
            var data = new MeasureXmlData
            {
                ModeId = "CustomizeCalculation",
                ModeDescription = "CustomizeCalculation".Translate(),
                DefaultUnitId = calculation.Unit,
                CategoryId = "Common",
                CategoryDescription = MeasureXmlData.TryTranslate("Common"),
                DefaultMethodId = "",
                MethodId = "",
                DefaultMethodDescription = "",
                MethodDescription = ""
            };
            var id = calculation.Id;
            // The calculation id serves as output, calculation, type id and type description;
            // CalculationId and OutputId get the "ReportTemplate." prefix, e.g. id "Ratio" gives
            // "ReportTemplate.Ratio". FromDefaultUnit then returns the list of entries for it.
            data.OutputDescriptionValue = data.CalculationDescription = data.VisibleDefaultOutputDescriptionValue = id;
            data.TypeId = data.TypeDescription = id;
            data.CalculationId = data.OutputId = "ReportTemplate." + id;
            return MeasureXmlData.FromDefaultUnit(data);
        }
    }
}
