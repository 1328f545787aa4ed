namespace DisplayPlugin.Display
{
    /// <summary>
    /// The host's display helpers; the panel imports them statically.
    /// </summary>
    public static class DisplayHelper
    {
    }
}
