/*
 * A disposable IViewModel for one setting option, with an AutoSave flag and four operations: save,
 * set to saved value, update saved value and reset.
 */
using System;
using Alsaren.IUS.Common.Client.Interfaces;

namespace DicomDisplayPlugin.ViewModels
{
    public interface ISettingOptionViewModel : IViewModel, IDisposable
    {
        #region Property
        bool AutoSave { get; set; }
        #endregion Property
        #region Operation
        void SaveValue();
        void SetToSavedValue();
        void UpdateSavedValue();
        void ResetValue();
        #endregion Operation
    }
}
