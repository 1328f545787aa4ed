using System;

namespace Alsaren.Models.Base.Utilities
{
    /// <summary>
    /// Pauses a piece of processing: while any pause from <see cref="PauseProcessing"/> is held,
    /// <see cref="Paused"/> is true; when the last one ends the resume action runs once.
    /// </summary>
    public class ProcessingBreaker
    {
        private readonly Action _onResume;

        /// <summary>Makes a breaker that runs <paramref name="onResume"/> when a pause ends.</summary>
        public ProcessingBreaker(Action onResume = null)
        {
            _onResume = onResume;
        }

        /// <summary>Number of pauses held.</summary>
        public int Counter { get; set; }

        /// <summary>True while a pause is held.</summary>
        public bool Paused
        {
            get { return Counter > 0; }
        }

        /// <summary>Pauses until the returned object is disposed.</summary>
        public IDisposable PauseProcessing()
        {
            Counter++;
            return new Pause(this);
        }

        private sealed class Pause : IDisposable
        {
            private ProcessingBreaker _owner;

            public Pause(ProcessingBreaker owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner != null && --owner.Counter == 0)
                {
                    owner._onResume?.Invoke();
                }
            }
        }
    }
}
