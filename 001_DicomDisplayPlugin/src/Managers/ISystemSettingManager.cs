/*
 * Extends IDisplayPluginSetting with language setup, resource and settings folders, a read-only
 * parameter list with typed lookups by name, and two setting helpers; the user-common helper is
 * writable.
 */
using System.Collections.Generic;
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using DisplayPlugin.Managers.Interfaces;

namespace DicomDisplayPlugin.Managers
{
    public interface ISystemSettingManager : IDisplayPluginSetting
    {
        void InitializeLanguage(string currentLanguage);

        string ImageResourceFolder { get; }

        string SettingFolder { get; set; }

        IReadOnlyList<IParameter> Parameters { get; }

        /// <summary>
        /// T is limited to reference types implementing IParameter.
        /// </summary>
        T GetParameter<T>(string name) where T : class, IParameter;

        /// <summary>
        /// When omitted, defaultValue is default(T), for example 0 for int or null for string.
        /// </summary>
        T GetValue<T>(string name, T defaultValue = default(T));

        ISettingHelper SettingHelper { get; }
        IUserSettingHelper UserCommonSettingHelper { get; }

        void SaveUserCommonSetting();
    }
}
