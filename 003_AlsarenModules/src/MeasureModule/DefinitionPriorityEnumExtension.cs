/*
 * Compares two DefinitionPriorityEnum values by their underlying integers, and the larger one
 * counts as the higher priority.
 */
namespace Alsaren.Modules.MeasureModule
{
    internal static class DefinitionPriorityEnumExtension
    {
        public static bool IsHigherPriority(this DefinitionPriorityEnum priority, DefinitionPriorityEnum other)
        {
            return (int)priority > (int)other;
        }
    }
}
