using System;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Managers
{
    /// <summary>
    /// Opens the designer's dialogs by view-model type, and shows hint messages and message boxes.
    /// </summary>
    public interface IUiManager : IClientManager
    {
        /// <summary>
        /// Maps a page view-model type to the creator of the window that shows it.
        /// </summary>
        void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel;

        /// <summary>
        /// Sets the creator of message boxes.
        /// </summary>
        void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow);

        /// <summary>
        /// Sets the creator of the hint message indicator.
        /// </summary>
        void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator);

        /// <summary>
        /// Shows the page registered for <typeparamref name="T"/> with the given view model.
        /// </summary>
        void ShowPage<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true,
            Type ownerType = null) where T : IPageViewModel;

        /// <summary>
        /// Shows a short hint message.
        /// </summary>
        void ShowHintMessage(string message);

        /// <summary>
        /// Shows a message box and returns the button chosen.
        /// </summary>
        MessageBoxResult ShowMessageBox(string title, string message,
            MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.OK, IPage owner = null);
    }
}
