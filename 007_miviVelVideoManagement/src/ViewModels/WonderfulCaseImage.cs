/*
 * WonderfulCaseImage carries one image's bytes and a remove command that hands the image to any
 * subscriber, which lets the owning list delete it. VideoCategoryViewModel is a selectable
 * category whose selection changes are reported both through SelectedChanged and through property
 * notification.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;

namespace miviVel.Video.Management.ViewModels
{
    public class WonderfulCaseImage
    {
        public byte[] ImageDatas { get; set; }
        public ButtonCommand RemoveImageCommand { get; }
        public event Action<WonderfulCaseImage> RemoveWonderfulImage;
        public WonderfulCaseImage()
        {
            RemoveImageCommand = new ButtonCommand(OnRemoveImageCommand);
        }
        private void OnRemoveImageCommand(Object obj)
        {
            // Does nothing when no owner has subscribed.
            if (this.RemoveWonderfulImage != null)
                this.RemoveWonderfulImage(this);
        }
    }

    public class VideoCategoryViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        private bool _isSelected;
        public string Id { get; set; }
        public bool IsSelected
        {
            get => _isSelected; set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // SelectedChanged fires before PropertyChanged, with null event args. During
                    // construction the delegate is still unset, so the initial IsSelected value
                    // triggers no callback.
                    SelectedChanged?.Invoke(this, null);
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// A public delegate field rather than an event, so outside code can also replace or invoke
        /// it directly.
        /// </summary>
        public EventHandler SelectedChanged;

        public VideoCategoryViewModel(string id, string model, bool isSelected)
        {
            Id = id;
            Description = model;
            IsSelected = isSelected;
        }
    }
}
