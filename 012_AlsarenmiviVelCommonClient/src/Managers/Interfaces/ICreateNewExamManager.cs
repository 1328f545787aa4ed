using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Creates local exams.
    /// </summary>
    public interface ICreateNewExamManager
    {
        /// <summary>Adds (or updates) the exam of the patient.</summary>
        void AddPatientInfoData(PatientInfoStruct patientInfo);
    }
}
