using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An exam data's download progressed.
    /// </summary>
    public class ExamDataDownloadArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public ExamDataDownloadArgs(ExamData examData, double progress, string patientName)
        {
            ExamData = examData;
            Progress = progress;
            PatientName = patientName;
        }

        /// <summary>Exam data.</summary>
        public ExamData ExamData { get; }

        /// <summary>0 to 1.</summary>
        public double Progress { get; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; }
    }
}
