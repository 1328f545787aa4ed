using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.ViewModels
{
    /// <summary>
    /// The client's main menu plug-ins.
    /// </summary>
    public enum PluginType
    {
        /// <summary>Front page.</summary>
        FrontPage,

        /// <summary>Remote diagnosis.</summary>
        RemoteDiagnosis,

        /// <summary>Community.</summary>
        Community,

        /// <summary>Training.</summary>
        Training,

        /// <summary>Lorvizo.</summary>
        Lorvizo,

        /// <summary>Account.</summary>
        Account,

        DiagnosisTerm,
    }
}
