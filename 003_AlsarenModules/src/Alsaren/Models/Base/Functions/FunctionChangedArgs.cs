using System;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The function a facade wraps was replaced.
    /// </summary>
    public class FunctionChangedArgs<T> : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public FunctionChangedArgs(T oldFunction, T newFunction)
        {
            OldFunction = oldFunction;
            NewFunction = newFunction;
        }

        /// <summary>The function before.</summary>
        public T OldFunction { get; private set; }

        /// <summary>The function after.</summary>
        public T NewFunction { get; private set; }
    }
}
