namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 测量项的状态
    /// </summary>
    public enum UndoItemStatus
    {
        Add,
        Remove,
        Update
    }

    /// <summary>
    /// 是否有操作
    /// </summary>
    public enum UndoStatus
    {
        /// <summary>
        /// Lets the undo manager tell whether a change came from Pop, from Push or from neither.
        /// </summary>
        None,
        Pop,
        Push
    }
}
