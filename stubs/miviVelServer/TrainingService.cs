// Part of the server stand-in: live courses and their teacher/guest chat signalling, kept in
// memory. The live video is not rebuilt: an accepted guest only gets a pull address.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Infrastructures.Training;
using Alsaren.miviVel.Protocol.Messages.Client.Community;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;

namespace miviVelServer
{
    /// <summary>
    /// Answers the course messages: start, finish, leave, guests and the guest chat.
    /// </summary>
    public static class TrainingService
    {
        /// <summary>
        /// Adds the handlers; every course's guests are <paramref name="accountNames"/> other than the
        /// teacher asking.
        /// </summary>
        public static void Register(ServerLeaf server, IEnumerable<string> accountNames)
        {
            var names = accountNames.ToList();
            var courses = new ConcurrentDictionary<string, CourseState>();
            server.Handle<CourseRequest>(r => new CourseResultMessage { Result = Course(courses, r) });
            server.Handle<FindCourseGuestsRequest>(r =>
            {
                var result = new FindCourseGuestsResult();
                result.Guests.AddRange(names.Where(n => n != r.AccountData?.AccountName).Select(n => new GroupMemberMessage { MemberId = n, MemberName = n }));
                return result;
            });
            server.Handle<CourseChatRequest>(r =>
            {
                var started = courses.TryGetValue(r.CourseId ?? string.Empty, out var state) && state == CourseState.Started;
                var accepted = r.Operation == ClientMessageOperationType.Delete || started && names.Contains(r.MemberId) && r.MemberId != r.AccountData?.AccountName;
                return new CourseChatResult
                {
                    Accepted = accepted,
                    PullUrl = accepted && r.Operation == ClientMessageOperationType.Add ? $"rtmp://127.0.0.1/live/{r.CourseId}-{r.MemberId}" : null,
                };
            });
        }

        private static CourseResult Course(ConcurrentDictionary<string, CourseState> courses, CourseRequest request)
        {
            var id = request.CourseId ?? string.Empty;
            var known = courses.TryGetValue(id, out var state);
            if (known && state == CourseState.Finished)
            {
                return CourseResult.AlreadyFinished;
            }
            switch (request.Operation)
            {
                case CourseOperation.Start:
                    courses[id] = CourseState.Started;
                    return CourseResult.Success;
                case CourseOperation.Finish:
                    if (!known)
                    {
                        return CourseResult.NotStarted;
                    }
                    courses[id] = CourseState.Finished;
                    return CourseResult.Success;
                default:
                    return known ? CourseResult.Success : CourseResult.NotStarted;
            }
        }
    }
}
