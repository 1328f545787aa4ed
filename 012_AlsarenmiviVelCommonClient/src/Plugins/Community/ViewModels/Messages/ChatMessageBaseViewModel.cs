/*
 * Holds the fields that every chat message view model shares. The owning table id is fixed at
 * construction. The message id and time can be changed by subclasses through protected setters,
 * and each raises a change notification only when the value actually differs.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.Messages
{
    public class ChatMessageBaseViewModel : ViewModel
    {

        public string TableId { get; }


        private string _messageId;
        public string MessageId
        {
            get { return _messageId; }
            protected set
            {
                if (_messageId != value)
                {
                    _messageId = value;
                    OnPropertyChanged("MessageId");
                }
            }
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            protected set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged("Time");
                }
            }
        }

        protected ChatMessageBaseViewModel(string tableId, string messageId, DateTime time)
        {
            MessageId = messageId;
            Time = time;
            TableId = tableId;
        }
    }
}
