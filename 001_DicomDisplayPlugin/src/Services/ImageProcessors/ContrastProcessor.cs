/*
 * Changes pixel contrast in place by scaling the three lowest bytes of each 32-bit value away from
 * or toward mid-gray, while the fourth byte is kept. Setting Contrast to a new value raises
 * ContrastChanged, with a null sender, and then PropertyChanged. Reset raises only
 * ContrastChanged.
 */
using System;

namespace DicomDisplayPlugin.Services.ImageProcessors
{
    internal class ContrastProcessor : IImageProcessor
    {
        public event EventHandler ContrastChanged;
        public event EventHandler PropertyChanged;

        private int _contrast;
        public int Contrast
        {
            get { return _contrast;}
            set
            {
                if (_contrast != value)
                {
                    _contrast = value;
                    OnContrastChanged();
                    OnPropertyChanged();
                }
                
            }
        }
        public bool Changed => _contrast != 0;

        public uint[] Process(uint[] pixelDatas)
        {
            if (Contrast == 0)
            {
                return pixelDatas;
            }

            var contrastValue = Contrast;

            // Clamped to [-100, 100], so the factor computed next ranges from 0 to 4.
            if (contrastValue < -100)
            {
                contrastValue = -100;
            }
            if (contrastValue > 100)
            {
                contrastValue = 100;
            }

            // The factor is squared: Contrast 50 gives 1.5² = 2.25, and Contrast -100 gives 0.
            var factor = (100.0 + contrastValue) / 100.0;
            factor *= factor;

            for (int i = 0; i < pixelDatas.Length; i++)
            {
                var bytes = BitConverter.GetBytes(pixelDatas[i]);

                // Each channel is normalized to 0..1, shifted so 0.5 is the pivot, scaled, then
                // shifted back. With factor 2.25, a channel of 100 maps to (0.392 - 0.5) × 2.25 +
                // 0.5 ≈ 0.257, which is ≈ 65.6 after scaling.
                double r = bytes[0];
                r /= 255;
                r -= 0.5;
                r *= factor;
                r += 0.5;
                r *= 255;
                // Clamping keeps the value within byte range. With factor 2.25, a channel of 200
                // comes to ≈ 290.7 and is clamped to 255.
                if (r < 0)
                {
                    r = 0;
                }

                if (r > 255)
                {
                    r = 255;
                }

                double g = bytes[1];
                g /= 255;
                g -= 0.5;
                g *= factor;
                g += 0.5;
                g *= 255;
                if (g < 0)
                {
                    g = 0;
                }

                if (g > 255)
                {
                    g = 255;
                }

                double b = bytes[2];
                b /= 255;
                b -= 0.5;
                b *= factor;
                b += 0.5;
                b *= 255;
                if (b < 0)
                {
                    b = 0;
                }

                if (b > 255)
                {
                    b = 255;
                }
                // The casts truncate, so 65.6 becomes 65. At factor 0 every channel becomes 127.5
                // and is stored as 127.
                bytes[0] = ((byte)(r));
                bytes[1] = ((byte)(g));
                bytes[2] = ((byte)(b));

                pixelDatas[i] = BitConverter.ToUInt32(bytes, 0);
            }
            return pixelDatas;
        }

        public void Reset()
        {
            if (_contrast != 0)
            {
                _contrast = 0;
                OnContrastChanged();
            }
        }

        protected virtual void OnPropertyChanged()
        {
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnContrastChanged()
        {
            ContrastChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
