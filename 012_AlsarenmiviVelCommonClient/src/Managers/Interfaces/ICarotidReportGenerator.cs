using System;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Generates the carotid AI report.
    /// </summary>
    public interface ICarotidReportGenerator
    {
        /// <summary>Raised when its images are loaded: true when all loaded.</summary>
        event EventHandler<bool> ImageLoaded;
    }
}
