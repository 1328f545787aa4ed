/*
 * Cursor box sizes numbered 0 to 3; each Description attribute holds the size's dimension text,
 * such as 16x16.
 */
using System.ComponentModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    /// <summary>
    /// 选择框的大小
    /// </summary>
    public enum DicomAuxiliarySize
    {
        [Description("10x10")]
        Size10 = 0,
        [Description("16x16")]
        Size16,
        [Description("24x24")]
        Size24,
        [Description("32x32")]
        Size32
    }
}
