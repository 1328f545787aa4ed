/*
 * Base for page view models. It holds a busy flag that notifies bindings only when its value
 * actually changes, and a close command. Running the close command raises ClosedRequest and then
 * marks the page closed through OnClosed. Subclasses can override any step of that chain.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using System;

namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    public abstract class BasePageViewModel : ViewModel, IPageViewModel, IDisposable
    {
        public event EventHandler ClosedRequest;

        public ButtonCommand CloseCommand { get; }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                }
            }
        }

        public bool IsClosed { get; set; }

        protected BasePageViewModel()
        {
            CloseCommand = new ButtonCommand(OnExecuteClose) { Description = "Close" };
        }

        protected virtual void OnExecuteClose(object o)
        {
            OnClosedRequest();
        }

        protected virtual void OnClosedRequest()
        {
            // Listeners are notified before IsClosed becomes true, so a handler still sees the
            // page as open.
            ClosedRequest?.Invoke(this, EventArgs.Empty);
            OnClosed();
        }

        public virtual void OnClosed()
        {
            IsClosed = true;
        }
    }
}
