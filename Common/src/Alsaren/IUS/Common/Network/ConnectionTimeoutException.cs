using System;

namespace Alsaren.IUS.Common.Network
{
    /// <summary>
    /// The server could not be reached in time.
    /// </summary>
    public class ConnectionTimeoutException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public ConnectionTimeoutException(string message) : base(message)
        {
        }
    }
}
