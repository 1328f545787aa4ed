// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
using System;

namespace COSXML.CosException
{
    /// <summary>
    /// A failure on the client side of a call.
    /// </summary>
    public class CosClientException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public CosClientException(string message) : base(message)
        {
        }
    }
}
