using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// One exam: its patient, its general, OB and urology information and its scans.
    /// </summary>
    public class ExamInfo
    {
        /// <summary>Makes an exam held on <paramref name="examDate"/>.</summary>
        public ExamInfo(DateTime examDate)
        {
            ExamDate = examDate;
            Patient = new PatientInfo();
            GeneralInfo = new GeneralExamInfo();
            OBInfo = new OBExamInfo();
            URInfo = new URExamInfo();
            ScanNodes = new NamedList<IScanNode>();
        }

        /// <summary>When the exam was held.</summary>
        public DateTime ExamDate { get; private set; }

        /// <summary>The patient.</summary>
        public PatientInfo Patient { get; private set; }

        /// <summary>Height, weight and BSA.</summary>
        public GeneralExamInfo GeneralInfo { get; private set; }

        /// <summary>Obstetric information.</summary>
        public OBExamInfo OBInfo { get; private set; }

        /// <summary>Urology information.</summary>
        public URExamInfo URInfo { get; private set; }

        /// <summary>True once the exam is closed.</summary>
        public bool IsClosed { get; set; }

        /// <summary>The exam's scans (one per application), by id.</summary>
        public NamedList<IScanNode> ScanNodes { get; private set; }

        /// <summary>True when the worksheet XML must be made again.</summary>
        public bool IsWorksheetXmlInvalid { get; private set; }

        /// <summary>Adds a scan; false when one with its id is there already.</summary>
        public bool AddScanNode(IScanNode scanNode)
        {
            if (scanNode == null || ScanNodes.ContainsKey(scanNode.Name))
            {
                return false;
            }
            ScanNodes.Add(scanNode);
            return true;
        }

        /// <summary>The scan named <paramref name="id"/>, or the first one for null.</summary>
        public IScanNode GetScan(string id)
        {
            return id == null ? (ScanNodes.Count > 0 ? ScanNodes[0] : null) : ScanNodes.TryGetItem(id);
        }

        /// <summary>Marks the worksheet XML to be made again.</summary>
        public void InvalidateWorksheetXml()
        {
            IsWorksheetXmlInvalid = true;
        }
    }
}
