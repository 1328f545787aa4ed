using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// A tree of custom tags to label the report with; the tags the report carries start checked.
    /// </summary>
    public class CustomTagsTreeViewModel : ViewModel
    {
        private bool _isChecked;

        /// <summary>Shows the tag tree for the report.</summary>
        public CustomTagsTreeViewModel(ReportInfo reportInfo, CustomTagTree model)
        {
            Model = model;
            _isChecked = reportInfo?.CustomTagList?.Contains(model.Code) == true;
            Children = new ObservableCollection<CustomTagsTreeViewModel>(
                (model.Children ?? new List<CustomTagTree>()).Select(c => new CustomTagsTreeViewModel(reportInfo, c)));
        }

        /// <summary>The tag.</summary>
        public CustomTagTree Model { get; }

        /// <summary>The tags under it.</summary>
        public ObservableCollection<CustomTagsTreeViewModel> Children { get; }

        /// <summary>Whether the report carries the tag.</summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>False when the tree is required and none of its tags is checked.</summary>
        public bool Validate()
        {
            return !Model.IsRequired || GetSubmitTagResult().Any();
        }

        /// <summary>The codes of the checked tags of the tree.</summary>
        public IEnumerable<string> GetSubmitTagResult()
        {
            var codes = IsChecked ? new List<string> { Model.Code } : new List<string>();
            codes.AddRange(Children.SelectMany(c => c.GetSubmitTagResult()));
            return codes;
        }
    }
}
