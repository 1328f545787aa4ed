using System.Globalization;

namespace ReportTemplateDesigner
{
    /// <summary>
    /// Converts font sizes between points (stored in templates) and the pixel strings the font
    /// size box lists, at 96 DPI: 12 pt is "16".
    /// </summary>
    public static class FontSizeConverter
    {
        /// <summary>
        /// Points to the pixel string, e.g. 10.5 to "14".
        /// </summary>
        public static string ConvertStringSize(double pointSize)
        {
            return System.Math.Round(pointSize * 4 / 3, 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A pixel string to points, e.g. "16" to 12; text that is not a number gives 0.
        /// </summary>
        public static double ConvertToPtSize(string pixelSize)
        {
            return double.TryParse(pixelSize, NumberStyles.Float, CultureInfo.InvariantCulture, out var pixels)
                ? pixels * 3 / 4
                : 0;
        }
    }
}
