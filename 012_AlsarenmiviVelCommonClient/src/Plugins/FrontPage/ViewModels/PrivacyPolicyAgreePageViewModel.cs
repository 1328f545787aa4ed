/*
 * Drives the privacy-policy agreement page. Agreeing runs a modal busy action that writes the
 * agreement into stored local data and sets the global AppManager flag. Its completion callback
 * then logs off, starts a version check and closes the page. Disagreeing only flips IsDisagree,
 * while disagree-and-exit shuts the application down. Both document commands share one lazily
 * created UserDocumentPageViewModel: each switches its DocumentType and shows it only when it is
 * not already visible.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Enums;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class PrivacyPolicyAgreePageViewModel : IUS.Common.Client.ViewModels.BasePageViewModel, IPrivacyPolicyAgreePageViewModel
    {
        private readonly IUIManager _uiManager;
        private readonly IPlatformManager _platformManager;
        private UserDocumentPageViewModel _userDocumentPageViewModel;

        private bool _isDisagree;
        /// <summary>
        /// Raises a change only on a real change; this class only ever sets it to true, and nothing
        /// here resets it.
        /// </summary>
        public bool IsDisagree
        {
            get { return _isDisagree; }
            private set
            {
                if (value != _isDisagree)
                {
                    _isDisagree = value;
                    OnPropertyChanged(() => IsDisagree);
                }
            }
        }

        public ICommand AgreeCommand { get; }

        public ICommand DisagreeCommand { get; }
        public ICommand DisagreeAndExitCommand { get; }
        public ICommand ViewUsageProtocolCommand { get; }
        public ICommand ViewPrivacyPolicyCommand { get; }

        public PrivacyPolicyAgreePageViewModel() : base()
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            AgreeCommand = new ButtonCommand(OnAgree);
            DisagreeCommand = new ButtonCommand(OnDisagree);
            DisagreeAndExitCommand = new ButtonCommand(OnDisagreeAndExit);
            ViewUsageProtocolCommand = new ButtonCommand(OnViewUsageProtocol);
            ViewPrivacyPolicyCommand = new ButtonCommand(OnViewPrivacyPolicy);

        }

        private void OnAgree(object obj)
        {
            // Once agreed, repeated clicks return at once, so the data is not stored again and
            // logoff and the version check do not run a second time.
            if (AppManager.AgreedPrivacyPolicy)
            {
                return;
            }

            try
            {
                // The finally block resets IsBusy when DoModalAction returns or throws.
                IsBusy = true;

                _platformManager.MainDispatcher.DoModalAction(() =>
                {
                  
                    var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                    // Sets the persisted PrivacyInfo flag and stores it back, then sets the
                    // in-memory flag that the guard above checks.
                    var pInfo = localDataManager.Get<Managers.Interfaces.Data.Global.PrivacyInfo>();
                    pInfo.AgreePrivacyPolicy = true;
                    localDataManager.Store(pInfo);

                    AppManager.AgreedPrivacyPolicy = true;
                }, "Loading", () =>
                {
                    // The completion work runs through the main dispatcher; the offline hint is
                    // shown whenever the cloud client reports no connection.
                    _platformManager.MainDispatcher.Invoke(async () =>
                    {
                        MainPageViewModel.OfflineHint.IsVisible = !AppManager.Instance.GetManager<IvCloudClientManager>().IsConnected;

                        // Logoff is awaited, so the version check and the close request run only
                        // after it finishes.
                        await AppManager.Instance.GetManager<ILoginManager>().LogOffAsync(false, true, false);
                        AppManager.Instance.GetManager<IvCloudClientManager>().Upgrader.StartCheckNewVersion(false);
                        OnClosedRequest();

                    });
                });


            }
            catch (Exception ex)
            {
                // The failure is logged rather than rethrown.
                Logger.WriteLineError(String.Format("Agree PrivacyPolicy Error:{0}", ex));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnDisagree(object obj)
        {
            IsDisagree = true;
        }


        private void OnDisagreeAndExit(object obj)
        {
            AppManager.Instance.GetManager<IPlatformManager>().ApplicationShutdown();
        }

        private async void OnViewUsageProtocol(object obj)
        {
            // Created hidden on first use, so the first click always shows it; later clicks reuse
            // the same instance.
            if(_userDocumentPageViewModel == null)
            {
                _userDocumentPageViewModel = new UserDocumentPageViewModel() { IsVisible = false };
            }
            _userDocumentPageViewModel.DocumentType = UserDocumentTypeEnum.UsageProtocol;
            // If the page is already open, only DocumentType changes, and that rebuilds its link
            // in place.
            if (!_userDocumentPageViewModel.IsVisible)
            {
                await _uiManager.ShowPageAsync<IUserDocumentPageViewModel>(_userDocumentPageViewModel,false, true, null, false);
            }
        }
        private async void OnViewPrivacyPolicy(object obj)
        {
            // Same lazy creation as for the usage protocol; both commands share this one instance.
            if (_userDocumentPageViewModel == null)
            {
                _userDocumentPageViewModel = new UserDocumentPageViewModel() { IsVisible = false };
            }
            _userDocumentPageViewModel.DocumentType = UserDocumentTypeEnum.PrivacyPolicy;
            if (!_userDocumentPageViewModel.IsVisible)
            {
                await _uiManager.ShowPageAsync<IUserDocumentPageViewModel>(_userDocumentPageViewModel, false, true, null, false);
            }
        }
    }
}
