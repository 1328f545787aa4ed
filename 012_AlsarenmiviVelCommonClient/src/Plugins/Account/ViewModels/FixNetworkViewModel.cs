/*
 * Runs two network repair shell commands, a DNS cache flush and a Winsock reset, from UI buttons
 * and reports the outcome as hint messages. Each handler sets IsBusy, runs its command through the
 * system manager on a thread-pool task so the UI thread stays free, and clears IsBusy in a finally
 * block whatever happens. The Winsock reset first asks the host-supplied GetIsAdministrator
 * delegate and stops with a hint unless it answers true. Both handlers treat any non-blank command
 * output as success.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    public class FixNetworkViewModel : ViewModel
    {
        private ISystemManager _systemManager;
        private IUIManager _uiManager;
        private bool _isBusy;

        public Command FlushdnsCommand { get; set; }

        public Command ResetWinsockCommand { get; set; }

        /// <summary>
        /// Supplied by the host; if it is left null the Winsock reset treats the caller as not an
        /// administrator, because the null result is not equal to true.
        /// </summary>
        public Func<bool> GetIsAdministrator { get; set; }
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                }
            }
        }

        public FixNetworkViewModel()
        {
            FlushdnsCommand = new ButtonCommand(OnFlushdns, "Flushdns");
            ResetWinsockCommand = new ButtonCommand(OnResetWinsock, "ResetWinsock");

            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

        }


        /// <summary>
        /// Declared async void so it can serve as a command callback; an exception thrown inside
        /// the task is rethrown at the await and lands in the catch, which logs it and shows
        /// OperationFailed.
        /// </summary>
        private async void OnResetWinsock(object obj)
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    var result = GetIsAdministrator?.Invoke();
                    if (result != true)
                    {
                        _uiManager.ShowHintMessage("AdministratorRun");
                        return;
                    }
                    var cmd = $"netsh winsock reset";
                    var msg = _systemManager.DoCmd(cmd);

                    // Output text is the only success signal: any non-blank output counts as
                    // success, while null, empty or whitespace-only output gives OperationFailed.
                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        _uiManager.ShowHintMessage("ResetNetworkSucceed");
                        return;
                    }
                    _uiManager.ShowHintMessage("OperationFailed");

                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"fixd network failed ex{ex}");
                _uiManager.ShowHintMessage("OperationFailed");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnFlushdns(object obj)
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    var cmd = $"ipconfig /flushdns";
                    var msg = _systemManager.DoCmd(cmd);

                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        _uiManager.ShowHintMessage("OperationSucceed");
                        return;
                    }
                    _uiManager.ShowHintMessage("OperationFailed");
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"fixd network failed ex{ex}");
                _uiManager.ShowHintMessage("OperationFailed");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
