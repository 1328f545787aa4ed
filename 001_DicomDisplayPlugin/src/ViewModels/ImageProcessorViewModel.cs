namespace DicomDisplayPlugin.ViewModels {
    using DicomDisplayPlugin.Services.ImageProcessors;
    using Alsaren.IUS.Common.Client.ViewModels;

    /// <summary>
    /// Image processor ViewModel
    /// </summary>
    public class ImageProcessorViewModel : ViewModel {

        #region Properties

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public int Min {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public int Max {
            get;
            protected set;
        }

        public IImageProcessor Processor {
            get;
            private set;
        }

        public ButtonCommand IncreaseCommand {
            get;
            private set;
        }

        public ButtonCommand DecreaseCommand {
            get;
            private set;
        }

        #endregion

        public ImageProcessorViewModel(IImageProcessor processor) {
            Processor = processor;

            IncreaseCommand = new ButtonCommand(OnIncreaseCommandExecuted, "Increase");
            DecreaseCommand = new ButtonCommand(OnDecreaseCommandExecuted, "Decrease");
        }

        /// <summary>
        /// Called when decrease command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected virtual void OnDecreaseCommandExecuted(object state) {
        }

        /// <summary>
        /// Called when increase command executed.
        /// </summary>
        /// <param name="state">The state.</param>
        protected virtual void OnIncreaseCommandExecuted(object state) {
        }
    }
}
