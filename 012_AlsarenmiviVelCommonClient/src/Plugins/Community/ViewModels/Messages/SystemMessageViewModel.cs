/*
 * Shows a system message whose display text is parsed from the raw content. When
 * SystemMessageParameter cannot parse the content, Text stays null.
 */
using System;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.Messages
{
    public class SystemMessageViewModel : ChatMessageBaseViewModel
    {
        public string Text { get; }
        public SystemMessageViewModel(string tableId, string messageId, DateTime time, string content) : base(tableId, messageId, time)
        {
            String text;
            if (SystemMessageParameter.TryParseContent(content, out text))
            {
                Text = text;
            }
        }

    }
}
