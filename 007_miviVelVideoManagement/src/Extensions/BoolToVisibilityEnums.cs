/*
 * Flag values for turning a boolean into visibility; RevertHidden combines Revert (2) and
 * InvisibleHidden (4) into 6.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    /// <summary>
    /// 对于控件的可见属性值的翻译枚举，通过这个枚举可以自动将表达式中的单一值转换成多个值，基准值为 Visible。
    /// </summary>
    [Flags]
    public enum BoolToVisibilityEnums
    {
        None = 0,

        /// <summary>
        /// 取反
        /// </summary>
        Revert = 2,

        InvisibleHidden = 4,

        RevertHidden = Revert | InvisibleHidden,
    }
}
