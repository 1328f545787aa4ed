/*
 * Builds the view of one contest subject from SubjectInfo. It prefixes the text with its index,
 * derives the correct and user answers from the options, and wraps each option and image in its
 * own view model. It then subscribes to the front-page manager's SubjectImageUpdate event. Updates
 * for this subject either add a new image view model through the main dispatcher or fill values
 * still missing on an existing one. DoDispose unsubscribes and clears the images; until then the
 * manager's event keeps this instance referenced.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;
using Alsaren.miviVel.Protocol.Infrastructures;
using System.Collections.ObjectModel;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class SubjectViewModel:ViewModel
    {
        private IPlatformManager _platformManager;
        private readonly IFrontPageManager _frontPageManager;
        public string Id { get; }
        public int Index { get; }
        public double Score { get; }
        public string Subject { get; }
        public SubjectType Type { get; }
        public bool IsReview { get; set; }
        public ObservableCollection<SubjectItemViewModel> Items { get; set; }
        public ObservableCollection<SubjectImageViewMode> Images { get; set; }
        private string _correctAnswer;
        public string CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                if(_correctAnswer != value)
                {
                    _correctAnswer = value;
                    OnPropertyChanged(() => CorrectAnswer);
                }
            }
        }

        private string _myAnswer;
        public string MyAnswer
        {
            get => _myAnswer;
            set
            {
                if(_myAnswer != value)
                {
                    _myAnswer = value;

                }
                // Raises a notification on every set, even when the value is unchanged.
                OnPropertyChanged(() => MyAnswer);
            }
        }
        public bool IsDisplayAnswer { get; set; }

        public SubjectViewModel(SubjectInfo info,bool isDisplayAnswer)
        {
            Id = info.Id;
            Index = info.Index;
            // For example, Index 3 with subject "Which..." gives "3. Which...".
            Subject = info.Index + ". " + info.Subject;
            Score = info.Score;
            Type = info.Type;
            IsDisplayAnswer = isDisplayAnswer;
            // Each option marked as answer contributes the first character of its Content, so
            // every Content must be at least one character long; options "A. x" and "C. y" both
            // marked give "A,C".
            CorrectAnswer = string.Join(",", info.Items.Where(f => f.IsAnswer).Select(f => f.Content.Substring(0, 1)));
            MyAnswer = string.Join(",", info.Items.Where(f => f.IsMyAnswer).Select(f => f.Content.Substring(0, 1)));
            // Correctness compares the two joined strings, which follow the same option order;
            // when neither side has any marked option, both are empty and count as correct.
            var items = info.Items.Select(i => new SubjectItemViewModel(i,CorrectAnswer == MyAnswer, isDisplayAnswer));
            Items = new ObservableCollection<SubjectItemViewModel>(items);

            var images = info.Images.Select(i => new SubjectImageViewMode(i));
            Images = new ObservableCollection<SubjectImageViewMode>(images);

            _frontPageManager = AppManager.Instance.GetManager<IFrontPageManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            // The handler is subscribed only after Images is built, so it always sees a non-null
            // collection.
            _frontPageManager.SubjectImageUpdate += OnSubjectImageUpdate;
        }

        private void OnSubjectImageUpdate(object sender, SubjectImageInfo e)
        {
            if (this.Id == e.SubjectId)
            {
                // An existing image matches only when both Token and Id agree.
                var image = Images.FirstOrDefault(i => i.Token == e.Token && i.Id ==e.Id);

                if(image == null)
                {
                    // The add goes through the main dispatcher, while the in-place updates below
                    // run on whichever thread raises the event.
                    _platformManager.MainDispatcher.Invoke(() => {
                        Images.Add(new SubjectImageViewMode(e));
                    });
                }
                else
                {
                    // Only missing values are filled; values already present are never
                    // overwritten.
                    if(image.ImageBytes == null)
                    {
                        image.ImageBytes = e.Data?.ImageDatas;
                    }

                    if(image.FirstImageBytes == null)
                    {
                        image.FirstImageBytes = e.FirstImageData?.ImageDatas;
                        // For a video, ImageBytes is replaced by the first image, even if the
                        // branch above has just set it from Data.
                        if (e.IsVideo)
                        {
                            image.ImageBytes = e.FirstImageData?.ImageDatas;
                        }
                    }
                    if(string.IsNullOrEmpty(image.ImagePath))
                    {
                        image.ImagePath = e.Data?.Path;
                    }
                }
               
            }
        }

        protected override void DoDispose()
        {
            base.DoDispose();

            // Without this, the manager's event would keep calling into a disposed instance.
            _frontPageManager.SubjectImageUpdate -= OnSubjectImageUpdate;
            this.Images.Clear();
        }
    }
}
