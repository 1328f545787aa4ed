/*
 * Three internal sync modes with explicit values 0, 1 and 2.
 */
namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal enum TraceLineStartEndSycnMethods
    {
        NoNeedSync = 0,

        ForceToCycleStartEnd = 1,

        TryToCycleStartEnd = 2,
    }
}
