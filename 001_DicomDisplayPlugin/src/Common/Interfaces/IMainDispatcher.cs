/*
 * Wraps the Invoke and BeginInvoke dispatcher pattern, so callers need no Dispatcher reference.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IMainDispatcher
    {
        void Invoke(Action action);
        void BeginInvoke(Action action);
    }
}
