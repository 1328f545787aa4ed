namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// A bindable view model: visible and enabled states and a description.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>Whether the view shows.</summary>
        bool IsVisible { get; set; }

        /// <summary>Whether the view is enabled.</summary>
        bool IsEnabled { get; set; }

        /// <summary>Text shown for the view model.</summary>
        string Description { get; set; }
    }
}
