using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Follows the active image and gives its function of a given name and type <typeparamref name="T"/> it supports, calling back when that changes.
    /// </summary>
    public class FunctionFacade<T> where T : class
    {
        private IScanImage _scanImage;
        /// <summary>Called when <see cref="Function"/> changed.</summary>
        private readonly Action<FunctionChangedArgs<T>> _functionChanged;

        /// <summary>Makes the facade of the function named <paramref name="functionName"/>; pass <paramref name="handler"/> to hear of changes.</summary>
        public FunctionFacade(string functionName, Action<FunctionChangedArgs<T>> handler = null)
        {
            FunctionName = functionName;
            _functionChanged = handler;
        }

        /// <summary>The name the function is registered under.</summary>
        public string FunctionName { get; private set; }

        /// <summary>The active image's function, or null.</summary>
        public T Function { get; private set; }

        /// <summary>Starts following the active image.</summary>
        public void Activate()
        {
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>()?.ScanImage;
            if (_scanImage != null)
            {
                _scanImage.ActiveVisualChanged += OnActiveVisualChanged;
            }
            OnActiveVisualChanged(this, EventArgs.Empty);
        }

        /// <summary>Stops following the active image.</summary>
        public void DeActivate()
        {
            if (_scanImage != null)
            {
                _scanImage.ActiveVisualChanged -= OnActiveVisualChanged;
            }
            _scanImage = null;
            Update(null);
        }
        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            var functions = _scanImage?.ActiveVisual?.SupportedFunctions;
            Update(functions == null ? null : functions.TryGetItem(FunctionName) as T);
        }
        private void Update(T function)
        {
            var old = Function;
            if (!ReferenceEquals(old, function))
            {
                Function = function;
                _functionChanged?.Invoke(new FunctionChangedArgs<T>(old, function));
            }
        }
    }
}
