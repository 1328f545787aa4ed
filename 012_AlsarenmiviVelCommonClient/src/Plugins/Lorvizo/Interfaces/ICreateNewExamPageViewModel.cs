using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// The page creating or editing an exam's patient.
    /// </summary>
    public interface ICreateNewExamPageViewModel : IPageViewModel
    {
    }
}
