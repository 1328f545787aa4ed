/*
 * Packages an auto-measure outcome as read-only lists of geometries to draw and named float
 * values.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Formulas;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public class AutoMeasureResult
    {
        public IReadableList<AutoMeasureGeometry> Geometries
        {
            get;
            private set;
        }

        public IReadableList<FloatValue> Values
        {
            get;
            private set;
        }

        /// <summary>
        /// Null inputs become empty lists, so consumers can enumerate both properties without null
        /// checks. Values go into a NamedList and geometries into a NotificationList.
        /// </summary>
        public AutoMeasureResult(IEnumerable<AutoMeasureGeometry> geometries, IEnumerable<FloatValue> values)
        {
            Geometries = new NotificationList<AutoMeasureGeometry>(geometries ?? new List<AutoMeasureGeometry>());
            Values = new NamedList<FloatValue>(values ?? new List<FloatValue>());
        }
    }
}
