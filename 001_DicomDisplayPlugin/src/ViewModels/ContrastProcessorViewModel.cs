/*
 * Exposes a ContrastProcessor's contrast for binding, with increase and decrease commands that
 * step it by 1 between -99 and 99.
 */
namespace DicomDisplayPlugin.ViewModels {
    using Services.ImageProcessors;

    /// <summary>
    /// Contrast ViewModel
    /// </summary>
    internal class ContrastProcessorViewModel : ImageProcessorViewModel {

        /// <summary>
        /// The same processor the base class holds, cast for its Contrast and ContrastChanged
        /// members; a processor of another type makes the constructor throw InvalidCastException.
        /// </summary>
        private readonly ContrastProcessor _contrastProcessor;

        #region Properties

        /// <summary>
        /// Gets or sets the contrast.
        /// </summary>
        /// <value>
        /// The contrast.
        /// </value>
        public int Contrast {
            get {
                return _contrastProcessor.Contrast;
            }

            // Writes straight to the processor without clamping; only the commands keep the value
            // between Min and Max.
            set {
                _contrastProcessor.Contrast = value;
            }
        }

        #endregion

        public ContrastProcessorViewModel(IImageProcessor processor) : base(processor) {
            Min = -99;
            Max = 99;

            _contrastProcessor = (ContrastProcessor)processor;
            // Contrast changes made on the processor elsewhere are raised as property changes, so
            // bound controls follow them.
            _contrastProcessor.ContrastChanged += (sender, args) => OnPropertyChanged(() => Contrast);
        }

        /// <summary>
        /// Called when decrease command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void OnDecreaseCommandExecuted(object state) {

            // Steps down by 1 and stops at Min: 5 becomes 4 and -98 becomes -99, while at -99 or
            // below nothing happens.
            if (Contrast <= Min) {
                return;
            }

            if (Contrast - Min <= 1) {
                Contrast = Min;
                return;
            }

            var remainder = Contrast % 1;

            if (remainder == 0) {
                Contrast -= 1;
            } else {
                Contrast -= remainder;
            }
        }

        /// <summary>
        /// Called when increase command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void OnIncreaseCommandExecuted(object state) {

            // Mirrors the decrease: 5 becomes 6, 98 becomes 99, and at 99 or above nothing
            // happens.
            if (Contrast >= Max) {
                return;
            }

            if (Max - Contrast <= 1) {
                Contrast = Max;
                return;
            }

            var remainder = Contrast % 1;

            if (remainder == 0) {
                Contrast += 1;
            } else {
                Contrast += 1 - remainder;
            }
        }
    }
}
