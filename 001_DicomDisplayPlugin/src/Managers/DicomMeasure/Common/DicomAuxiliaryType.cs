namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    /// <summary>
    /// 辅助件的类型
    /// </summary>
    public enum DicomAuxiliaryType
    {
        /// <summary>
        /// //小十字
        /// </summary>
        SmallCross,
        /// <summary>
        /// //大十字
        /// </summary>
        BigCross,
        /// <summary>
        /// 微型
        /// //微型
        /// </summary>
        MicroCross
    }
}
