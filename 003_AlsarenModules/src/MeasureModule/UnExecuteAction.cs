/*
 * Four modes with implicit values: None at 0, then OneStep, AllSteps and GeometryOnly.
 */
namespace Alsaren.Modules.MeasureModule
{
    public enum UnExecuteAction
    {
        None,
        OneStep,
        AllSteps,
        GeometryOnly
    }
}
