/*
 * Two shapes with explicit values 0 and 1, so reordering the members leaves the numbers unchanged.
 */
namespace Alsaren.Modules.MeasureModule.Primitives
{
    public enum StraightLineShapeEnum
    {
        StraightLine = 0,

        HalfCircle = 1
    }
}
