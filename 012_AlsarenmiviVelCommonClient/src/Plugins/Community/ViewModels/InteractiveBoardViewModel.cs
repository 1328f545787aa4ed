/*
 * Holds the JSON state of an interactive board for one user and passes local edits on through
 * JsonDataChanged, but only during a chat or meeting. KeyValueItemViewModel in the same file pairs
 * a translated key with a value.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class InteractiveBoardViewModel : ViewModel
    {
        private readonly IChatLiveManager _chaLiveManager;
        private readonly IMeetingLiveManager _meetingLiveManager;
        public string UserId { get; }
        public event EventHandler<string> JsonDataChanged;

        private string _jsonData;
        public string JsonData
        {
            get => _jsonData;
            set
            {
                // Outside a live chat or meeting, any assignment clears the data to empty and
                // notifies the view without raising JsonDataChanged. Inside one, only a different
                // value is stored, and JsonDataChanged fires before the property change.
                if (_chaLiveManager.IsChatting || _meetingLiveManager.IsMeeting)
                {
                    if (_jsonData != value)
                    {
                        _jsonData = value;
                        JsonDataChanged?.Invoke(this, _jsonData);
                        OnPropertyChanged(() => JsonData);
                    }
                }
                else
                {
                    _jsonData = string.Empty;
                    OnPropertyChanged(() => JsonData);
                }

            }
        }

        public InteractiveBoardViewModel(string userId, string jsonData)
        {
            _chaLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            _meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
            UserId = userId;
            // Set through the field, so the initial value skips the session check and raises no
            // events.
            _jsonData = jsonData;
        }

        /// <summary>
        /// Replaces the data and refreshes the view without the session check and without raising
        /// JsonDataChanged, so JsonDataChanged listeners do not see these updates.
        /// </summary>
        public void UpdateLocalData(string value)
        {
            _jsonData = value;
            OnPropertyChanged(() => JsonData);
        }
    }

    public class KeyValueItemViewModel : ViewModel
    {
        private string _value;
        private readonly string _key;
        public KeyValueItemViewModel(string key, string value)
        {
            _key = key;
            Value = value;
        }

        /// <summary>
        /// Translated on every read; a null translation becomes an empty string.
        /// </summary>
        public string Key => TranslateHelper.Translate(_key) ?? "";

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
