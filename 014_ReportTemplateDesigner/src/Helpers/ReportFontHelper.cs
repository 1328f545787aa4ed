/*
 * Finds an installed font family whose Simplified Chinese (2052) or US English (1033) name equals
 * fontName and returns its Name. Otherwise it falls back to Microsoft YaHei, or returns null if
 * that font is also absent.
 */
using System.Drawing.Text;
using System.Linq;

namespace ReportTemplateDesigner.Helpers
{
    public class ReportFontHelper
    {
        public static string GetFont(string fontName)
        {
            InstalledFontCollection fonts = new InstalledFontCollection();
            var allFonts = fonts.Families.Where(f => !string.IsNullOrEmpty(f.Name)).ToList();
            var font = allFonts.FirstOrDefault(f => f.GetName(2052) == fontName || f.GetName(1033) == fontName);
            if (font == null)
            {
                return allFonts.FirstOrDefault(a => a.GetName(1033) == "Microsoft YaHei")?.Name;
            }
            return font.Name;
        }
    }

}
