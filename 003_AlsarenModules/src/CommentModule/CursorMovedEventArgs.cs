/*
 * Event data holding the screen point that a cursor move was requested to, read-only after
 * construction.
 */
using System;
using System.Windows;

namespace Alsaren.Modules.CommentModule
{
    public class CursorMovedEventArgs : EventArgs
    {
        public CursorMovedEventArgs(Point position)
        {
            this.Position = position;
        }

        public Point Position { get; private set; }
    }
}
