using System;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Reads and writes the files of saved images and the data stored beside them.
    /// </summary>
    public interface IClipImageFileOperator
    {
        /// <summary>Has <paramref name="serializer"/> write the data named <paramref name="identity"/> beside each saved image.</summary>
        void RegisterAuxiliaryDataSerializer(string identity, Action<string> serializer);

        /// <summary>Has <paramref name="filter"/> decide which adorners are saved with an image (null: default).</summary>
        void RegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter);

        /// <summary>Removes a filter.</summary>
        void UnRegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter);
    }
}
