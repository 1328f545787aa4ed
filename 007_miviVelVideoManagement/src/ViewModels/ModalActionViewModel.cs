/*
 * Runs a given Action on a thread-pool thread behind a modal. Construction starts the work at
 * once, IsBusy is true while it runs, and OnClosedRequest is called when the action ends, whether
 * it finishes or throws.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using miviVel.Video.Management.Managers;


namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// 展示动作
    /// </summary>
    class ModalActionViewModel: BasePageViewModel, IModalActionViewModel
    {
        private readonly Action _action;
        public ModalActionViewModel(Action action, string descpription = null)
        {
            this._action = action;
            if (!string.IsNullOrEmpty(descpription))
            {
                this.Description = descpription.Translate();
            }
            // Called without await, so the constructor returns while the action is still running.
            // As an async void method, OnLoadedAsync must catch everything itself, because no
            // caller can observe its exceptions.
            OnLoadedAsync();
        }

        private async void OnLoadedAsync()
        {
            try
            {
                await DoActionAsync();
            }
            catch (Exception ex)
            {
                // A failing action is logged and still ends with the modal closed.
                Logger.WriteLineError($"ModalAction error. ex: {ex}");
            }
        }

        private async Task DoActionAsync()
        {
            IsBusy = true;
            try
            {
                // Task.Run moves the action off the calling thread. The finally block clears
                // IsBusy before requesting the close.
                await Task.Run(() => { this._action(); });
            }
            finally
            {
                IsBusy = false;

                OnClosedRequest();
            }
        }
    }
}
