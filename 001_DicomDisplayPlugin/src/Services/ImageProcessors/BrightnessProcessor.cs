/*
 * Brightens or darkens pixels in place by adding one signed offset to the three lowest bytes of
 * each 32-bit value, while the fourth byte is carried through unchanged. Setting Brightness to a
 * new value raises BrightnessChanged, with a null sender, and then PropertyChanged. Reset raises
 * only BrightnessChanged.
 */
using System;

namespace DicomDisplayPlugin.Services.ImageProcessors
{
    internal class BrightnessProcessor : IImageProcessor
    {
        public event EventHandler BrightnessChanged;
        public event EventHandler PropertyChanged;
        private int _brightness;

        public int Brightness
        {
            get { return _brightness;}
            set
            {
                if (_brightness != value)
                {
                    _brightness = value;
                    OnBrightnessChanged();
                    OnPropertyChanged();
                }
                
            }
        }

        /// <summary>
        /// Only 0 counts as unchanged, so ImageProcessorManager skips all pixel work at that value.
        /// </summary>
        public bool Changed => _brightness!=0;

        public uint[] Process(uint[] pixelDatas)
        {
            if (Brightness == 0)
            {
                return pixelDatas;
            }

            var meltInt = Brightness;

            // The offset is clamped to [-255, 255], since anything larger already saturates every
            // channel. For example, Brightness 300 acts as 255.
            if (meltInt < -255)
            {
                meltInt = -255;
            }
            if (meltInt > 255)
            {
                meltInt = 255;
            }

            for (int i = 0; i < pixelDatas.Length; i++)
            {
                // BitConverter follows machine byte order. On a little-endian machine bytes[0] is
                // the lowest-order byte, and bytes[3] is written back unchanged.
                var bytes = BitConverter.GetBytes(pixelDatas[i]);

                int c1 = bytes[0];
                int c2 = bytes[1];
                int c3 = bytes[2];

                //所有颜色都一般高亮显示；
                c1 += meltInt;
                c2 += meltInt;
                c3 += meltInt;

                // Each channel is clamped to 0..255 before the byte cast so it saturates instead
                // of wrapping. With an offset of 40, a channel of 230 gives 270 and becomes 255.
                // With an offset of -40, a channel of 30 gives -10 and becomes 0.
                if (c1 < 0)
                {
                    c1 = 0;
                }
                if (c1 > 255)
                {
                    c1 = 255;
                }

                if (c2 < 0)
                {
                    c2 = 0;
                }
                if (c2 > 255)
                {
                    c2 = 255;
                }

                if (c3 < 0)
                {
                    c3 = 0;
                }
                if (c3 > 255)
                {
                    c3 = 255;
                }

                bytes[0] = (byte)c1;
                bytes[1] = (byte)c2;
                bytes[2] = (byte)c3;

                pixelDatas[i] = BitConverter.ToUInt32(bytes, 0);
            }
            return pixelDatas;
        }

        public void Reset()
        {
            if (_brightness != 0)
            {
                _brightness = 0;
                OnBrightnessChanged();
            }
        }

        private void OnBrightnessChanged()
        {
            BrightnessChanged?.Invoke(null, EventArgs.Empty);
        }

        protected void OnPropertyChanged()
        {
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
