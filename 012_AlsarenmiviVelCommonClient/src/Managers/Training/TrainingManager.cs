/*
 * Creates one TeacherLive and one TrainingChatRoom that share the current course. The chat room
 * reads its course id from TeacherLive.CurrentCourse on each request, and the course updates that
 * TeacherLive reports come back out as CourseDetailUpdated, with this manager as sender. Finding
 * guests and leaving send their server calls on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Infrastructures.Training;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// Live courses taught from this client and their guest chat, over the server connection.
    /// </summary>
    public class TrainingManager : ITrainingManager
    {
        /// <summary>
        /// A training manager with its teacher's course and chat room.
        /// </summary>
        public TrainingManager()
        {
            // The event is read when a course changes, so handlers added after construction are
            // still reached.
            TeacherLive = new TeacherLive(c => CourseDetailUpdated?.Invoke(this, c));
            // The id is read on each request, so a later change of CurrentCourse redirects chat
            // calls.
            TrainingChatRoom = new TrainingChatRoom(() => TeacherLive.CurrentCourse?.Id);
        }

        /// <inheritdoc />
        public event EventHandler<CourseInfo> CourseDetailUpdated;

        /// <inheritdoc />
        public TrainingChatRoom TrainingChatRoom { get; }

        /// <inheritdoc />
        public TeacherLive TeacherLive { get; }

        /// <inheritdoc />
        public Task<List<AccountDetail>> FindCourseGuestAsync(string courseId)
        {
            // A reply that is not a FindCourseGuestsResult gives an empty list; the member name
            // fills all four name fields.
            return Task.Run(() => (CloudRequest.Send(new FindCourseGuestsRequest { CourseId = courseId }) as FindCourseGuestsResult)?.Guests
                .Select(g => new AccountDetail { Id = g.MemberId, Name = g.MemberName, NickName = g.MemberName, DisplayName = g.MemberName }).ToList()
                ?? new List<AccountDetail>());
        }

        /// <inheritdoc />
        public Task TeacherLeaveCourseAsync()
        {
            // Leave passes no course, so CourseDetailUpdated is not raised, and its CourseResult
            // is not returned.
            return Task.Run(() => TeacherLive.Leave());
        }
    }
}
