using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Follows the active image and gives the function of type <typeparamref name="T"/> it supports, raising <see cref="FunctionChanged"/> when that changes.
    /// </summary>
    public class FunctionFacade<T> where T : class
    {
        private IScanImage _scanImage;
        /// <summary>Raised when <see cref="Function"/> changed.</summary>
        public event EventHandler<FunctionChangedArgs<T>> FunctionChanged;

        /// <summary>Makes the facade; pass <paramref name="handler"/> to hear of changes.</summary>
        public FunctionFacade(EventHandler<FunctionChangedArgs<T>> handler = null)
        {
            if (handler != null)
            {
                FunctionChanged += handler;
            }
        }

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
            Update(functions == null ? null : functions.OfType<T>().FirstOrDefault());
        }
        private void Update(T function)
        {
            var old = Function;
            if (!ReferenceEquals(old, function))
            {
                Function = function;
                FunctionChanged?.Invoke(this, new FunctionChangedArgs<T>(old, function));
            }
        }
    }
}
