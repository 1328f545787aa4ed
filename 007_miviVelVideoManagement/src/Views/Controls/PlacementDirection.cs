using System.Windows;
using System.Windows.Media.Effects;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// 表示控件相对于已有控件对象，或者相对于屏幕：上、下、左、右 （Left, Top, Right, Bottom）弹出的方位枚举类型
    /// </summary>
    public enum PlacementDirection
    {
        /// <summary>
        /// The directions are listed as Left, Top, Right, Bottom, not in order around the clock.
        /// </summary>
        Left,

        Top,

        Right,

        Bottom,
    }
}
