using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// A teacher's live course.
    /// </summary>
    public abstract class TeacherLive
    {
        /// <summary>The course being taught.</summary>
        public CourseInfo CurrentCourse { get; set; }

        /// <summary>The shared screen.</summary>
        public LiveScreen Screen { get; } = new LiveScreen();

        /// <summary>Whether a camera is there.</summary>
        public abstract bool CheckCameraAvailable();

        /// <summary>Starts the current course.</summary>
        public abstract Task<CourseStartResult> StartCourseAsync();

        /// <summary>Finishes a course.</summary>
        public abstract Task<CourseResult> FinishCourseAsync(string courseId);

        /// <summary>Shows the guest's video.</summary>
        public abstract void StartPullGuestFrame(string url, int width, int height);

        /// <summary>Stops the guest's video.</summary>
        public abstract void StopPullGuestFrame();

        /// <summary>Ends the device configuration.</summary>
        public abstract void ConfigFinished();
    }
}
