/*
 * Declares a comment manager. Comments are read and replaced per ApplicationInfo as string
 * sequences, and are cleared all at once. The cursor is moved to a WPF Point, and CursorMoved
 * reports this with CursorMovedEventArgs. The read-only IsCommentWindowOpened has its own change
 * event.
 */
using System;
using System.Windows;

using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.CommentModule
{
    public interface ICommentManager
    {
        IconAnnotation ItemInRotation { get; set; }

        /// <summary>
        /// 获取评论窗口是否开启
        /// </summary>
        bool IsCommentWindowOpened { get; }

        bool IsCursorShow { get; set; }

        event EventHandler CommentsUpdated;

        event EventHandler CommentWindowOpenedChanged;

        event EventHandler<CursorMovedEventArgs> CursorMoved;

        event EventHandler CurrntCommentFinished;

        event EventHandler CommentRemoved;

        bool Rotate(int value);

        void DoComment();

        void FinishCurrentComment();

        System.Collections.Generic.IEnumerable<string> GetComments(ApplicationInfo application);

        /// <summary>
        /// Takes the whole sequence for one application, the same shape GetComments returns, so the
        /// result of one can be passed to the other.
        /// </summary>
        void UpdateComments(ApplicationInfo application, System.Collections.Generic.IEnumerable<string> comments);

        void ClearComments();

        void MoveCursor(Point position);
    }
}
