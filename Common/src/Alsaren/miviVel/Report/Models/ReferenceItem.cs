namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A value a custom calculation's formula refers to, written [Name"Unit;Category"] in the
    /// formula (for example [Height"cm;PatientInfo"]).
    /// </summary>
    public class ReferenceItem
    {
        /// <summary>
        /// The measurement (ItemId|Output) or patient field referred to.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The unit the value is taken in.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Where the value comes from: a mode ("2D", "M", "Doppler") or "PatientInfo".
        /// </summary>
        public string Category { get; set; }
    }
}
