using System.Windows;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The elastography function of an image.
    /// </summary>
    public interface IElastoImageCalculate : IFunction
    {
        /// <summary>The mean strain (a ratio) inside the shape through <paramref name="points"/> in <paramref name="area"/>.</summary>
        float ComputeAverageStrain(IVisualArea area, Point[] points);
    }
}
