// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
using System;

namespace COSXML.CosException
{
    /// <summary>
    /// An error the storage answered.
    /// </summary>
    public class CosServerException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public CosServerException(string message) : base(message)
        {
        }
    }
}
