using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    /// <summary>
    /// EFW method interface.
    /// </summary>
    public interface IEFWMethod : INamedObject<string>
    {
        /// <summary>
        /// Gets the name of the authors.
        /// </summary>
        /// <value>The name of the authors.</value>
        string AuthorName { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Estimates the fetal weight.
        /// </summary>
        /// <returns>The fetal weight.</returns>
        /// <param name="parameters">Parameters.</param>
        FloatValue EstimateFetalWeight(IEnumerable<FloatValue> parameters);

        /// <summary>
        /// Gets the name of the dependent items.
        /// </summary>
        /// <value>The name of the dependent item.</value>
        IReadableList<string> DependentItems { get; }
    }
}
