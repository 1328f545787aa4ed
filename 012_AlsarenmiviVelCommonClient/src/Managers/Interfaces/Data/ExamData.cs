using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An image or cine of an exam.
    /// </summary>
    public class ExamData
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Exam record id.</summary>
        public string ExamRecordId { get; set; }

        /// <summary>Index.</summary>
        public int Index { get; set; }

        /// <summary>Whether it is a cine.</summary>
        public bool IsMovie { get; set; }

        /// <summary>The exam application it was taken in.</summary>
        public string Application { get; set; }

        /// <summary>Download state.</summary>
        public DownloadState DownloadState { get; set; }

        /// <summary>The file kind.</summary>
        public VidType DataType { get; set; }

        /// <summary>Whether it is the scanner's own image format.</summary>
        public bool IsAlsarenImage { get; set; }

        /// <summary>The carotid data.</summary>
        public CarotidInfo CarotidInfo { get; set; } = new CarotidInfo();
    }
}
