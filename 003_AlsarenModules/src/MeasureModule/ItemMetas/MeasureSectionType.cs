/*
 * Lists the kinds of measurement definition section, and ConverterToString turns each one into
 * text. Every defined member maps to a string equal to its own name, and any value outside the
 * defined members maps to "None".
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    internal enum MeasureSectionType {
        /// <summary>
        /// First member, so default(MeasureSectionType) and the value 0 mean None.
        /// </summary>
        None,
        Root,
        Application,
        MeasureMode,
        Folder,
        Item,
        Calculator,
        OutPut,
        Formular,
        Processor,
        Mechanism,
        Step
    }

    internal static class MeasureSectionTypeEx {
        /// <summary>
        /// MeasureSectionType to text.
        /// </summary>
        public static string ConverterToString(this MeasureSectionType type) {
            // Literal strings are returned instead of calling ToString. An undefined value such as
            // (MeasureSectionType)99 gives "None" here, where ToString would give "99".
            switch (type) {
                case MeasureSectionType.None:
                    return "None";
                case MeasureSectionType.Root:
                    return "Root";
                case MeasureSectionType.Application:
                    return "Application";
                case MeasureSectionType.MeasureMode:
                    return "MeasureMode";
                case MeasureSectionType.Folder:
                    return "Folder";
                case MeasureSectionType.Item:
                    return "Item";
                case MeasureSectionType.Calculator:
                    return "Calculator";
                case MeasureSectionType.OutPut:
                    return "OutPut";
                case MeasureSectionType.Formular:
                    return "Formular";
                case MeasureSectionType.Processor:
                    return "Processor";
                case MeasureSectionType.Mechanism:
                    return "Mechanism";
                case MeasureSectionType.Step:
                    return "Step";
                default:
                    return "None";
            }   
        }
    }
}
