using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Names a measured value an element shows: which measurement, method, mode, output and unit.
    /// </summary>
    [DataContract]
    public class MeasureTag
    {
        /// <summary>
        /// Prefix of the ids of user-defined measurements.
        /// </summary>
        public const string UserIdPrefix = "ReportTemplate.";

        /// <summary>
        /// Measurement methods the value may come from.
        /// </summary>
        [DataMember]
        public string[] AvailableMethods { get; set; } = new string[0];

        /// <summary>
        /// Base measurement type.
        /// </summary>
        [DataMember]
        public string BaseType { get; set; }

        /// <summary>
        /// Calculation id.
        /// </summary>
        [DataMember]
        public string CalculationId { get; set; }

        /// <summary>
        /// Id the measurement is matched by.
        /// </summary>
        [DataMember]
        public string MatchId { get; set; }

        /// <summary>
        /// Measurement method.
        /// </summary>
        [DataMember]
        public string Method { get; set; }

        /// <summary>
        /// Imaging mode.
        /// </summary>
        [DataMember]
        public string Mode { get; set; }

        /// <summary>
        /// Output of the calculation.
        /// </summary>
        [DataMember]
        public string Output { get; set; }

        /// <summary>
        /// Output in the second naming.
        /// </summary>
        [DataMember]
        public string OutputV2 { get; set; }

        /// <summary>
        /// Unit of the value.
        /// </summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// Id of a user-defined measurement, prefixed "ReportTemplate.".
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Whether the measurement is a user-defined calculation.
        /// </summary>
        [DataMember]
        public bool IsCustomize { get; set; }

        /// <summary>
        /// UserId without the "ReportTemplate." prefix.
        /// </summary>
        public string UserIdWithoutPrefix => UserId != null && UserId.StartsWith(UserIdPrefix) ? UserId.Substring(UserIdPrefix.Length) : UserId;
    }
}
