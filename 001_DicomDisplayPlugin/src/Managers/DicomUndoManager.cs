/*
 * Undo manager built on a last-in-first-out stack of IUndoItem entries with a settable status.
 * Peek and Pop return null on an empty stack instead of throwing as Stack<T> does. Pop sets
 * CurrentUndoStatus to Pop when it removes a non-null item; nothing else here changes that status
 * after construction. UndoChanged is raised only through the overridable OnUndoChanged.
 */
using System;
using System.Collections.Generic;
using DicomDisplayPlugin.Common.Interfaces;

namespace DicomDisplayPlugin.Managers
{
    /// <summary>
    /// dicom回退管理员
    /// </summary>
    public class DicomUndoManager : IDicomUndoManager
    {
        private readonly Stack<IUndoItem> _undoStack;

        public DicomUndoManager()
        {
            CurrentUndoStatus = UndoStatus.None;
            _undoStack = new Stack<IUndoItem>();
        }

        public event EventHandler<UndoEventArgs> UndoChanged;

        public UndoStatus CurrentUndoStatus { get; set; }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="undoItem"></param>
        public void Push(IUndoItem undoItem)
        {
            // Null items are accepted. When such an item is popped it comes back as null and the
            // status stays unchanged.
            _undoStack.Push(undoItem);
        }

        /// <summary>
        /// 察看顶部
        /// </summary>
        /// <returns></returns>
        public IUndoItem Peek()
        {
            if (_undoStack.Count > 0)
            {
                return _undoStack.Peek();
            }
            return null;
        }

        /// <summary>
        /// 删除顶部
        /// </summary>
        /// <returns></returns>
        public IUndoItem Pop()
        {
            if (_undoStack.Count > 0)
            {
                var top = _undoStack.Pop();
                if (top != null)
                {
                    CurrentUndoStatus = UndoStatus.Pop;
                }
                return top;
            }
            return null;
        }

        /// <summary>
        /// 清除所有
        /// </summary>
        public void Clear()
        {
            _undoStack.Clear();
        }

        /// <summary>
        /// Returns the items from top to bottom: pushing A, B, C gives [C, B, A]. Unlike Pop, it
        /// leaves CurrentUndoStatus unchanged.
        /// </summary>
        public List<IUndoItem> PopAll()
        {
            var undoItems = new List<IUndoItem>();
            while (_undoStack.Count > 0)
            {
                var undoItem = _undoStack.Pop();
                undoItems.Add(undoItem);
            }
            return undoItems;
        }

        /// <summary>
        /// 撤销事件发生改变的时候，触发
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnUndoChanged(UndoEventArgs e)
        {
            UndoChanged?.Invoke(this, e);
        }
    }
}
