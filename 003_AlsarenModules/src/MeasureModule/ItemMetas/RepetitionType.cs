/*
 * Three repetition modes with implicit values, Normal at 0 through AlwaysRepeat at 2.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public enum RepetitionType
    {
        Normal,
        NotRepeat,
        AlwaysRepeat
    }
}
