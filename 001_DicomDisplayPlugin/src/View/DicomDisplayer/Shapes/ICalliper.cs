using System.Windows;
using System.Windows.Media;
using Alsaren.IUS.Common.UI;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    /// <summary>
    /// 刻度尺接口
    /// </summary>
    public interface ICalliper
    {
        /// <summary> 
        /// 获取当前大小的刻度尺
        /// </summary> 
        Geometry GetCalliper(Point point, int size);
    }
}
