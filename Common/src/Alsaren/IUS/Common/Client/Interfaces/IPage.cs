using System.Threading.Tasks;


namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// A page (window or view) that shows a page view model.
    /// </summary>
    public interface IPage
    {
        /// <summary>The page's view model.</summary>
        IPageViewModel ViewModel { get; set; }

        /// <summary>Sets the page that owns this one.</summary>
        void SetOnwer(IPage onwerPage);

        /// <summary>Shows the page.</summary>
        void ShowPage();

        /// <summary>Shows the page and completes when it closes.</summary>
        Task ShowPageAsync();
    }
}
