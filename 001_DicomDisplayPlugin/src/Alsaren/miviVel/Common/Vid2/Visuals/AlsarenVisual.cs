namespace Alsaren.miviVel.Common.Vid2.Visuals
{
    /// <summary>
    /// One visual (display area) of a Vid2 image.
    /// </summary>
    public class AlsarenVisual
    {
        /// <summary>
        /// A visual with its indicator.
        /// </summary>
        public AlsarenVisual(AlsarenVisualIndicator indicator)
        {
            Indicator = indicator;
        }

        /// <summary>Which visual this is.</summary>
        public AlsarenVisualIndicator Indicator { get; }
    }
}
