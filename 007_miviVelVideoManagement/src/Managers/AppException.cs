using System;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// A failed service result, with a message meant for the user.
    /// </summary>
    public class AppException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public AppException(string message) : base(message)
        {
        }
    }
}
