namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// One choice offered to the user: its value and the text shown.
    /// </summary>
    public class SelectionItem
    {
        /// <summary>Makes the choice.</summary>
        public SelectionItem(string value)
        {
            Value = value;
            Description = value;
        }

        /// <summary>The value returned when chosen.</summary>
        public string Value { get; private set; }

        /// <summary>The text shown.</summary>
        public string Description { get; set; }
    }
}
