using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// One AI finding shown in the AI panel.
    /// </summary>
    public class AIDiagnosisDescriptionViewModel : ViewModel
    {
        /// <summary>Creates the finding's line.</summary>
        public AIDiagnosisDescriptionViewModel(int index, string description, bool isPermeationObjected)
        {
            Index = index;
            Description = description;
            IsPermeationObjected = isPermeationObjected;
        }

        /// <summary>The finding's number on the image.</summary>
        public int Index { get; }

        /// <summary>Whether the finding only shows its label in the left tip list.</summary>
        public bool IsPermeationObjected { get; }
    }
}
