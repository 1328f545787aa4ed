using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The client shell's UI: pages shown by view-model interface, message boxes and hints.
    /// </summary>
    public interface IUIManager
    {
        /// <summary>Shows a short hint (a translation key).</summary>
        void ShowHintMessage(string message);

        /// <summary>Shows a message box (translation keys) and waits for its button.</summary>
        MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum buttons = MessageBoxButtonEnum.Ok, IPage owner = null);

        /// <summary>Shows a message box, with its buttons' texts when given.</summary>
        Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum buttons = MessageBoxButtonEnum.Ok, IPage owner = null, string okButton = "", string cancelButton = "");

        /// <summary>Shows the page registered for T over the view model.</summary>
        void ShowPage<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null, bool isModal = true) where T : IPageViewModel;

        /// <summary>Shows the page registered for T (in the content region when <paramref name="content"/>) and completes when it closes.</summary>
        Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null, bool isModal = true, bool content = false) where T : IPageViewModel;

        /// <summary>Creates and keeps the page registered for T.</summary>
        void CachePage<T>() where T : IPageViewModel;

        /// <summary>The kept page for the view-model interface.</summary>
        IPage GetCachedPage(Type pageViewModelType);

        /// <summary>The view model of the shown page for T.</summary>
        T GetPageViewModel<T>() where T : IPageViewModel;
    }
}
