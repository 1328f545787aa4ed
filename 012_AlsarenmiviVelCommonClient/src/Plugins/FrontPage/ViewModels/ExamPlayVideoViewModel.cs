using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// Plays an exam subject's video file.
    /// </summary>
    public class ExamPlayVideoViewModel : BasePageViewModel, IExamPlayVideoViewModel
    {
        /// <summary>Creates the page for the video file.</summary>
        public ExamPlayVideoViewModel(string videoPath)
        {
            VideoPath = videoPath;
        }

        /// <summary>The video file.</summary>
        public string VideoPath { get; }
    }
}
