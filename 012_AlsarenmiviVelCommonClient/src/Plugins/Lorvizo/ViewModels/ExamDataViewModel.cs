using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// One image or cine of an exam in the review list.
    /// </summary>
    public class ExamDataViewModel : ViewModel
    {
        /// <summary>Creates the item for the exam data.</summary>
        public ExamDataViewModel(ExamData model, bool hostIsLorvizo)
        {
            Model = model;
            HostIsLorvizo = hostIsLorvizo;
            Description = model?.Application;
        }

        /// <summary>The exam data.</summary>
        public ExamData Model { get; }

        /// <summary>Whether the review list belongs to the Lorvizo workpage.</summary>
        public bool HostIsLorvizo { get; }

        /// <summary>The exam data's id.</summary>
        public string Id => Model?.Id;

        /// <summary>The item's number in its group.</summary>
        public int DedicatedIndex { get; set; }

        /// <summary>Whether the item is selected.</summary>
        public bool IsSelected { get; private set; }

        /// <summary>Selects the item.</summary>
        public void SetSelected()
        {
            IsSelected = true;
            OnPropertyChanged(() => IsSelected);
        }
    }
}
