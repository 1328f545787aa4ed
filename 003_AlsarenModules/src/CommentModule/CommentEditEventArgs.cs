/*
 * Event data that carries one Annotation, set at construction and replaceable afterwards.
 */
using System;

namespace Alsaren.Modules.CommentModule
{
    public class CommentEditEventArgs : EventArgs
    {
        public Annotation Annotation { get; set; }

        public CommentEditEventArgs(Annotation annotation)
        {
            Annotation = annotation;
        }
    }
}
