/*
 * Priority values returned by IObstetricDataProvider.TablePriority, NotSet at 0.
 */
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public enum TablePriorityEnum
    {
        NotSet,
        Root,
        UserDefined
    }
}
