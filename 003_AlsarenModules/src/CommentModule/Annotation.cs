/*
 * Base for comment annotations shown as adorners. It holds a position and a replay flag, and
 * raises AnnotationChanged when TopLeft moves to a different point.
 */
using System;
using System.Windows;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.CommentModule
{
    public abstract class Annotation : IAdornerEntry, IAdorner
    {
        public event EventHandler AnnotationChanged;
        /// <summary>
        /// Changing this flag raises no AnnotationChanged event.
        /// </summary>
        private bool _isReplayed;
        public bool IsReplayed
        {
            get { return _isReplayed; }
            set
            {
                _isReplayed = value;
            }
        }

        private Point _topLeft;

        public Point TopLeft
        {
            get { return _topLeft; }
            set
            {
                // Assigning the same point again raises no event, so listeners react only to real
                // moves.
                if (_topLeft != value)
                {
                    _topLeft = value;
                    RaiseAnnotationChangedEvent();
                }
            }
        }

        protected virtual void RaiseAnnotationChangedEvent()
        {
            var handle = AnnotationChanged;
            if (handle != null) handle(this, EventArgs.Empty);
        }
    }
}
