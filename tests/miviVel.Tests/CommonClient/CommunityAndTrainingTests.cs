/*
 * Tests the community and training managers against the server seeded with two accounts, doctor
 * and nurse. The constructor logs doctor in, so every test starts with a signed-in account. The
 * group test drives GroupListPageViewModel over a registered GroupManager and polls for its
 * asynchronous delete. The chat test builds a ChatLiveManager on top of a MeetingLiveManager:
 * requesting a chat starts a meeting, whose state, terminal opening, interactive board data and
 * exit are then checked. The training test walks a teacher's course through rejected guest
 * invites, start, guest pull, disconnect and finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.Training;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    /// <summary>
    /// Runs one at a time with the other AppManager tests, because the constructor and tests
    /// register managers on the shared singleton.
    /// </summary>
    [Collection("AppManager")]
    public class CommunityAndTrainingTests : ServerTestBase
    {
        public CommunityAndTrainingTests() : base("doctor:secret", "nurse:pw")
        {
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            // Logs in directly through the cloud client and asserts Success, so a failed login
            // stops the test before it runs.
            Assert.Equal(LoginStatus.Success, _cloud.Login("doctor", "secret", LoginSource.PC, "7"));
        }

        [Fact]
        public void GroupListShowsTheAccountsGroupsAndLeavesOne()
        {
            // GroupManager is registered before the page view model is created and is kept to read
            // GroupMembers and to delete.
            var groups = new GroupManager();
            AppManager.Instance.RegisterManager<IGroupManager>(groups);
            var page = new GroupListPageViewModel();
            // Doctor belongs to exactly one group on this server, whose members are doctor then
            // nurse.
            var cell = Assert.Single(page.Groups);
            Assert.Equal(new[] { "doctor", "nurse" }, groups.GroupMembers[cell.Id].Select(m => m.MemberName));
            // Filling the member list with those two members gives RowNumber 2.
            var members = new GroupMemberListViewModel(cell.Id);
            members.FillDatas(groups.GroupMembers[cell.Id]);
            Assert.Equal(2, members.RowNumber);

            // The delete completes asynchronously; the loop polls at most 100 × 50 ms, about 5 s,
            // for the page's list to empty.
            cell.DeleteCommand.Execute(null);
            for (var i = 0; i < 100 && page.Groups.Count > 0; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Empty(page.Groups);
            // A new GroupManager also sees no groups, so the delete reached the server, and
            // deleting the same id again returns false.
            Assert.Empty(new GroupManager().Groups);
            Assert.False(groups.DeleteGroupAsync(cell.Id).Result);
        }

        [Fact]
        public void ChatStartsAMeetingThatOpensItsTerminalDrawsAndEnds()
        {
            // The chat manager is built on the meeting manager, and the meeting's state is read
            // from the latter.
            var meeting = new MeetingLiveManager();
            var chat = new ChatLiveManager(meeting);
            var table = new LocalChatTable { Id = "table-1" };
            table.TableMembers.Add(new LocalTableMember { MemberId = "nurse", MemberName = "nurse" });
            var terminal = new TerminalInfo { Id = "T-0001" };

            // The first request returns Ok; a second one while chatting returns InMeeting.
            Assert.Equal(LiveStates.Ok, chat.Initiator.RequestChat(table, FeatureSource.MedicalTreatment, terminal, LiveTalkingMode.MeetingSpeak).State);
            Assert.Equal(LiveStates.InMeeting, chat.Initiator.RequestChat(table, FeatureSource.MedicalTreatment, terminal, LiveTalkingMode.MeetingSpeak).State);
            Assert.True(chat.IsChatting);
            // The started meeting reports ChatStart and lists its members as Initiator then
            // Recipient.
            Assert.Equal(LiveStates.ChatStart, meeting.GetCurrentLiveStatus());
            Assert.Equal(new[] { "Initiator", "Recipient" }, meeting.ConsultationInfo.MeetingMemberInfos.Select(m => m.RoleType.ToString()));

            OpenTerminalSuccessParameter opened = null;
            meeting.RequestOpenTerminalSucceed += (s, e) => opened = e;
            // Opening a terminal other than the chat's T-0001 returns TerminalNotConnect and
            // raises no event.
            Assert.Equal(LiveStates.TerminalNotConnect, meeting.RetryOpenTerminal(new TerminalInfo { Id = "T-0002" }));
            Assert.Null(opened);
            // Opening T-0001 succeeds and raises the event whose TerminalInfo is the very object
            // the video provider reports as current.
            Assert.Equal(LiveStates.Success, meeting.RetryOpenTerminal(new TerminalInfo { Id = "T-0001" }));
            Assert.Equal("T-0001", opened.TerminalInfo.Id);
            Assert.Same(opened.TerminalInfo, meeting.MeetingLiveVideoProvider.GetCurrentLivingTerminalInfo());

            // Board data for subscriber "nurse", a table member, is kept; data for "stranger" is
            // not, leaving one board.
            chat.SendMyInteractiveBoardData(new SendInteractiveBoardData { UserIds = new List<string> { "nurse" }, ChatSubscriberId = "nurse", JsonData = "[1]" });
            chat.SendMyInteractiveBoardData(new SendInteractiveBoardData { UserIds = new List<string> { "nurse" }, ChatSubscriberId = "stranger", JsonData = "[2]" });
            // A board is looked up by the signed-in account's id and the subscriber id.
            Assert.Equal("[1]", chat.GetInteractiveBoardInfo(_cloud.Account.AccountId, "nurse").JsonData);
            Assert.Single(chat.InteractiveBoards);
            // Clearing for "nurse" removes that board and leaves none.
            chat.ClearInteractiveBoardData(new ClearInteractiveBoardData { UserIds = new List<string> { "nurse" }, ChatSubscriberId = "nurse" });
            Assert.Empty(chat.InteractiveBoards);

            var closed = false;
            meeting.TerminalClosed += () => closed = true;
            // Exiting raises TerminalClosed, ends the chat and returns the meeting to Idle; a new
            // request then succeeds, here in VideoMode.
            meeting.ExitMeeting(true, "doctor", "T-0001");
            Assert.True(closed);
            Assert.False(chat.IsChatting);
            Assert.Equal(LiveStates.Idle, meeting.GetCurrentLiveStatus());
            Assert.Equal(LiveStates.Ok, chat.Initiator.RequestChat(table, FeatureSource.MedicalTreatment, terminal, LiveTalkingMode.VideoMode).State);
        }

        [Fact]
        public void TeacherStartsACourseCallsAGuestAndFinishesIt()
        {
            // The course is set as the teacher's current course with the Teacher role before any
            // call.
            var training = new TrainingManager();
            var course = new CourseInfo { Id = "course-1", MyCourseRole = CourseRole.Teacher };
            training.TeacherLive.CurrentCourse = course;
            string pullUrl = null;
            var rejected = 0;
            training.TrainingChatRoom.GuestStartPull += url => pullUrl = url;
            training.TrainingChatRoom.GuestRejected += () => rejected++;
            var guest = new TrainingMember { MemberId = "nurse" };

            // Finishing a course that was never started returns NotStarted.
            Assert.Equal(CourseResult.NotStarted, training.TeacherLive.FinishCourseAsync(course.Id).Result);
            // Inviting a guest before the course starts raises GuestRejected once.
            training.TrainingChatRoom.InviteMember(guest);
            Assert.Equal(1, rejected);

            CourseInfo updated = null;
            training.CourseDetailUpdated += (s, c) => updated = c;
            // Starting succeeds and raises CourseDetailUpdated with State Started; the course then
            // has one guest, nurse.
            Assert.Equal(CourseResult.Success, training.TeacherLive.StartCourseAsync().Result.Result);
            Assert.Equal(CourseState.Started, updated.State);
            Assert.Equal("nurse", Assert.Single(training.FindCourseGuestAsync(course.Id).Result).Name);

            // Inviting after the start raises GuestStartPull with a URL that contains the course
            // id.
            training.TrainingChatRoom.InviteMember(guest);
            Assert.Contains("course-1", pullUrl);
            // The first Disconnect returns true and a second one returns false.
            Assert.True(training.TrainingChatRoom.Disconnect());
            Assert.False(training.TrainingChatRoom.Disconnect());

            // Finishing sets State to Finished on the same CourseInfo object, and a later start
            // returns AlreadyFinished.
            Assert.Equal(CourseResult.Success, training.TeacherLive.FinishCourseAsync(course.Id).Result);
            Assert.Equal(CourseState.Finished, course.State);
            Assert.Equal(CourseResult.AlreadyFinished, training.TeacherLive.StartCourseAsync().Result.Result);
        }
    }
}
