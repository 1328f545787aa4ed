/*
 * Exposes a BrightnessProcessor's brightness for binding, with increase and decrease commands that
 * step it by 1 between -255 and 255.
 */
namespace DicomDisplayPlugin.ViewModels {
    using Services.ImageProcessors;

    /// <summary>
    /// Brightness ViewModel
    /// </summary>
    internal class BrightnessProcessorViewModel : ImageProcessorViewModel {

        /// <summary>
        /// The same processor the base class holds, cast so its Brightness and BrightnessChanged
        /// members can be used; a processor of another type makes the constructor throw
        /// InvalidCastException.
        /// </summary>
        private readonly BrightnessProcessor _brightnessProcessor;

        #region Properties

        /// <summary>
        /// Gets or sets the brightness.
        /// </summary>
        /// <value>
        /// The brightness.
        /// </value>
        public int Brightness {
            get {
                return _brightnessProcessor.Brightness;
            }

            // Writes straight to the processor without clamping; only the commands keep the value
            // between Min and Max.
            set {
                _brightnessProcessor.Brightness = value;
            }
        }

        #endregion

        public BrightnessProcessorViewModel(IImageProcessor processor) : base(processor) {
            Min = -255;
            Max = 255;

            _brightnessProcessor = (BrightnessProcessor)processor;
            // Brightness changes made on the processor elsewhere are raised as property changes,
            // so bound controls follow them.
            _brightnessProcessor.BrightnessChanged += (sender, args) => OnPropertyChanged(() => Brightness);
        }

        /// <summary>
        /// Called when decrease command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void OnDecreaseCommandExecuted(object state) {

            // Steps down by 1 and stops at Min: 0 becomes -1 and -254 becomes -255, while at -255
            // or below nothing happens.
            if (Brightness <= Min) {
                return;
            }

            if (Brightness - Min <= 1) {
                Brightness = Min;
                return;
            }

            var remainder = Brightness % 1;

            if (remainder == 0) {
                Brightness -= 1;
            } else {
                Brightness -= remainder;
            }
        }

        /// <summary>
        /// Called when increase command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void OnIncreaseCommandExecuted(object state) {

            // Mirrors the decrease: 0 becomes 1, 254 becomes 255, and at 255 or above nothing
            // happens.
            if (Brightness >= Max) {
                return;
            }

            if (Max - Brightness <= 1) {
                Brightness = Max;
                return;
            }

            var remainder = Brightness % 1;

            if (remainder == 0) {
                Brightness += 1;
            } else {
                Brightness += 1 - remainder;
            }
        }
    }
}
