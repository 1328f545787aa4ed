/*
 * Copies each incoming category model into a selectable view model and forwards every item's
 * selection change through a single event, with the changed item as the argument. Closing the
 * modal raises a separate close notification before the base close handling runs. An empty input
 * list gives an empty option list.
 */
using System;
using System.Collections.Generic;
using miviVel.Video.Management.Models;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

namespace miviVel.Video.Management.ViewModels
{
    public class SelectLabelViewModel : ModalPageViewModel, IDisposable
    {
        public List<VideoCategoryViewModel> VideoCategoryOptions { get; }

        public event EventHandler<VideoCategoryViewModel> OnSelectVideoCategory;
        public event Action OnCloseSelectWindow;
        public SelectLabelViewModel(List<VideoCategoryModel> secoundVideoCategories)
        {
            VideoCategoryOptions = new List<VideoCategoryViewModel>();
            foreach (var secoundVideoCategory in secoundVideoCategories)
            {
                var videoCategoryViewModel = new VideoCategoryViewModel(secoundVideoCategory.Id, secoundVideoCategory.Name, secoundVideoCategory.IsSelected);
                videoCategoryViewModel.SelectedChanged += OnVideoCategorySelectedChanged;
                VideoCategoryOptions.Add(videoCategoryViewModel);
            }
        }

        private void OnVideoCategorySelectedChanged(object sender, EventArgs e)
        {
            // The sender slot is null and the changed item travels as the event argument. A sender
            // that is not a VideoCategoryViewModel arrives as a null argument.
            OnSelectVideoCategory?.Invoke(null,sender as VideoCategoryViewModel);
        }

        // 重写窗口关闭按钮
        protected override void OnExecuteClose(object o)
        {
            // Subscribers are notified before the base close runs, so they see the modal while it
            // is still open.
            OnCloseSelectWindow?.Invoke();
            base.OnExecuteClose(o);
        }
    }
}
