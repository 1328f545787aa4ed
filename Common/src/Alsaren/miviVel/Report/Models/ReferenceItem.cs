namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A value a calculation formula refers to, written [Name"Unit;Category"] in the formula.
    /// </summary>
    public class ReferenceItem
    {
        /// <summary>
        /// The measurement ("ItemId|OutputId") or patient field referred to.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The unit the value is taken in.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// The imaging mode of the measurement, or "PatientInfo".
        /// </summary>
        public string Category { get; set; }
    }
}
