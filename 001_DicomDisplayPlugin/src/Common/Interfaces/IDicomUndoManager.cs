using System;
using System.Collections.Generic;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 影像在同步过程中，撤销操作必须同步
    /// </summary>
    public interface IDicomUndoManager
    {
        /// <summary>
        /// Undo发生变化时修改
        /// </summary>
        event EventHandler<UndoEventArgs> UndoChanged;
        /// <summary>
        /// 当前状态
        /// </summary>
        UndoStatus CurrentUndoStatus { get; set; }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="undoItem"></param>
        void Push(IUndoItem undoItem);
        /// <summary>
        /// 弹出一个对象
        /// </summary>
        /// <returns></returns>
        IUndoItem Pop();
        /// <summary>
        /// 查看一个对象
        /// </summary>
        /// <returns></returns>
        IUndoItem Peek();
        /// <summary>
        /// 全部清除
        /// </summary>
        void Clear();
        /// <summary>
        /// 全部弹出
        /// </summary>
        /// <returns></returns>
        List<IUndoItem> PopAll();
    }
}
