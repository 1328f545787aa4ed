/*
 * Builds adjustment view models from the image processor manager's processors and offers a reset.
 * Brightness and contrast processors each get their own view model, in the manager's order. Other
 * processors are skipped, and a missing manager leaves the list empty. Reset asks the manager to
 * reset and notify only when some processor reports a change.
 */
using System.Collections.Generic;
using System.Linq;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Services.ImageProcessors;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels
{
    public class ThirdDicomImageAdjusterViewModel : ViewModel
    {
        public Command ResetCommand { get; }

        private readonly IImageProcessorManager _imageProcessorManager;
        public IReadOnlyList<ImageProcessorViewModel> Processors { get; }

        public ThirdDicomImageAdjusterViewModel()
        {
            var processors = new List<ImageProcessorViewModel>();
            _imageProcessorManager = AppManager.Instance.GetManager<IImageProcessorManager>();
            if (_imageProcessorManager != null)
            {
                foreach (var imageProcessor in _imageProcessorManager.Processors)
                {
                    if (imageProcessor is BrightnessProcessor)
                    {
                        processors.Add(new BrightnessProcessorViewModel(imageProcessor));
                    }
                    if (imageProcessor is ContrastProcessor)
                    {
                        processors.Add(new ContrastProcessorViewModel(imageProcessor));
                    }
                }
            }

            // Copied into a new list so the exposed collection is fixed after construction.
            Processors = new List<ImageProcessorViewModel>(processors);
            ResetCommand = new ButtonCommand(ResetCommandExecute, "Reset");
        }

        private void ResetCommandExecute(object obj)
        {
            // Checks Changed first, so an unchanged state triggers neither a reset nor a change
            // notification.
            if (_imageProcessorManager != null && _imageProcessorManager.Processors.Any(x=>x.Changed))
            {
                _imageProcessorManager.Reset();
                _imageProcessorManager.NotifyChanged();
            }
        }
    }
}
