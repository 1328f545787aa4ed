/*
 * Decides which page is on top and shows it, creating pages from factories registered per
 * view-model type and optionally keeping them in a cache. ShowPageAsync first disposes the
 * outgoing page's view model unless that page is cached. It then takes the page from the cache or
 * its creator, swaps in any supplied view model, raises TopPageChanged when the view-model type
 * differs and awaits the page's own show. Message boxes and the hint indicator are built from
 * creator delegates that must be registered before use, or the show methods throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Managers
{
    public class TopPageChangedEvent : EventArgs
    {
        public Type OriginalPage { get; }

        public Type TopPage { get; }

        public TopPageChangedEvent(Type originalPage, Type topPage)
        {
            OriginalPage = originalPage;
            TopPage = topPage;
        }
    }

    internal class UIManager : IUIManager
    {
        /// <summary>
        /// Cached pages outlive navigation: their view models are not disposed when another page
        /// goes on top.
        /// </summary>
        private readonly Dictionary<Type, IPage> _cachedPages;
        private readonly Dictionary<Type, Func<IPage>> _pageCreators;
        private Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> _messageBoxCreator;
        private Func<IHintMessageIndicator> _hintMessageIndicatorCreator;

        private Type _topPageType;
        private IPage _topPage;

        private IHintMessageIndicator _hintMessageIndicator;

        public IPage CurrentPage => _topPage;

        public event EventHandler<TopPageChangedEvent> TopPageChanged;

        public UIManager()
        {
            _cachedPages = new Dictionary<Type, IPage>();
            _pageCreators = new Dictionary<Type, Func<IPage>>();
        }

        /// <summary>
        /// A second creator for the same view-model type throws unless forceRegister is set, in
        /// which case it replaces the old one.
        /// </summary>
        public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel
        {
            var type = typeof(T);

            if (!forceRegister && _pageCreators.ContainsKey(type))
            {
                var st = new System.Diagnostics.StackTrace();
                string stackInfo = st.ToString();
                throw new DuplicateNameException(string.Format("Page Creator Type {0} already exists.", type));
            }

            _pageCreators[type] = pageCreator;
        }

        public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> messageBoxCreator)
        {
            _messageBoxCreator = messageBoxCreator;
        }

        public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator)
        {
            _hintMessageIndicatorCreator = hintMessageIndicatorCreator;
        }

        public async Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true) where T : IPageViewModel
        {
            var pageViewModelType = typeof(T);
            Alsaren.IUS.Common.Log.Logger.WriteLineInfo($"ShowPageAsync - Page {pageViewModelType}"); 
            // The outgoing view model is disposed before the new page is looked up. If the lookup
            // then throws, the old view model has already been disposed and _topPage still points
            // at the old page.
            if (needDisposeLastPage && _topPage != null)
            {
                if (_topPage.ViewModel != null && !_cachedPages.ContainsValue(_topPage))
                {
                    _topPage.ViewModel.Dispose();
                }
            }

            IPage newPage = null;

            // Looks in the cache first, then creates a new page from the creator. needCached only
            // matters when the page is created here, so an already cached page stays cached either
            // way.
            if (_cachedPages.ContainsKey(pageViewModelType))
            {
                newPage = _cachedPages[pageViewModelType];
            }
            else if (_pageCreators.ContainsKey(pageViewModelType))
            {
                newPage = _pageCreators[pageViewModelType]();
                if (needCached)
                {
                    _cachedPages[pageViewModelType] = newPage;
                }
            }
            else
            {
                throw new NoNullAllowedException(string.Format("There is no page creator for Type {0}.", pageViewModelType));
            }

            _topPage = newPage;

            // Prepare new page.
            if (dataContext != null)
            {
                // A supplied view model replaces the page's current one, which is disposed unless
                // it is the same object. IsClosed is reset to false before assignment, so a view
                // model closed earlier can be reused.
                var currentDc = newPage.ViewModel;
                if (currentDc != null && !ReferenceEquals(dataContext, currentDc))
                {
                    currentDc.Dispose();
                }
                dataContext.IsClosed = false;
                newPage.ViewModel = dataContext;
            }

            // Raised only when the view-model type changes, with the previous type (null on the
            // first call) as OriginalPage. Showing the same type again raises nothing.
            if (_topPageType != pageViewModelType)
            {
                OnTopPageChanged(new TopPageChangedEvent(_topPageType, pageViewModelType));
                _topPageType = pageViewModelType;
            }
            // _topPage already points at the new page before this await, so CurrentPage reports it
            // while it is still being shown.
            await newPage.ShowPageAsync();
        }

        protected virtual void OnTopPageChanged(TopPageChangedEvent args)
        {
            TopPageChanged?.Invoke(this, args);
        }

        private readonly object _showHintMessageLocker = new object();

        public void ShowHintMessage(string message)
        {
            if (_hintMessageIndicatorCreator == null)
            {
                throw new NullReferenceException("Hint message indicator creator is null");
            }
            // The indicator is created under the lock on the UI thread, so two callers create one;
            // Show waits on the dispatcher itself and runs outside the lock.
            if (_hintMessageIndicator == null)
            {
                AppManager.Instance.MainDispatcher.Invoke(() =>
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
            _hintMessageIndicator.Show(message);
        }

        public MessageBoxResult ShowMessageBox(string title, string message,
            MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null)
        {
            if (_messageBoxCreator == null)
            {
                throw new NullReferenceException("Message box ceator is null");
            }

            // Synchronous variant; the two button texts are passed as empty strings.
            var result = _messageBoxCreator(title, message, messageBoxButtonEnum, owner,"","").Show();
            return result;
        }

        public async Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message,
            MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText="", string positiveText="")
        {
            if (_messageBoxCreator == null)
            {
                throw new NullReferenceException("Message box ceator is null");
            }

            var result = await _messageBoxCreator(title, message, messageBoxButtonEnum, owner,negativeText,positiveText).ShowAsync();
            return result;
        }

        /// <summary>
        /// Only cached pages are searched, so an uncached page gives default(T), null for reference
        /// types, even while it is CurrentPage.
        /// </summary>
        public T GetPageViewModel<T>() where T : IPageViewModel
        {
            if (_cachedPages.ContainsKey(typeof(T)))
            {
                return (T)_cachedPages[typeof(T)].ViewModel;
            }

            return default(T);
        }

        /// <summary>
        /// Builds the page right away so that later ShowPageAsync calls for T reuse it. It throws
        /// if T is already cached or has no creator.
        /// </summary>
        public void CachePage<T>() where T : IPageViewModel
        {
            var pageViewModelType = typeof(T);
            if (_cachedPages.ContainsKey(pageViewModelType))
            {
                throw new InvalidOperationException(string.Format("Page Type {0} exist", pageViewModelType));
            }
            if (!_pageCreators.ContainsKey(pageViewModelType))
            {
                throw new NoNullAllowedException(string.Format("There is no page creator for Type {0}.", pageViewModelType));
            }
            _cachedPages[pageViewModelType] = _pageCreators[pageViewModelType]();
        }

        public void Dispose()
        {
        }
    }
}
