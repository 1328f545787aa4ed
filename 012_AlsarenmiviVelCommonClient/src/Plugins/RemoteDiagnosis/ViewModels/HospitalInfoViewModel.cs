/*
 * Wraps one hospital as an item the user can choose. The id and name are set once in the
 * constructor and cannot change afterwards, and the name is copied into the inherited Description.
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
    /// A hospital to choose.
    /// </summary>
    public class HospitalInfoViewModel : ViewModel
    {
        /// <summary>Creates the choice.</summary>
        public HospitalInfoViewModel(string hospitalId, string hopspitalName)
        {
            HospitalId = hospitalId;
            HopspitalName = hopspitalName;
            // Description is inherited from ViewModel, and this line gives it the same name that
            // HopspitalName holds.
            Description = hopspitalName;
        }

        /// <summary>Hospital id.</summary>
        public string HospitalId { get; }

        /// <summary>Hopspital name.</summary>
        public string HopspitalName { get; }
    }
}
