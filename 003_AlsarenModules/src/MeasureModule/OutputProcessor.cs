/*
 * Declares a public class that has no members, fields or behavior.
 */
namespace Alsaren.Modules.MeasureModule
{
    public class OutputProcessor
    {
    }
}
