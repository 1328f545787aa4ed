using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// Lets the user pick the kind of case to create.
    /// </summary>
    public class SelectVideoTypeViewModel : ModalPageViewModel, ISelectVideoTypeViewModel
    {
        /// <summary>Raised with the kind picked.</summary>
        public event EventHandler<CasetypeOption> OnSelectVieoType;

        /// <summary>Picks a kind and closes.</summary>
        public void Select(CasetypeOption option)
        {
            OnSelectVieoType?.Invoke(this, option);
            OnClosedRequest();
        }
    }
}
