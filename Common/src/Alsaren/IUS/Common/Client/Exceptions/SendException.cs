using System;

namespace Alsaren.IUS.Common.Client.Exceptions
{
    /// <summary>
    /// A message could not be sent or got no answer; the cause is the inner exception.
    /// </summary>
    public class SendException : Exception
    {
        /// <summary>
        /// Wraps the cause of a failed send.
        /// </summary>
        public SendException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
