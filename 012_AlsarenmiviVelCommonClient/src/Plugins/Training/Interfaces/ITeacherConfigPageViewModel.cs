using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces
{
    /// <summary>
    /// The page configuring the teacher's devices.
    /// </summary>
    public interface ITeacherConfigPageViewModel : IPageViewModel
    {
    }
}
