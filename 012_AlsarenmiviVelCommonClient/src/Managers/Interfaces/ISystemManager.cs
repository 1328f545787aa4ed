using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The client's settings: parameters by name.
    /// </summary>
    public interface ISystemManager
    {
        /// <summary>The parameter of that name and kind; null when absent.</summary>
        T GetParameter<T>(string name) where T : class, IParameter;

        /// <summary>The value of the parameter of that name; the default when absent.</summary>
        T GetValue<T>(string name, T defaultValue = default(T));

        /// <summary>Adds a parameter kept in the user's settings.</summary>
        void AddServerItemParameter(IParameter parameter);

        /// <summary>Writes the user's settings.</summary>
        void SaveUserSetting();

        /// <summary>Runs a shell command and returns its output.</summary>
        string DoCmd(string command);
    }
}
