using System;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Protocol.Infrastructures.Training;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// A teacher's live course: starting and finishing it are the server's; the live video (camera,
    /// screen, the guest's pulled video) is not rebuilt.
    /// </summary>
    public class TeacherLive
    {
        private readonly Action<CourseInfo> _courseUpdated;

        /// <summary>
        /// A teacher's live course telling <paramref name="courseUpdated"/> of each course whose
        /// state changed.
        /// </summary>
        public TeacherLive(Action<CourseInfo> courseUpdated)
        {
            _courseUpdated = courseUpdated;
        }

        /// <summary>The course being taught.</summary>
        public CourseInfo CurrentCourse { get; set; }

        /// <summary>The shared screen.</summary>
        public LiveScreen Screen { get; } = new LiveScreen();

        /// <summary>The guest video's pull address while it is shown; null otherwise.</summary>
        public string GuestPullUrl { get; private set; }

        /// <summary>Whether a camera is there: this machine's live media is not rebuilt, so none is.</summary>
        public bool CheckCameraAvailable()
        {
            return false;
        }

        /// <summary>Starts the current course.</summary>
        public Task<CourseStartResult> StartCourseAsync()
        {
            var course = CurrentCourse;
            return Task.Run(() => new CourseStartResult { Result = Send(course?.Id, CourseOperation.Start, course, CourseState.Started) });
        }

        /// <summary>Finishes a course.</summary>
        public Task<CourseResult> FinishCourseAsync(string courseId)
        {
            var course = CurrentCourse?.Id == courseId ? CurrentCourse : null;
            return Task.Run(() => Send(courseId, CourseOperation.Finish, course, CourseState.Finished));
        }

        /// <summary>Shows the guest's video.</summary>
        public void StartPullGuestFrame(string url, int width, int height)
        {
            GuestPullUrl = url;
        }

        /// <summary>Stops the guest's video.</summary>
        public void StopPullGuestFrame()
        {
            GuestPullUrl = null;
        }

        /// <summary>Ends the device configuration (there are no devices to configure here).</summary>
        public void ConfigFinished()
        {
        }

        /// <summary>Leaves the current course on the server.</summary>
        internal CourseResult Leave()
        {
            return Send(CurrentCourse?.Id, CourseOperation.Leave, null, CourseState.Started);
        }

        private CourseResult Send(string courseId, CourseOperation operation, CourseInfo course, CourseState state)
        {
            var result = (CloudRequest.Send(new CourseRequest { CourseId = courseId, Operation = operation }) as CourseResultMessage)?.Result ?? CourseResult.Fail;
            if (result == CourseResult.Success && course != null)
            {
                course.State = state;
                _courseUpdated(course);
            }
            return result;
        }
    }
}
