using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// Grades the quality of an exam image.
    /// </summary>
    public class ImageGradePageViewModel : ModalPageViewModel, IImageGradePageViewModel
    {
        /// <summary>Creates the page for the image.</summary>
        public ImageGradePageViewModel(ExamData examData)
        {
            ExamData = examData;
        }

        /// <summary>Exam data.</summary>
        public ExamData ExamData { get; }
    }
}
