using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// An object that raises <see cref="Updated"/> when it changes. While a lock from
    /// <see cref="LockOnUpdating"/> is held, changes are gathered and raised once when it ends.
    /// </summary>
    public abstract class UpdateObjectBase
    {
        private readonly ProcessingBreaker _breaker;
        private bool _pending;

        /// <summary>Makes the object.</summary>
        protected UpdateObjectBase()
        {
            _breaker = new ProcessingBreaker(() =>
            {
                if (_pending)
                {
                    TryUpdate();
                }
            });
        }

        /// <summary>Raised after a change.</summary>
        public event EventHandler Updated;

        /// <summary>Holds back <see cref="Updated"/> until the returned object is disposed.</summary>
        public IDisposable LockOnUpdating()
        {
            return _breaker.PauseProcessing();
        }

        /// <summary>Raises <see cref="Updated"/> now, or when the lock ends.</summary>
        protected void TryUpdate()
        {
            if (_breaker.Paused)
            {
                _pending = true;
                return;
            }
            _pending = false;
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
