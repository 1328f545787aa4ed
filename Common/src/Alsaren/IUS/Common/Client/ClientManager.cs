using System;
using System.Collections.Generic;

namespace Alsaren.IUS.Common.Client
{
    /// <summary>
    /// Base of the client's managers: disposing releases managed resources once.
    /// </summary>
    public abstract class ClientManager : IClientManager
    {
        /// <summary>_disposed.</summary>
        private bool _disposed;

        /// <summary>Releases the manager's resources once.</summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            OnDisposeManagedResource();
        }

        /// <summary>Override to release managed resources; call the base.</summary>
        protected virtual void OnDisposeManagedResource() { }
    }
}
