using System;
using System.Diagnostics;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Times a piece of work: disposing it logs how long it took.
    /// </summary>
    public sealed class Performance : IDisposable
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private readonly string _what;
        /// <summary>Starts timing the work that <paramref name="format"/> describes.</summary>
        public Performance(string format, params object[] args)
        {
            _what = args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        /// <summary>Logs the time taken.</summary>
        public void Dispose()
        {
            _watch.Stop();
            Alsaren.IUS.Common.Log.Logger.WriteLineDebug("{0} took {1} ms", _what, _watch.ElapsedMilliseconds);
        }
    }
}
