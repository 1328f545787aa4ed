using System;

namespace miviVel.Video.Management.Exceptions
{
    /// <summary>
    /// An upload to a cloud storage that did not finish.
    /// </summary>
    public class MivivelException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public MivivelException(string message) : base(message)
        {
        }
    }
}
