namespace Alsaren.Modules.MeasureModule.Results
{
    using System.Collections.Generic;

    using Alsaren.Infrastructure.Enums;
    using Alsaren.Modules.MeasureModule.Items;
    using Alsaren.Modules.MeasureModule.Results;

    /// <summary>
    /// Suppots to measure geo feature in a composite diameter.
    /// </summary>
    public class CompositeGeoFeature : GeometryFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeGeoFeature" /> class.
        /// </summary>
        /// <param name="refItem">The reference meausre item.</param>
        /// <param name="xUnit">X-axis's unit</param>
        /// <param name="yUnit">Y-axis's unit</param>
        public CompositeGeoFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit) : base(refItem, xUnit, yUnit)
        {
        }

        /// <summary>
        /// Gets the geometries.
        /// </summary>
        public IList<IGeometry> Geometry { get; private set; }
    }
}
