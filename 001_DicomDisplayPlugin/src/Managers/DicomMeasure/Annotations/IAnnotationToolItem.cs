/*
 * An IDicomToolItem for annotations. It adds stroke thickness and colour, a read-only
 * DisplayColors list, and a Small, Medium or Big DisplayItemSize.
 */
using System.Collections.Generic;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations
{
    /// <summary>
    /// 标注尺寸大小
    /// </summary>
    public enum DisplayItemSize
    {
        Small,
        Medium,
        Big
    }

    public interface IAnnotationToolItem : IDicomToolItem
    {
        double StrokeThickness { get; set; }
        string BorderStroke { get; set; }
        IReadOnlyList<string> DisplayColors { get; }
        DisplayItemSize DisplaySize { get; set; }
    }
}
