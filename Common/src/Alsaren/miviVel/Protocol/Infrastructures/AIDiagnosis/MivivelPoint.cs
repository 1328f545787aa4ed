namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// A point in image pixels (a point of a detected object's contour).
    /// </summary>
    public class MivivelPoint
    {
        /// <summary>X.</summary>
        public double X { get; set; }

        /// <summary>Y.</summary>
        public double Y { get; set; }
    }
}
