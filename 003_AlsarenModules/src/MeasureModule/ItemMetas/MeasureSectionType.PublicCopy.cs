/*
 * Ten section kinds with implicit values, None at 0; reordering the members changes their integer
 * values.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    /// <summary>
    /// 标识测量配置中某一个分支的配置类型
    /// </summary>
    public enum MeasureSectionType
    {
        None,
        Root,
        Application,
        MeasureMode,
        Folder,
        Item,
        Calculator,
        OutPut,
        Formular,
        Processor
    }
}
