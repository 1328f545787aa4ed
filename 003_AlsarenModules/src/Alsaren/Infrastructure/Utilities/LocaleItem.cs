namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// A key and its text, as saved in a user's list (XML serialisable).
    /// </summary>
    public class LocaleItem
    {
        /// <summary>The key.</summary>
        public string Key { get; set; }

        /// <summary>The text.</summary>
        public string Value { get; set; }
    }
}
