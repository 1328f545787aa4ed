using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The UI of a shell without windows (a console host): hints and message-box texts are printed
    /// (translated), a message box answers its first button, a shown page is named and counts as
    /// closed at once; no page is kept.
    /// </summary>
    public class ConsoleUIManager : IUIManager
    {
        /// <inheritdoc />
        public void ShowHintMessage(string message)
        {
            Console.WriteLine($"hint: {TranslateHelper.Translate(message)}");
        }

        /// <inheritdoc />
        public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum buttons = MessageBoxButtonEnum.Ok, IPage owner = null)
        {
            return ShowMessageBoxAsync(title, message, buttons).Result;
        }

        /// <inheritdoc />
        public Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum buttons = MessageBoxButtonEnum.Ok, IPage owner = null, string okButton = "", string cancelButton = "")
        {
            var answer = buttons == MessageBoxButtonEnum.YesNo ? MessageBoxResult.Yes : MessageBoxResult.Ok;
            var first = string.IsNullOrEmpty(okButton) ? answer.ToString() : TranslateHelper.Translate(okButton);
            Console.WriteLine($"message box {TranslateHelper.Translate(title)}: {TranslateHelper.Translate(message)} -> {first}");
            return Task.FromResult(answer);
        }

        /// <inheritdoc />
        public void ShowPage<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null, bool isModal = true) where T : IPageViewModel
        {
            Console.WriteLine($"page: {typeof(T).Name}");
        }

        /// <inheritdoc />
        public Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null, bool isModal = true, bool content = false) where T : IPageViewModel
        {
            ShowPage<T>();
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public void CachePage<T>() where T : IPageViewModel
        {
        }

        /// <inheritdoc />
        public IPage GetCachedPage(Type pageViewModelType) => null;

        /// <inheritdoc />
        public T GetPageViewModel<T>() where T : IPageViewModel => default(T);
    }
}
