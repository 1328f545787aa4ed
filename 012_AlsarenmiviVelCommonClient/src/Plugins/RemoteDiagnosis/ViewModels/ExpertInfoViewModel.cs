/*
 * Represents one selectable expert as a fixed id and name. The name is also written into the
 * inherited Description, in the same way UserAddressViewModel does for contacts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// An expert to choose.
    /// </summary>
    public class ExpertInfoViewModel : ViewModel
    {
        /// <summary>Creates the choice.</summary>
        public ExpertInfoViewModel(string expertId, string expertName)
        {
            // Neither argument is checked, so a null id or name is stored as given.
            ExpertId = expertId;
            ExpertName = expertName;
            // Description mirrors ExpertName only when the object is built. Both properties are
            // get-only, so a renamed expert needs a new instance.
            Description = expertName;
        }

        /// <summary>Expert id.</summary>
        public string ExpertId { get; }

        /// <summary>Expert name.</summary>
        public string ExpertName { get; }
    }
}
