/*
 * Navigates between pages keyed by view-model type. Callers register a page factory per type, and
 * ShowPageAsync then builds or reuses the page, sets its owner and view model, raises
 * TopPageChanged and shows it. Pages created with needCached stay in a cache that later lookups,
 * owner resolution and GetPageViewModel read. Hint messages and message boxes come from factories
 * that must be registered before use. _topPage and _topPageType hold the page shown last and drive
 * the next navigation's disposal and change event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.Manager
{
    public class UiManager : IUiManager, IDisposable
    {
        private readonly object _showHintMessageLocker = new object();

        /// <summary>
        /// Pages kept across navigations; their view models are not disposed when another page
        /// takes over.
        /// </summary>
        private readonly Dictionary<Type, IPage> _cachedPages;
        private readonly Dictionary<Type, Func<IPage>> _pageCreators;
        private Func<IHintMessageIndicator> _hintMessageIndicatorCreator;
        private Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> _messageBoxCreator;
        private IHintMessageIndicator _hintMessageIndicator;
        private Type _topPageType;
        private IPage _topPage;

        public IPage Owner { get; set; }

        public IPage CurrentPage => _topPage;
        public IMainDispatcher MainDispatcher { get; }

        public event EventHandler<TopPageChangedEvent> TopPageChanged;

        public void ShowHintMessage(string message)
        {
            if (_hintMessageIndicatorCreator == null)
            {
                throw new NullReferenceException("Hint message indicator creator is null");
            }

            // Creation is checked again under the lock inside the dispatcher call, so concurrent
            // first calls build only one indicator, on the dispatcher's thread. If MainDispatcher
            // is null, no indicator is built and the message is dropped.
            if (_hintMessageIndicator == null)
            {
                MainDispatcher?.Invoke(() =>
                {
                    lock (_showHintMessageLocker)
                    {
                        if (_hintMessageIndicator == null)
                        {
                            _hintMessageIndicator = _hintMessageIndicatorCreator.Invoke();
                        }
                    }
                });
            }
            _hintMessageIndicator?.Show(message);
            
        }

        public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel
        {
            var type = typeof(T);
            // Without forceRegister, a second creator for the same view-model type throws; with
            // it, the later creator replaces the earlier one.
            if (!forceRegister && _pageCreators.ContainsKey(type))
            {
                var trace = (new System.Diagnostics.StackTrace().ToString());
                throw new DuplicateNameException($"Page Creator Type {type} already exists.");
            }
            _pageCreators[type] = pageCreator;
        }

        public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> messageBoxCreator)
        {
            _messageBoxCreator = messageBoxCreator;
        }


        public async Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached=false, bool needDisposeLastPage = true,Type ownerType=null) where T : IPageViewModel
        {
            var pageType = typeof(T);
            Logger.WriteLineInfo($"ShowPageAsync - Page {pageType}");
            // The previous page's view model is disposed only if that page is not cached, since
            // cached pages are shown again later with their view model intact.
            if (needDisposeLastPage)
            {
                if (_topPage?.ViewModel != null && !_cachedPages.ContainsValue(_topPage))
                {
                    _topPage.ViewModel.Dispose();
                }
            }

            IPage page = null;
            // A cached page wins over the creator. Once a type is cached, needCached on a later
            // call has no effect, while an uncached type gets a fresh page from its creator on
            // every call.
            if (_cachedPages.ContainsKey(pageType))
            {
                page = _cachedPages[pageType];
            }
            else if (_pageCreators.ContainsKey(pageType))
            {
                page = _pageCreators[pageType].Invoke();
                if (needCached)
                {
                    _cachedPages[pageType] = page;
                }
            }
            else
            {
                throw new NoNullAllowedException($"There is no page creator for Type {pageType}.");
            }

            // ownerType takes effect only when a page of that type is cached; otherwise the page
            // falls back to the Owner property.
            if (ownerType != null && _cachedPages.ContainsKey(ownerType))
            {
                page.SetOnwer(_cachedPages[ownerType]);
            }
            else
            {
                page.SetOnwer(Owner);
            }
            _topPage = page;
            if (dataContext != null)
            {
                var oldDataContext = page.ViewModel;
                // The old view model is disposed only when a different one replaces it, so passing
                // the page's own view model again keeps it alive.
                if (oldDataContext != null && dataContext != oldDataContext)
                {
                    oldDataContext.Dispose();
                }

                page.ViewModel = dataContext;
            }

            // The event is raised before _topPageType is updated, so it carries the previous type,
            // which is null on the first navigation. Showing the same type again raises nothing.
            if (_topPageType != pageType)
            {
                OnTopPageChanged(new TopPageChangedEvent(_topPageType, pageType));
                _topPageType = pageType;
            }

            await page.ShowPageAsync();
        }

        public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator)
        {
            _hintMessageIndicatorCreator = hintMessageIndicatorCreator;
        }

        public UiManager(IMainDispatcher mainDispatcher)
        {
            MainDispatcher = mainDispatcher;
            _cachedPages = new Dictionary<Type, IPage>();
            _pageCreators = new Dictionary<Type, Func<IPage>>();
        }

        public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null)
        {
            if (_messageBoxCreator == null)
            {
                throw new NullReferenceException("Message box ceator is null");
            }
            // Passes empty strings for the negative and positive button texts.
            var messageBoxImpl = _messageBoxCreator.Invoke(title, message, messageBoxButtonEnum, owner, "", "");
            return messageBoxImpl.Show();
        }
        public async Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText = "", string positiveText = "")
        {
            var messageBoxImpl = _messageBoxCreator.Invoke(title, message, messageBoxButtonEnum, owner, negativeText, positiveText);
            return await messageBoxImpl.ShowAsync();
        }

        protected virtual void OnTopPageChanged(TopPageChangedEvent args)
        {
            TopPageChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Only cached pages are searched; an uncached or unknown type returns default.
        /// </summary>
        public T GetPageViewModel<T>() where T : IPageViewModel
        {
            if (_cachedPages.ContainsKey(typeof(T)))
            {
                return (T)_cachedPages[typeof(T)].ViewModel;
            }
            return default(T);
        }

        public IPage GetCachedPage(Type pageType)
        {
            if (_cachedPages.ContainsKey(pageType))
            {
                return _cachedPages[pageType];
            }
            return null;
        }

        public void RemoveCachePage(IPageViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            // Matches the first cached key that the view model's runtime type can be assigned to,
            // so a key that is a base type or interface of the view model also matches. With
            // several such keys, the one removed depends on dictionary enumeration order, and the
            // removed page's view model is not disposed here.
            var type = _cachedPages.Keys.FirstOrDefault(c => c.IsAssignableFrom(viewModel.GetType()));
            if(type == null)
            {
                return;
            }
            if (_cachedPages.ContainsKey(type))
            {
                _cachedPages.Remove(type);
            }
        }
        public void ClearCachePages()
        {
            _cachedPages.Clear();
        }
        
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Carries the page types before and after a navigation; OriginalPage is null the first time a
    /// page is shown.
    /// </summary>
    public class TopPageChangedEvent : EventArgs
    {
        public Type OriginalPage { get; }
        public Type TopPage { get; }

        public TopPageChangedEvent(Type originalPage, Type topPage)
        {
            this.OriginalPage = originalPage;
            this.TopPage = topPage;
        }
    }
} 
