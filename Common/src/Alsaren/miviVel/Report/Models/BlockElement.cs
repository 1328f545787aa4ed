using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of the elements that stand as blocks of a body.
    /// </summary>
    [DataContract]
    public abstract class BlockElement : ReportElement, IBlockElement
    {
        /// <summary>
        /// Creates a block with no parent.
        /// </summary>
        protected BlockElement()
        {
        }

        /// <summary>
        /// Creates a block held by the given parent.
        /// </summary>
        protected BlockElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The elements the block holds, nested ones included; none by default.
        /// </summary>
        public virtual IEnumerable<IElement> Elements => Enumerable.Empty<IElement>();
    }
}
