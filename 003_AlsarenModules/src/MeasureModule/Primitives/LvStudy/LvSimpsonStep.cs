/*
 * Values count up in declared order, from None at 0 to Done at 5.
 */
namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// 定义了LvSimpson测量过程中的所有步骤
    /// </summary>
    internal enum LvSimpsonStep
    {
        None,
        SplineBeginEdit,
        SplineEditing,
        SplineEndEdit,
        SplineCompleted,
        Done
    }
}
