using System.ComponentModel;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Tells about a value a handler may veto by setting <see cref="CancelEventArgs.Cancel"/>.
    /// </summary>
    public class CancelNotifyEventArgs<T> : CancelEventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public CancelNotifyEventArgs(T value)
        {
            Instance = value;
        }

        /// <summary>The value carried.</summary>
        public T Instance { get; private set; }
    }
}
