using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Live courses and their chats.
    /// </summary>
    public interface ITrainingManager
    {
        /// <summary>The course's live chat.</summary>
        TrainingChatRoom TrainingChatRoom { get; }

        /// <summary>The teacher's live course.</summary>
        TeacherLive TeacherLive { get; }

        /// <summary>Raised when a course's details changed.</summary>
        event EventHandler<CourseInfo> CourseDetailUpdated;

        /// <summary>The guests of a course.</summary>
        Task<List<AccountDetail>> FindCourseGuestAsync(string courseId);

        /// <summary>Leaves the course being taught.</summary>
        Task TeacherLeaveCourseAsync();
    }
}
