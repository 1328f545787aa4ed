/*
 * String names used to look up settings parameters in the system setting manager and as group
 * descriptions on the options page. Each value equals its constant's name. Changing a value
 * changes the key that is looked up, so it must match the stored settings.
 */
namespace DicomDisplayPlugin.ViewModels.SystemSetting
{
    public class ParameterConstant
    {
        public const string GroupCursorType = "GroupCursorType";
        public const string CursorType = "CursorType";
        public const string CursorSize = "CursorSize";
        public const string ShapeCursorSize = "ShapeCursorSize";
        public const string GroupResultWindowSetting = "GroupResultWindowSetting";
        public const string ShowResultWindow = "ShowResultWindow";
        public const string ShowResultLocation = "ShowResultLocation";
        public const string ShowResultFontSize = "ShowResultFontSize";
        public const string GroupDisplay = "GroupDisplay";
        public const string AnnotationFontSize = "AnnotationFontSize";
        public const string ShowCursorLine = "ShowCursorLine";
        public const string HoldMeasureLine = "HoldMeasureLine";
        public const string ShowStandardLine = "ShowStandardLine";
        public const string UserCommonSetting = "UserCommonSetting";
    }
}
