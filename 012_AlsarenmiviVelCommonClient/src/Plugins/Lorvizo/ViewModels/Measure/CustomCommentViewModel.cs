using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels.Measure
{
    /// <summary>
    /// A comment the user defined for measuring; its text is the description.
    /// </summary>
    public class CustomCommentViewModel : ViewModel
    {
    }
}
