/*
 * Groups a list of IImageProcessor stages, each working on uint pixel arrays, behind one
 * BitmapSource-in, BitmapSource-out Process call.
 */
using DicomDisplayPlugin.Services.ImageProcessors;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IImageProcessorManager
    {
        event EventHandler ProcessorPropertyChanged;
        IList<IImageProcessor> Processors { get; }

        BitmapSource Process(BitmapSource image);

        void Reset();

        void NotifyChanged();
    }
}
