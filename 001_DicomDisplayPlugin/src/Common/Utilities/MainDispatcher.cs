/*
 * Thin wrapper that exposes a WPF Dispatcher through IMainDispatcher. Invoke runs the action on
 * the dispatcher thread and blocks until it finishes, while BeginInvoke queues the action and
 * returns at once.
 */
using System;
using System.Windows.Threading;
using DicomDisplayPlugin.Common.Interfaces;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class MainDispatcher : IMainDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public MainDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }
    }
}
