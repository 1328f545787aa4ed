using System;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    /// <summary>
    /// Carries one value with an event (the old state, the changed setting's name ...).
    /// </summary>
    public class NotifyEventArgs<T> : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public NotifyEventArgs(T value)
        {
            Instance = value;
        }

        /// <summary>The value carried.</summary>
        public T Instance { get; private set; }
    }
}
