using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces
{
    /// <summary>
    /// The teacher's live course page.
    /// </summary>
    public interface ITeacherCourseLivePageViewModel : IPageViewModel
    {
    }
}
