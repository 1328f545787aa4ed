using System.Collections.Generic;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Renders the pages of a report as preview images.
    /// </summary>
    public interface IReportPreviewImagesGenerater
    {
        /// <summary>
        /// One image per page of the report.
        /// </summary>
        IEnumerable<ImageInfo> GenerateReportPreviewImages(ReportInfo reportInfo);
    }
}
