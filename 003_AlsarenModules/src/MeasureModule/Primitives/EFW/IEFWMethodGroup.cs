using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    /// <summary>
    /// EFW method group.
    /// </summary>
    public interface IEFWMethodGroup
    {
        /// <summary>
        /// Gets the name of the authors.
        /// </summary>
        /// <value>The name of the authors.</value>
        string AuthorName { get; }

        /// <summary>
        /// Gets the candidate methods.
        /// </summary>
        /// <value>The candidate methods.</value>
        IReadableList<BaseType> CandidateMethods { get; }

        /// <summary>
        /// Gets or sets the working method.
        /// </summary>
        /// <value>The working method.</value>
        BaseType WorkingMethod { get; set; }

        /// <summary>
        /// Occurs when real method changed.
        /// </summary>
        event EventHandler WorkingMethodChanged;

        /// <summary>
        /// Gets the matched method.
        /// </summary>
        /// <returns>The matched method.</returns>
        /// <param name="items">Items.</param>
        BaseType GetMatchedMethod(IEnumerable<string> items);

        /// <summary>
        /// Gets the name of the dependent items.
        /// </summary>
        /// <returns>The dependent items.</returns>
        /// <param name="method">Method.</param>
        IReadableList<string> GetDependentItems(BaseType method);

        /// <summary>
        /// Gets the name of the dependent items.
        /// </summary>
        /// <returns>The dependent items.</returns>
        IReadableList<string> GetDependentItems();
        
        /// <summary>
        /// estimates the efw .
        /// </summary>
        /// <returns>The efw.</returns>
        /// <param name="method">Method.</param>
        /// <param name="dependents">Dependents.</param>
        FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents);
    }
}
