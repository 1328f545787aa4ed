using System;

namespace DicomDisplayPlugin.Extensions
{
    /// <summary>
    /// Bit flags. Revert is 0x02 and InvisibleHidden is 0x04, so RevertHidden is 0x06; bit 0x01 is
    /// not used.
    /// </summary>
    [Flags]
    public enum BoolToVisibilityEnums
    {
        None = 0x00,

        /// <summary>
        /// 是否颠倒转换  true --collapsed   false--visible 表示当true时 为可见
        /// </summary>
        Revert = 0x02,

        /// <summary>
        /// 表示隐藏 或者 不可见
        /// </summary>
        InvisibleHidden = 0x04,

        /// <summary>
        /// 表示 为０　或者 collapsed
        /// <![CDATA[
        ///_________________________________________________
        ///| false/None    |       true                     |
        ///| 不转换          |       转换                     |
        ///| collapsed/1   |       visible/0                |
        ///| visible/0     |       collapsed/1              |
        ///|________________________________________________|
        /// ]]>
        /// </summary>
        RevertHidden = Revert | InvisibleHidden,
    }

}
