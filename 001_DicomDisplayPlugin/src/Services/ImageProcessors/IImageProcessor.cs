/*
 * One pixel stage working on uint arrays, with Changed, Reset and PropertyChanged.
 */
using System;

namespace DicomDisplayPlugin.Services.ImageProcessors
{
    public interface IImageProcessor
    {
        event EventHandler PropertyChanged;
        bool Changed { get; }
        uint[] Process(uint[] pixelDatas);
        void Reset();
    }
}
