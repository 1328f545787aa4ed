namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// Where the product's icons are.
    /// </summary>
    public static class IconRepository
    {
        /// <summary>The pack URI of <paramref name="icon"/>.</summary>
        public static string GetIconImage(IconEnum icon)
        {
            return string.Format("pack://application:,,,/Alsaren.Modules;component/Resources/Icons/{0}.png", icon);
        }
    }
}
