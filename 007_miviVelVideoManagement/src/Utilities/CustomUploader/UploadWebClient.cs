/*
 * A WebClient whose requests apply one Timeout value, in milliseconds, to both connecting and
 * reading or writing the body.
 */
using System;
using System.Net;

namespace miviVel.Video.Management.Utilities.CustomUploader
{
   public  class UploadWebClient :WebClient
    {
        public int Timeout { get; set; }
        public UploadWebClient(int timeout)
        {
            Timeout = timeout;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast assumes HTTP or HTTPS addresses.
            var request = (HttpWebRequest)base.GetWebRequest(address);
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            return request;
        }
    }
}
