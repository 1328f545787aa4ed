/*
 * Represents one answer option of a subject, copied from SubjectItemInfo together with two flags
 * computed by the caller: whether the user's answer to the whole subject is correct, and whether
 * answers are displayed. Only IsChecked raises change notifications.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class SubjectItemViewModel : ViewModel
    {
        public string SubjectId { get; set; }
        public int Index { get; set; }
        public string Content { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }

        public bool IsAnswer { get; set; }
        public bool IsMyAnswer { get; set; }
        public bool IsMyAnswerCorrect { get; set; }
        public bool IsDisplayAnswer { get; set; }
        public SubjectItemViewModel(SubjectItemInfo info,bool isMyAnswerCorrect,bool isDisplayAnswer)
        {
            SubjectId = info.SubjectId;
            Index = info.Index;
            Content = info.Content;
            IsAnswer = info.IsAnswer;
            IsMyAnswer = info.IsMyAnswer;
            // This flag is per subject, so every option of one subject gets the same value.
            IsMyAnswerCorrect = isMyAnswerCorrect;

            IsDisplayAnswer = isDisplayAnswer;
        }

        /// <summary>
        /// Writes the field directly and raises no notification, so a bound view does not update;
        /// use the IsChecked setter when the view must refresh.
        /// </summary>
        public void SetCheckState(bool isChecked)
        {
            _isChecked = isChecked;
        }
    }
}
