using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A user-defined calculation of a template: its id (the keyword), its formula over values
    /// written [Name"Unit;Category"], and the unit of its result.
    /// </summary>
    [DataContract]
    public class CustomizeCalculation
    {
        private static readonly Regex Reference = new Regex("\\[([^\"\\]]*)\"([^;\"]*);([^\"]*)\"\\]");

        /// <summary>
        /// The keyword the calculation is named by.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// The formula.
        /// </summary>
        [DataMember]
        public string Formula { get; set; }

        /// <summary>
        /// Unit of the result.
        /// </summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// The values the formula refers to, in order, as found by ParseFormula.
        /// </summary>
        public IReadOnlyList<ReferenceItem> ReferencedItems { get; private set; } = new List<ReferenceItem>();

        /// <summary>
        /// The formula with its n-th reference written {n}, as found by ParseFormula.
        /// </summary>
        public string ParsedFormula { get; private set; }

        /// <summary>
        /// Finds the references of the formula and writes each as {n}, the n-th of them.
        /// </summary>
        public void ParseFormula()
        {
            var items = new List<ReferenceItem>();
            ParsedFormula = Reference.Replace(Formula ?? string.Empty, m =>
            {
                items.Add(new ReferenceItem { Name = m.Groups[1].Value, Unit = m.Groups[2].Value, Category = m.Groups[3].Value });
                return "{" + (items.Count - 1) + "}";
            });
            ReferencedItems = items;
        }
    }
}
