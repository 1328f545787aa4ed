/*
 * Seven priority levels with implicit values, Notset at 0 through UserDefined at 6.
 */
namespace Alsaren.Modules.MeasureModule
{
    public enum DefinitionPriorityEnum
    {
        Notset,
        Root,
        Global,
        GlobalCategory,
        GlobalApp,
        FactoryDefault,
        UserDefined
    }
}
