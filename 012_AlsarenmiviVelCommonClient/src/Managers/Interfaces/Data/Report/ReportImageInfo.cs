namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report
{
    /// <summary>
    /// An image a report can show.
    /// </summary>
    public class ReportImageInfo
    {
        /// <summary>The image's name.</summary>
        public string Name { get; set; }

        /// <summary>The length of a pixel.</summary>
        public double PixelLength { get; set; }
    }
}
