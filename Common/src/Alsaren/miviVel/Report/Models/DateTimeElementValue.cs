using System;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A date value, or none.
    /// </summary>
    public class DateTimeElementValue : ElementValue<DateTime?>
    {
        /// <summary>
        /// The given date.
        /// </summary>
        public DateTimeElementValue(DateTime? value)
        {
            Value = value;
        }
    }
}
