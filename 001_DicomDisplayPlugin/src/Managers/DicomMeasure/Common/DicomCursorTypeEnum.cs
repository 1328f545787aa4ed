/*
 * Five cursor icon choices, numbered 0 to 4 from CursorType1Icon.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    public enum DicomCursorTypeEnum
    {
        CursorType1Icon = 0,
        CursorType2Icon,
        CursorType3Icon,
        CursorType4Icon,
        CursorType5Icon,
    }
}
