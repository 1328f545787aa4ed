/*
 * Central UI service that creates pages and dialogs through creator delegates registered at
 * startup, with page creators keyed by view-model type. ShowPage builds a fresh page from the
 * creator registered for T, swaps in the supplied view model and shows the page. Message boxes and
 * hint messages also need their creators registered before first use; otherwise the calls throw. A
 * single hint indicator is created lazily and reused under a lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Log;

namespace ReportTemplateDesigner.Managers
{
    internal class UiManager : ClientManager, IUiManager
    {
        /// <summary>
        /// Maps a page view-model type to a factory for its page. Each ShowPage call invokes the
        /// factory again rather than reusing a page.
        /// </summary>
        private readonly Dictionary<Type, Func<IPage>> _pageCreators;
        private Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> _messageBoxCreator;
        private Func<IHintMessageIndicator> _hintMessageIndicatorCreator;
        private IHintMessageIndicator _hintMessageIndicator;
        private readonly object _showHintMessageLocker = new object();

        public UiManager()
        {
            _pageCreators = new Dictionary<Type, Func<IPage>>();
        }

        /// <summary>
        /// Registering the same type twice throws DuplicateNameException unless forceRegister is
        /// true, in which case the new creator replaces the old one.
        /// </summary>
        public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel
        {
            var pageType = typeof(T);
            if (!forceRegister)
            {
                if (_pageCreators.ContainsKey(pageType))
                {
                    throw new DuplicateNameException("Page Creator Type " + pageType.Name + " already exists.");
                }
            }
            _pageCreators[pageType] = pageCreator;
        }

        public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow)
        {
            _messageBoxCreator = createMessageBoxWindow;
        }

        public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator)
        {
            _hintMessageIndicatorCreator = hintMessageIndicatorCreator;
        }

        public void ShowPage<T>(IPageViewModel dataContext = null,
            bool needCached = false, bool needDisposeLastPage = true, Type ownerType = null) where T : IPageViewModel
        {
            var pageType = typeof(T);
            Logger.WriteLineInfo("ShowPageAsync - Page " + pageType.Name);
            IPage page;
            // Showing a page for a type with no registered creator throws instead of returning
            // silently.
            if (_pageCreators.ContainsKey(pageType))
            {
                page = _pageCreators[pageType].Invoke();
            }
            else
            {
                throw new NoNullAllowedException("There is no page creator for Type " + pageType.Name + ".");
            }
            // When a view model is supplied, the view model the page already holds is disposed
            // first, unless it is the same instance. This keeps a view model that is still in use
            // from being disposed. With null, the page keeps whatever view model its creator gave
            // it.
            if (dataContext != null)
            {
                var lastDataContext = page.ViewModel;
                if (lastDataContext != null && dataContext != lastDataContext)
                {
                    lastDataContext.Dispose();
                }
                page.ViewModel = dataContext;
            }
            page.ShowPage();
        }

        public void ShowHintMessage(string message)
        {
            if (_hintMessageIndicatorCreator == null)
            {
                throw new NullReferenceException("Hint message indicator creator is null");
            }
            // The lock makes lazy creation and Show a single step, so concurrent callers share one
            // indicator instead of each creating their own.
            lock (_showHintMessageLocker)
            {
                if (_hintMessageIndicator == null)
                {
                    _hintMessageIndicator = _hintMessageIndicatorCreator();
                }
                _hintMessageIndicator.Show(message);
            }
        }

        public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.OK
            , IPage owner = null)
        {
            if (_messageBoxCreator == null)
            {
                throw new NullReferenceException("Message box ceator is null");
            }
            // The creator's last two string arguments are always passed as empty strings here.
            var messageBox = _messageBoxCreator.Invoke(title, message, messageBoxButtonEnum, owner, "", "");
            return messageBox.Show();
        }

    }
}
