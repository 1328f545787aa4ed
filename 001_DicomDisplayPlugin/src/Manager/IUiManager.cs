/*
 * Manages pages and hint messages behind one disposable interface. RegisterPageCreator maps a
 * view-model type T to a page factory, and ShowPageAsync is keyed by the same T. TopPageChanged
 * reports changes of the top page.
 */
using System;
using System.Threading.Tasks;
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Client.Interfaces;

namespace DicomDisplayPlugin.Manager
{
    public interface IUiManager : IDisposable
    {
        IPage Owner { get; set; }
        IPage CurrentPage { get; }
        IMainDispatcher MainDispatcher { get; }

        void ShowHintMessage(string message);
        /// <summary>
        /// forceRegister defaults to false.
        /// </summary>
        void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false)
            where T : IPageViewModel;
        /// <summary>
        /// When omitted, the arguments default to no data context, no caching, disposing the
        /// previous page, and no owner type.
        /// </summary>
        Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null)
            where T : IPageViewModel;
        void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator);
        event EventHandler<TopPageChangedEvent> TopPageChanged;
      }

    public enum MessageBoxButtonEnum
    {
        Ok,
        YesNo,
        OkCancel,
        YesNoMinimized
    }
}
