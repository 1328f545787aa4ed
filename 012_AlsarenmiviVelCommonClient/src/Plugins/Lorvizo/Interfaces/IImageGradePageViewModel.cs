using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// The page grading an image's quality.
    /// </summary>
    public interface IImageGradePageViewModel : IPageViewModel
    {
    }
}
