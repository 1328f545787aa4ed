/*
 * Three table categories, GA at 0, FG at 1 and EFW at 2, used as the first key in
 * IObstetricDataProvider lookups.
 */
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public enum OBTableCategory
    {
        GA,
        FG,
        EFW
    }
}
