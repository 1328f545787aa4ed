/*
 * Wraps one lecture-contest leave message for display, copying its user name, creation time and
 * content once at construction; no property raises change notifications, so later edits to them
 * won't refresh a bound view.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage.LectureContest;
using Alsaren.miviVel.Common.Client.Common.Enums;
using Alsaren.miviVel.Common.Client.Helpers;
using Alsaren.miviVel.Common.Client.Common.Utilities;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels.LectureContest
{
    public class LeaveMessageViewModel: ViewModel
    {
        public string Text { set; get; }
        public string Name { get; set; }
        public DateTime SendTime { get; set; }
        public byte[] Avator { get; set; }
        public LeaveMessageViewModel(LectureContestLeaveMessage msg)
        {
            Name = msg.UserName;
            SendTime = msg.CreateTime;
            Text = msg.Content;
            // The avatar is always the default user avatar; nothing from the message feeds it.
            Avator = LoadImageHelper.LoadDefaultUserAvatar();
        }
    }
}
