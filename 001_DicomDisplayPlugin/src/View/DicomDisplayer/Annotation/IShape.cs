namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    /// <summary>
    /// 图元接口
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// 获取本类的名称
        /// </summary>
        string Id { get; }

    }
}
