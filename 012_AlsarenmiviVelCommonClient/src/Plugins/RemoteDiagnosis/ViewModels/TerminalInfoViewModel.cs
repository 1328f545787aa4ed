/*
 * Wraps one terminal as an item the user can choose. The id, name and model are set once in the
 * constructor and are read-only afterwards. Only the name is copied into the inherited
 * Description; the model stays in its own property.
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
    /// A terminal to choose.
    /// </summary>
    public class TerminalInfoViewModel : ViewModel
    {
        /// <summary>Creates the choice.</summary>
        public TerminalInfoViewModel(string id, string terminalName, string terminalModel)
        {
            Id = id;
            TerminalName = terminalName;
            TerminalModel = terminalModel;
            // The model is left out here, so two terminals with the same name but different models
            // get the same Description.
            Description = terminalName;
        }

        /// <summary>Id.</summary>
        public string Id { get; }

        /// <summary>Terminal name.</summary>
        public string TerminalName { get; }

        /// <summary>Terminal model.</summary>
        public string TerminalModel { get; }
    }
}
