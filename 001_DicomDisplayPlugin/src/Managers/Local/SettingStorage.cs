/*
 * Maps storage calls for configuration sections onto the system setting manager's helpers, keyed
 * by the section Id or the key string. Only SectionParameters models are handled: anything else is
 * ignored on store and delete, and yields null on read. Reads cover both Setting.conf and
 * UserCommonSetting.conf, but writes and deletes reach only UserCommonSetting.conf.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.Local;
using DisplayPlugin.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;
using System;
using System.Collections.Generic;

namespace DicomDisplayPlugin.Managers.Local
{
    internal class SettingStorage : StorageBase
    {
        private readonly ISystemSettingManager _systemSettingManager;

        public SettingStorage()
        {
            // Resolved once at construction, so every later call goes to the manager returned
            // here.
            _systemSettingManager = DicomDisplayPlugin.Manager.AppManager.Instance.GetManager<ISystemSettingManager>();
        }

        protected override void OnInitialize()
        {
        }

        public override void Store<T>(T model)
        {
            var section = model as SectionParameters;
            if (section == null)
            {
                return;
            }

            switch (section.Id)
            {
                // Setting.conf is matched but nothing is written for it, so storing it has no
                // effect.
                case @"Setting.conf":
                    break;
                case @"UserCommonSetting.conf":
                    _systemSettingManager.UserCommonSettingHelper.Write(section);
                    break;
                default:
                    return;
            }
        }

        public override void Delete<T>(T model)
        {
            var section = model as SectionParameters;
            if (section == null)
            {
                return;
            }

            switch (section.Id)
            {
                case @"UserCommonSetting.conf":
                    _systemSettingManager.UserCommonSettingHelper.Delete();
                    break;
                default:
                    return;

            }

        }

        public override T Get<T>(string key)
        {
            // The type check is exact, and a helper result that is not a SectionParameters also
            // comes back as null through the as cast.
            if (typeof(T) != typeof(SectionParameters))
            {
                return null;
            }
            switch (key)
            {
                case @"Setting.conf":
                    return _systemSettingManager.SettingHelper.Read() as T;
                case @"UserCommonSetting.conf":
                    return _systemSettingManager.UserCommonSettingHelper.Read() as T;
                default:
                    return null;

            }

        }


        public override IEnumerable<T> GetAll<T>()
        {
            // Listing every stored item is not offered by this storage and always throws.
            throw new NotSupportedException();
        }

        
    }
}
