/*
 * Backs a tag picker for one kind of element tag. Update binds it to an element, rebuilds Tags
 * from translated, name-sorted default tags followed by the document's user tags, and reselects
 * the element's tag. A selected tag is written back to the element only while IsSelected is true.
 * The add and remove commands edit both Tags and the document's tags. AppManager must already hold
 * an IUiManager, because the constructor fetches it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using ReportTemplateDesigner.Managers;

namespace ReportTemplateDesigner.ViewModel
{
    public class TagSettingViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        private readonly IUiManager _uiManager;
        private readonly ElementTagType _elementTagType;

        private IReportTemplateDocument _reportTemplateDocument;
        private IElementViewModel _elementViewModel;

        private ElementTag _selectedTag;
        private string _tagName;
        private bool _isSelected;

        public ObservableCollection<ElementTag> Tags { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Turning selection on applies the current tag to the element at once; turning
                    // it off changes nothing, because SetTag returns early.
                    SetTag();
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        public ElementTag SelectedTag
        {
            get { return _selectedTag; }
            set
            {
                if (!Equals(value, _selectedTag))
                {
                    _selectedTag = value;
                    SetTag();
                    OnPropertyChanged(() => SelectedTag);
                }
            }
        }

        public string TagName
        {
            get { return _tagName; }
            set
            {
                if (_tagName != value)
                {
                    _tagName = value;
                    OnPropertyChanged(() => TagName);
                }
            }
        }

        public ButtonCommand AddCommand { get; }

        public ButtonCommand RemoveCommand { get; }

        private bool _isTable;

        public bool IsTable
        {
            get => _isTable;
            private set
            {
                if (_isTable != value)
                {
                    _isTable = value;
                    OnPropertyChanged(nameof(IsTable));
                }
            }
        }

        public TagSettingViewModel(ElementTagType elementTagType)
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _elementTagType = elementTagType;

            Tags = new ObservableCollection<ElementTag>();

            AddCommand = new ButtonCommand(OnAddTag, "Add");
            RemoveCommand = new ButtonCommand(OnRemoveTag, LanguageString.Remove);
        }

        public bool Update(IElementViewModel elementViewModel)
        {
            IsTable = false;

            // Cleared through the field, not the property, so SetTag does not run and the
            // element's tag is not overwritten before it is looked up again below.
            _selectedTag = null;
            _elementViewModel = elementViewModel;
            _reportTemplateDocument = _elementViewModel.GetElement().GetReportTemplateDocument();
            if (_reportTemplateDocument == null)
                return false;

            if (_elementViewModel.GetElement() is RTTable)
            {
                IsTable = true;

                Tags.Clear();
                var newTagList = new System.Collections.Generic.List<ElementTag>();
                // Table elements list every default table tag, with no filter on the tag type, and
                // no other defaults.
                foreach (var defTag in ElementTag.DefaultTableTags)
                {
                    defTag.DisplayName = TranslateHelper.Translate(defTag.Name);
                    newTagList.Add(defTag);
                }

                foreach (var t in newTagList.OrderBy(a => a.DisplayName))
                {
                    Tags.Add(t);
                }

                // User tags are appended after the sorted defaults and keep the document's order.
                _reportTemplateDocument.Tags.Values.Where(t => t.ElementTagType == _elementTagType).ToList()
                    .ForEach(Tags.Add);

                return UpdateSelectedTag(elementViewModel.Tag);
            }
            else
            {
                Tags.Clear();

                // default tags
                var tagList = ElementTag.DefaultTags.Except(ElementTag.DefaultTableTags)
                    .Where(t => t.ElementTagType == _elementTagType).ToList();
                // Non-table defaults exclude table tags and keep only this tag type; names are
                // translated before sorting, so the order follows the shown text.
                foreach (var t in tagList)
                {
                    t.DisplayName = TranslateHelper.Translate(t.Name);
                }

                tagList = tagList.OrderBy(a => a.DisplayName).ToList();
                // user defined tags
                tagList.AddRange(_reportTemplateDocument.Tags.Values.Where(t => t.ElementTagType == _elementTagType));
                foreach (var t in tagList)
                    Tags.Add(t);

                return UpdateSelectedTag(elementViewModel.Tag);
            }
        }

        private bool UpdateSelectedTag(ElementTag tag)
        {
            // Matched by Equals, so the list's own instance gets selected; the SelectedTag setter
            // runs SetTag, which also clears the element's MeasureTag while IsSelected is true.
            tag = Tags.FirstOrDefault(x => x.Equals(tag));
            var result = tag != null;
            if (result)
                SelectedTag = tag;
            // Raised even when nothing matched, so the view also shows the null selection that
            // Update left.
            OnPropertyChanged(() => SelectedTag);
            return result;
        }

        private void OnRemoveTag(object obj)
        {
            if (obj is ElementTag tag)
            {
                Tags.Remove(tag);
                _reportTemplateDocument.RemoveTag(tag);
            }
        }

        private void OnAddTag(object obj)
        {
            if (string.IsNullOrEmpty(TagName) || string.IsNullOrEmpty(TagName.Trim()))
                return;

            // User tags are matched by their stored name and default tags by their translated
            // name, so typing a default's shown text counts as an existing tag.
            var tag = _reportTemplateDocument.Tags.Values.FirstOrDefault(x => x.Name == TagName) ??
                      ElementTag.DefaultTags.FirstOrDefault(x => TranslateHelper.Translate(x.Name) == TagName);
            if (tag != null)
            {
                _uiManager.ShowMessageBox("Warning", "ExistedTag", MessageBoxButtonEnum.Ok, null);
                // An existing tag that is not in this list, such as one of another tag type, only
                // triggers the warning and is not selected.
                if (Tags.Contains(tag))
                    SelectedTag = tag;
                return;
            }

            // The new tag gets a fresh GUID id, the trimmed name and this picker's tag type. It is
            // selected last, which applies it to the element when IsSelected is true.
            var newTag = new ElementTag(Guid.NewGuid().ToString(), TagName.Trim(), false, _elementTagType);
            Tags.Add(newTag);
            _reportTemplateDocument.AddTag(newTag);
            SelectedTag = newTag;
        }

        public void OnResetTag(object obj)
        {
            // IsSelected is set first so the null selection passes SetTag's gate and clears the
            // element's tag and TagName. If SelectedTag is already null, SetTag runs only through
            // the IsSelected change, when it was false.
            IsSelected = true;
            SelectedTag = null;
        }

        private void SetTag()
        {
            if (!IsSelected) return;
            _elementViewModel.Tag = _selectedTag;
            TagName = _selectedTag?.DisplayName;
            // Falls back from DisplayName to Name to an empty string, so a null selection leaves
            // TagName empty.
            if (string.IsNullOrEmpty(TagName))
            {
                TagName = _selectedTag?.Name ?? string.Empty;
            }

            // Any measure tag is dropped whenever a tag is applied, null included.
            _elementViewModel.MeasureTag = null;
        }

        public void SetTag(string id)
        {
            var newTag = Tags.FirstOrDefault(a => a.Id == id);
            if (newTag != null)
            {
                SelectedTag = newTag;
            }
        }
    }
}
