using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage
{
    /// <summary>
    /// An image of a subject as downloaded.
    /// </summary>
    public class SubjectImageData
    {
        /// <summary>Image datas.</summary>
        public byte[] ImageDatas { get; set; }

        /// <summary>The local file.</summary>
        public string Path { get; set; }
    }
}
