/*
 * Holds one drawable piece of an auto-measure result as a geometry type and a fixed array of
 * points.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Infrastructure.Enums;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public struct AutoMeasureGeometry
    {
        public Point[] Points
        {
            get;
            private set;
        }

        public AutoMeasureGeometryType GeometryType
        {
            get;
            private set;
        }

        /// <summary>
        /// Copies the list into a new array, so later changes to the caller's list do not reach it.
        /// A null list gives an empty array, but a default-constructed struct still has null
        /// Points.
        /// </summary>
        public AutoMeasureGeometry(AutoMeasureGeometryType geometryType, List<Point> points)
            : this()
        {
            GeometryType = geometryType;
            if (points != null)
            {
                Points = points.ToArray();
            }
            else
            {
                Points = new Point[0];
            }
        }
    }
}
