using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Creates cases with their images and uploads them.
    /// </summary>
    public interface ICreateNewCaseManager
    {
        /// <summary>Raised when an upload ended, successfully (true) or not.</summary>
        event EventHandler<bool> OnUpLoadCompleted;

        /// <summary>Creates the case and uploads its images.</summary>
        void CreateCaseAndUploadImages(string patientId, string patientName, List<SelfBuiltCaseInfo> images);
    }
}
