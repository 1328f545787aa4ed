/*
 * Applies a fixed brightness-then-contrast pipeline to a bitmap and forwards each processor's
 * PropertyChanged as one ProcessorPropertyChanged event. Process copies the image's pixels into
 * one uint per pixel and passes the array through each processor in list order. It writes the
 * result into a new WriteableBitmap. When no processor reports Changed, the input bitmap itself is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Services.ImageProcessors;

namespace DicomDisplayPlugin.Managers
{
    public class ImageProcessorManager : IImageProcessorManager
    {
        public event EventHandler ProcessorPropertyChanged;

        public IList<IImageProcessor> Processors { get; private set; }

        public ImageProcessorManager()
        {
            var brightnessProcessor = new BrightnessProcessor();
            brightnessProcessor.PropertyChanged += OnProcessorPropertyChanged;
            var contrastProcessor = new ContrastProcessor();
            contrastProcessor.PropertyChanged += OnProcessorPropertyChanged;
            var processors = new List<IImageProcessor>
            {
                brightnessProcessor,
                contrastProcessor
            };
            // List order is application order: brightness is added before contrast scales the
            // result.
            Processors = new List<IImageProcessor>(processors);
        }

        private void OnProcessorPropertyChanged(object sender, EventArgs eventArgs)
        {
            OnProcessorPropertyChanged();
        }

        public BitmapSource Process(BitmapSource image)
        {
            // Avoids copying pixels and returns the same instance when every processor is at its
            // neutral value.
            if (Processors.Any(x => x.Changed))
            {
                var source = image;
                var result = new WriteableBitmap(source);
                // The stride is 4 bytes per pixel, so the source is read as 32 bits per pixel. A
                // 100×50 image gives 5000 entries and a 400-byte stride.
                var pixelDatas = new uint[source.PixelWidth * source.PixelHeight];
                source.CopyPixels(pixelDatas, 4 * source.PixelWidth, 0);
                foreach (var processor in Processors)
                {
                    // Each processor edits the array in place and returns it, or returns it
                    // untouched when its value is 0.
                    pixelDatas = processor.Process(pixelDatas);
                }
                result.WritePixels(new System.Windows.Int32Rect(0, 0, result.PixelWidth, result.PixelHeight), pixelDatas,
                    4 * result.PixelWidth, 0);
                return result;
            }
            return image;
        }

        public void Reset()
        {
            // Processor Reset calls do not raise PropertyChanged, so nothing is forwarded here.
            // Call NotifyChanged to tell listeners.
            foreach (var processor in Processors)
            {
                processor.Reset();
            }
        }

        public void NotifyChanged()
        {
            OnProcessorPropertyChanged();
        }

        protected virtual void OnProcessorPropertyChanged()
        {
            ProcessorPropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
