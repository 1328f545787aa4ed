/*
 * Holds the physical size of one pixel in X and Y, which StandardLine treats as millimetres. The
 * parameterless constructor leaves both values at 1.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class PixelSpacing
    {
        public double PhysicalDeltaX
        {
            get => _physicalDeltaX;
            set => _physicalDeltaX = value;
        }
        public double PhysicalDeltaY
        {
            get => _physicalDeltaY;
            set => _physicalDeltaY = value;
        }
        private double _physicalDeltaY = 1;
        private double _physicalDeltaX = 1;
        public PixelSpacing(double physicalDeltaX, double physicalDeltaY)
        {
            this._physicalDeltaX = physicalDeltaX;
            this._physicalDeltaY = physicalDeltaY;
        }
        public PixelSpacing()
        {

        }
    }
}
