/*
 * Drives the tag settings panel for the report element being edited in the template designer,
 * switching among four child editors: general, diagnostic entry, common measure and other measure.
 * Update loads an element, sets which controls show, collects the tags it can search, refreshes
 * every child and then picks the child that matches the element's current tag. Choosing a tag type
 * marks one child as selected and exposes it as SelectedTagSettingViewModel. A search builds
 * SearchModel entries from tags and measure data, and choosing one switches the type before the
 * chosen child's SetTag is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class TagSettingGroupViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        #region Fileds

        /// <summary>
        /// Set by Update from the element; GetSearchItems returns early while it is null.
        /// </summary>
        private ReportTemplateDocument _reportDocument;
        private string _searchText = "123";
        private TagTypesEnum _selectedTagType;
        private Alsaren.IUS.Common.Client.ViewModels.ViewModel _selectedTagSettingViewModel;
        private bool _isAutoHideVisible;
        private bool _autoHide;
        private bool _isTagSymbolVisible;
        /// <summary>
        /// The element last passed to Update with a non-null value; AutoHide writes through to it
        /// when it is a table.
        /// </summary>
        private IElementViewModel _elementViewModel;
        private List<TagTypesEnum> _tagTypes;
        private SearchModel _selectSearchModel;
        /// <summary>
        /// Built by Update: the default tags minus the default table tags, plus every tag in the
        /// document; the source for general-content search matches.
        /// </summary>
        private List<ElementTag> allTags;

        #endregion

        #region Properties
        /// <summary>
        /// Only the measure data whose category equals the translated "Common"; the common measure
        /// child edits it and the search matches it by TypeDescription.
        /// </summary>
        public MeasureXmlData[] CommonCategoryData { get; set; }

        public ButtonCommand SearchTagCommand { get; }
        public List<SearchModel> SearchItems { get; set; }

        /// <summary>
        /// An auto-property, so every writer raises the change notification itself.
        /// </summary>
        public bool SearchVisbile { get; set; }
        public bool SearchTextBoxVisible { get; set; }

        public SearchModel SelectSearchModel
        {
            get => _selectSearchModel;
            // A null value is ignored, so clearing the selection in the view leaves the last
            // choice in place.
            set
            {
                if (value == null || _selectSearchModel == value)
                {
                    return;
                }

                _selectSearchModel = value;
                // Runs before SearchText changes, so the tag is applied first and the search box
                // then shows the chosen entry's Description.
                UpdateSelectedTag(SelectSearchModel);
                SearchVisbile = false;

                SearchText = SelectSearchModel.Description;
                OnPropertyChanged(() => SearchVisbile);
                OnPropertyChanged(() => SelectSearchModel);
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value)
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged(() => SearchText);
            }
        }


        public TagTypesEnum SelectedTagType
        {
            get => _selectedTagType;
            // Setting the same value does nothing, so the child selection is only recomputed on a
            // real change.
            set
            {
                if (_selectedTagType == value)
                {
                    return;
                }

                _selectedTagType = value;
                UpdateSelectedTagSettingViewModel();
                OnPropertyChanged(() => SelectedTagType);
            }
        }

        public List<TagTypesEnum> TagTypes
        {
            get => _tagTypes;
            set
            {
                if (_tagTypes == value)
                {
                    return;
                }

                _tagTypes = value;
                OnPropertyChanged(() => TagTypes);
            }
        }

        public bool IsAutoHideVisible
        {
            get => _isAutoHideVisible;
            set
            {
                if (_isAutoHideVisible != value)
                {
                    _isAutoHideVisible = value;
                    OnPropertyChanged(() => IsAutoHideVisible);
                }
            }
        }

        public Alsaren.IUS.Common.Client.ViewModels.ViewModel SelectedTagSettingViewModel
        {
            get => _selectedTagSettingViewModel;
            set
            {
                if (_selectedTagSettingViewModel != value)
                {
                    _selectedTagSettingViewModel = value;
                    OnPropertyChanged(() => SelectedTagSettingViewModel);
                }
            }
        }

        public TagSettingViewModel GeneralTagSettingViewModel { get; }
        private TagSettingViewModel DiagnosticEntrySettingViewModel { get; }
        public MeasureTagSettingViewModel CommonMeasureTagSettingViewModel { get; }

        public MeasureTagSettingViewModel OtherMeasureTagSettingViewModel { get; }

        public ButtonCommand ResetCommand { get; }

        public bool IsTagSymbolVisible
        {
            get => _isTagSymbolVisible;
            set
            {
                if (_isTagSymbolVisible != value)
                {
                    _isTagSymbolVisible = value;
                    OnPropertyChanged(() => IsTagSymbolVisible);
                }
            }
        }
        public bool AutoHide
        {
            get => _autoHide;
            // Only a TableViewModel takes the value; for any other element _autoHide stays the
            // same, but the notification is still raised so the binding reads back the stored
            // value.
            set
            {
                if (_autoHide != value)
                {
                    if (_elementViewModel is TableViewModel viewModel)
                    {
                        viewModel.AutoHide = value;
                        _autoHide = value;
                    }
                    OnPropertyChanged(() => AutoHide);
                }
            }
        }


        #endregion

        #region Constructors
        public TagSettingGroupViewModel()
        {
            // Replaces the field's initial value before anything can read it, so a new instance
            // starts with an empty search.
            _searchText = string.Empty;
            GeneralTagSettingViewModel = new TagSettingViewModel(ElementTagType.GeneralContent);
            DiagnosticEntrySettingViewModel = new TagSettingViewModel(ElementTagType.DiagnosticEntryContent);
            // The match compares against the translated "Common", so CategoryDescription must be
            // in the same language as TryTranslate returns.
            CommonCategoryData = MeasureXmlData.XmlDatas.Where(x =>
                       x.CategoryDescription == MeasureXmlData.TryTranslate("Common")).ToArray();
            CommonMeasureTagSettingViewModel = new MeasureTagSettingViewModel(CommonCategoryData, true, TagTypesEnum.CommonMeasureContent);
            OtherMeasureTagSettingViewModel = new MeasureTagSettingViewModel(MeasureXmlData.XmlDatas, false, TagTypesEnum.OtherMeasureContent);
            ResetCommand = new ButtonCommand(ResetTag, "ResetTag");
            SearchTagCommand = new ButtonCommand(SearchTag, "");
        }


        #endregion

        #region PrivateMethod

        /// <summary>
        /// The popup opens only when the text is not empty and at least one item matched;
        /// GetSearchItems may leave SearchItems null, which the null check covers.
        /// </summary>
        private void SearchTag(object obj)
        {
            GetSearchItems();
            SearchVisbile = !string.IsNullOrEmpty(_searchText) && SearchItems != null && SearchItems.Count > 0;
            OnPropertyChanged(() => SearchVisbile);
            OnPropertyChanged(() => SearchItems);
        }

        /// <summary>
        /// Switching the type runs UpdateSelectedTagSettingViewModel only if the type was something
        /// other than GeneralContent; the general child's selected tag is cleared either way.
        /// </summary>
        private void ResetTag(object obj)
        {

            SelectedTagType = TagTypesEnum.GeneralContent;
            GeneralTagSettingViewModel.SelectedTag = null;
        }

        /// <summary>
        /// Keeps exactly one child with IsSelected true and points SelectedTagSettingViewModel at
        /// it; the two measure cases also clear the general child's selected tag; any other enum
        /// value throws.
        /// </summary>
        private void UpdateSelectedTagSettingViewModel()
        {
            switch (_selectedTagType)
            {

                case TagTypesEnum.GeneralContent:
                    GeneralTagSettingViewModel.IsSelected = true;
                    DiagnosticEntrySettingViewModel.IsSelected = false;
                    CommonMeasureTagSettingViewModel.IsSelected = false;
                    OtherMeasureTagSettingViewModel.IsSelected = false;
                    SelectedTagSettingViewModel = GeneralTagSettingViewModel;
                    break;

                case TagTypesEnum.DiagnosticEntryContent:
                    GeneralTagSettingViewModel.IsSelected = false;
                    DiagnosticEntrySettingViewModel.IsSelected = true;
                    CommonMeasureTagSettingViewModel.IsSelected = false;
                    OtherMeasureTagSettingViewModel.IsSelected = false;
                    SelectedTagSettingViewModel = DiagnosticEntrySettingViewModel;
                    break;

                case TagTypesEnum.CommonMeasureContent:
                    GeneralTagSettingViewModel.IsSelected = false;
                    DiagnosticEntrySettingViewModel.IsSelected = false;
                    CommonMeasureTagSettingViewModel.IsSelected = true;
                    OtherMeasureTagSettingViewModel.IsSelected = false;
                    SelectedTagSettingViewModel = CommonMeasureTagSettingViewModel;
                    GeneralTagSettingViewModel.SelectedTag = null;
                    break;

                case TagTypesEnum.OtherMeasureContent:
                    GeneralTagSettingViewModel.IsSelected = false;
                    DiagnosticEntrySettingViewModel.IsSelected = false;
                    CommonMeasureTagSettingViewModel.IsSelected = false;
                    OtherMeasureTagSettingViewModel.IsSelected = true;
                    SelectedTagSettingViewModel = OtherMeasureTagSettingViewModel;
                    GeneralTagSettingViewModel.SelectedTag = null;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// GeneralContent is always offered; only an InputTextViewModel gets all four types. The
        /// field is written directly, so the notification is raised by hand.
        /// </summary>
        private void GetAllTypes(IElementViewModel element)
        {
            _tagTypes = new List<TagTypesEnum> { TagTypesEnum.GeneralContent };
            if (element is InputTextViewModel)
            {
                _tagTypes.Add(TagTypesEnum.DiagnosticEntryContent);
                _tagTypes.Add(TagTypesEnum.CommonMeasureContent);
                _tagTypes.Add(TagTypesEnum.OtherMeasureContent);
            }
            OnPropertyChanged(() => TagTypes);
        }


        /// <summary>
        /// _searchText is cleared before the null check and without a notification, so a null
        /// element still empties the stored search text but leaves every other state unchanged.
        /// </summary>
        public void Update(IElementViewModel elementViewModel)
        {
            _searchText = string.Empty;
            if (elementViewModel == null)
            {
                return;
            }
            _elementViewModel = elementViewModel;
            _reportDocument = elementViewModel.GetElement().GetReportTemplateDocument();
            // Tables get the auto-hide switch and no tag symbol or search box; _autoHide is copied
            // into the field rather than the property, so loading does not write the value back to
            // the table.
            if (elementViewModel is TableViewModel tableViewModel)
            {
                IsTagSymbolVisible = false;
                IsAutoHideVisible = true;
                SearchTextBoxVisible = false;
                _autoHide = tableViewModel.AutoHide;
                OnPropertyChanged(() => AutoHide);
                OnPropertyChanged(() => SearchTextBoxVisible);
            }
            else
            {
                IsAutoHideVisible = false;
                IsTagSymbolVisible = true;
                SearchTextBoxVisible = true;
                OnPropertyChanged(() => SearchTextBoxVisible);
            }

            IsEnabled = true;
            // A table tagged as the patient table is disabled, and the method returns before the
            // tag list or any child is refreshed.
            if (elementViewModel.GetElement() is RTTable rtTable)
            {
                ElementTag tag = rtTable.Tag;
                if (tag != null &&
                    tag.Name == ElementTag.PatientTable.Name)
                {
                    IsEnabled = false;
                    return;
                }
            }

            allTags = new List<ElementTag>();
            allTags.AddRange(ElementTag.DefaultTags.Except(ElementTag.DefaultTableTags).ToList());

            if (_reportDocument != null)
            {
                foreach (KeyValuePair<string, ElementTag> keyValuePair in _reportDocument.Tags)
                {
                    allTags.Add(keyValuePair.Value);
                }
            }


            // The tag types and children must be refreshed before the selection below, because
            // that selection reads the children.
            GetAllTypes(elementViewModel);
            GeneralTagSettingViewModel.Update(elementViewModel);
            DiagnosticEntrySettingViewModel.Update(elementViewModel);
            CommonMeasureTagSettingViewModel.Update(elementViewModel);
            OtherMeasureTagSettingViewModel.Update(elementViewModel);


            // 需要在初始化组件后 设置
            if (elementViewModel.MeasureTag == null)
            {
                if (elementViewModel.Tag == null || elementViewModel.Tag.ElementTagType == ElementTagType.GeneralContent)
                {
                    // The field is written instead of SelectedTagType so the setter's equality
                    // check cannot skip UpdateSelectedTagSettingViewModel when the new element has
                    // the same type as the previous one.
                    _selectedTagType = TagTypesEnum.GeneralContent;
                }
                else
                {
                    _selectedTagType = TagTypesEnum.DiagnosticEntryContent;
                }
                OnPropertyChanged(() => SelectedTagType);
                UpdateSelectedTagSettingViewModel();
            }
            else
            {
                // A measure tag with IsCustomize maps to the common measure editor; any other
                // measure tag maps to the other measure editor.
                _selectedTagType = elementViewModel.MeasureTag.IsCustomize ? TagTypesEnum.CommonMeasureContent : TagTypesEnum.OtherMeasureContent;
                OnPropertyChanged(() => SelectedTagType);
                UpdateSelectedTagSettingViewModel();
            }
        }
        /// <summary>
        /// Setting SelectedTagType first points SelectedTagSettingViewModel at the matching child,
        /// and the as casts depend on that. General and diagnostic entries pass only the Id;
        /// measure entries also pass Category and Item.
        /// </summary>
        private void UpdateSelectedTag(SearchModel selectSearchModel)
        {
            switch (selectSearchModel.Type)
            {

                case TagTypesEnum.GeneralContent:
                    SelectedTagType = TagTypesEnum.GeneralContent;
                    (SelectedTagSettingViewModel as TagSettingViewModel).SetTag(selectSearchModel.Id);
                    break;
                case TagTypesEnum.DiagnosticEntryContent:
                    SelectedTagType = TagTypesEnum.DiagnosticEntryContent;
                    (SelectedTagSettingViewModel as TagSettingViewModel).SetTag(selectSearchModel.Id);
                    break;

                case TagTypesEnum.CommonMeasureContent:
                    SelectedTagType = TagTypesEnum.CommonMeasureContent;
                    (SelectedTagSettingViewModel as MeasureTagSettingViewModel).SetTag(selectSearchModel.Id, selectSearchModel.Category, selectSearchModel.Item);
                    break;
                case TagTypesEnum.OtherMeasureContent:
                    SelectedTagType = TagTypesEnum.OtherMeasureContent;
                    (SelectedTagSettingViewModel as MeasureTagSettingViewModel).SetTag(selectSearchModel.Id, selectSearchModel.Category, selectSearchModel.Item);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Matching ignores case because both sides are upper-cased: a search for "rate" becomes
        /// "RATE" and matches a tag translated as "Heart Rate". Empty text matches every entry, but
        /// SearchTag then keeps the popup closed.
        /// </summary>
        private void GetSearchItems()
        {
            if (_reportDocument == null)
            {
                return;
            }
            SearchItems = new List<SearchModel>();

            IEnumerable<ElementTag> elementTags = allTags.Where(a => TranslateHelper.Translate(a.Name).ToUpper().Contains(_searchText.ToUpper())).ToList();

            foreach (ElementTag elementTag in elementTags)
            {
                SearchModel searchModel = new SearchModel
                {
                    Id = elementTag.Id,
                    Description = TranslateHelper.Translate(elementTag.Name),
                    Type = TagTypesEnum.GeneralContent
                };
                SearchItems.Add(searchModel);
            }

            // Common measure entries match on TypeDescription and are skipped when an entry with
            // the same Id and Item already exists; their Description has the form "Mode-Type".
            IEnumerable<MeasureXmlData> measureXmlDatas = CommonCategoryData.Where(a => a.TypeDescription.ToUpper().Contains(_searchText.ToUpper())).ToList();
            foreach (MeasureXmlData measureXmlData in measureXmlDatas)
            {
                if (!SearchItems.Any(a => a.Id == measureXmlData.ModeDescription && a.Item == measureXmlData.TypeDescription))
                {
                    SearchModel searchModel = new SearchModel
                    {
                        Id = measureXmlData.ModeDescription,
                        Item = measureXmlData.TypeDescription,
                        Description = measureXmlData.ModeDescription + "-" + measureXmlData.TypeDescription,
                        Type = TagTypesEnum.CommonMeasureContent
                    };
                    SearchItems.Add(searchModel);
                }

            }


            // All measure data, including the common category, is matched here on ItemDescription.
            // The duplicate check also compares Category, which common entries leave unset, so a
            // common entry blocks one here only if CategoryDescription is also null.
            measureXmlDatas = MeasureXmlData.XmlDatas.Where(a => a.ItemDescription.ToUpper().Contains(_searchText.ToUpper())).ToList();

            foreach (MeasureXmlData measureXmlData in measureXmlDatas)
            {
                if (!SearchItems.Any(a => a.Id == measureXmlData.ModeDescription && a.Item == measureXmlData.ItemDescription && a.Category == measureXmlData.CategoryDescription))
                {
                    SearchModel searchModel = new SearchModel
                    {
                        Id = measureXmlData.ModeDescription,
                        Category = measureXmlData.CategoryDescription,
                        Item = measureXmlData.ItemDescription,
                        Description = measureXmlData.ModeDescription + "-" + measureXmlData.CategoryDescription + "-" + measureXmlData.ItemDescription,
                        Type = TagTypesEnum.OtherMeasureContent
                    };
                    SearchItems.Add(searchModel);
                }

            }


            OnPropertyChanged(() => SearchItems);

        }

        /// <summary>
        /// Closes the search popup without changing SearchItems or the selection.
        /// </summary>
        public void HideSearchPopUp()
        {
            SearchVisbile = false;
            OnPropertyChanged(() => SearchVisbile);
        }

        /// <summary>
        /// After the element's own check passes, each child's Update(vm) is tried in a fixed order,
        /// and the first one that returns true decides the result. Because of the short-circuit,
        /// later children are not updated once one succeeds. A measure child that succeeds also
        /// gets SetMeasureTag(true).
        /// </summary>
        public bool RequiredSettingFinished(IInputElementViewModel vm)
        {
            if (!vm.RequiredSettingFinished())
            {
                return false;
            }
            if (GeneralTagSettingViewModel.Update(vm) || DiagnosticEntrySettingViewModel.Update(vm))
            {
                return true;
            }
            if (CommonMeasureTagSettingViewModel.Update(vm))
            {
                CommonMeasureTagSettingViewModel.SetMeasureTag(true);
                return true;
            }
            if (OtherMeasureTagSettingViewModel.Update(vm))
            {
                OtherMeasureTagSettingViewModel.SetMeasureTag(true);
                return true;
            }
            return false;
        }
        #endregion
    }
}
