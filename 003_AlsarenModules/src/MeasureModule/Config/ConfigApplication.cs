/*
 * Backs a measurement settings screen by wrapping each mode of a MeasureApplication in a
 * ConfigMode. It detects unsaved edits by scanning dirty flags on mode parameters, folder
 * parameters and folder item metas. On exit, save or cancel it hands the application to
 * IMeasureService.SaveMeasureApplication. Submit asks the user through a three-choice message box
 * before closing when edits exist, while Save and Cancel act at once. The selected mode is not
 * stored here; CurrentMode looks it up each time from the service's working application.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Services.MessageService;
using System;
using System.Collections.Generic;
using System.Linq;



namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigApplication
    {
        /// <summary>
        /// Same instance is passed to the service on save and cancel, and all dirty checks read
        /// from it.
        /// </summary>
        private readonly MeasureApplication _measureApplication;
        /// <summary>
        /// ConfigMode wrappers are built once in the constructor, in the order of the application's
        /// modes, and are not rebuilt after a save.
        /// </summary>
        private readonly NamedList<string,ConfigMode> _modes;

        public INamedList<string, ConfigMode> Modes
        {
            get { return _modes; }
        }

        public ConfigMode CurrentMode
        {
            // Matches the working application's CurrentMode.ModeType against ConfigMode names.
            // Returns null when there is no working application, no current mode, or no ConfigMode
            // with that name.
            get
            {
                var measureService =
                    ServiceManager.Instance.GetService<IMeasureService>();

                if (measureService.WorkingApplication != null && measureService.WorkingApplication.CurrentMode != null)
                {
                    return _modes.FirstOrDefault(
                        x => x.Name == measureService.WorkingApplication.CurrentMode.ModeType);
                    }
                return null;
                }
            }

        public ConfigApplication(MeasureApplication measureApplication)
        {
            if (measureApplication == null)
            {
                throw new ArgumentNullException();
            }

            _measureApplication = measureApplication;

            _modes = new NamedList<string, ConfigMode>();
            foreach (MeasureMode mode in _measureApplication.Modes)
            {
                _modes.Add(new ConfigMode(mode));
            }
        }
        /// <summary>
        /// Returns false only when the user picks Back, so the screen should stay open. With no
        /// edits, or a dismissed box giving a null selection, it returns true without saving or
        /// reverting.
        /// </summary>
        public bool Submit()
        {
            if (IsModified())//修改后未做任何操作，退出界面
            {
                var selectedItem = ShowExitMessageBox();
                if (selectedItem != null)
                {
                    if (selectedItem.Value == "Back")
                    {
                        return false;
                    }
                    if (selectedItem.Value == "ExitWithoutSave")
                    {
                        DidCancel();
                    }
                    if (selectedItem.Value == "SaveAndExit")
                    {
                        DidSave();
                    }
                }
            }

            return true;
        }

        //除弹出关闭窗口提示框保存参数外的普通保存btn动作
        public bool Save()
        {
            if (IsModified())
            {
                DidSave();
            }

            return true;
        }

        /// <summary>
        /// Reverts through DidCancel only when something is dirty, and returns true either way.
        /// </summary>
        public bool Cancel()
        {
            if (IsModified())
            {
                DidCancel();
            }

            return true;
        }

        /// <summary>
        /// Each mode is reloaded before the service is called with false; DidCancel makes the same
        /// service call with true instead.
        /// </summary>
        private void DidSave()
        {
            foreach (var measureMode in _measureApplication.Modes)
            {
                measureMode.Reload();
            }
            ServiceManager.Instance.GetService<IMeasureService>().SaveMeasureApplication(_measureApplication, false);
        }

        private void DidCancel()
        {
            ServiceManager.Instance.GetService<IMeasureService>().SaveMeasureApplication(_measureApplication, true);
        }

        /// <summary>
        /// Returns at the first dirty value found. For each mode it checks the mode's own
        /// parameters, then for each available folder that folder's parameters and then its item
        /// metas. An application with no modes counts as unmodified.
        /// </summary>
        private bool IsModified()
        {
            foreach (MeasureMode mode in _measureApplication.Modes)
            {
                //model param
                if (mode.Params.Any(param => param.IsValueDirty))
                {
                    return true;
                }
                foreach (MeasureFolder folder in mode.AvailableFolders)
                {
                    //folder param
                    if (folder.Params.Any(param => param.IsValueDirty))
                    {
                        return true;
                    }
                    //IM param
                    if (folder.AvailableItemMetas.Any(itemMeta => itemMeta.IsValueDirty))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The SelectionItem values "SaveAndExit", "ExitWithoutSave" and "Back" must match the
        /// strings Submit compares against. The choices are laid out in one column of three rows.
        /// </summary>
        private SelectionItem ShowExitMessageBox()
        {
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();

            IList<SelectionItem> choices = new List<SelectionItem>()
                                               {
                                                   new SelectionItem("SaveAndExit"){Description = "SaveExit"},
                                                    new SelectionItem("ExitWithoutSave"){ Description="ExitWithoutSave"},
                                                    new SelectionItem("Back")
                                                    {
                                                        Description="Back"
                                                    }

                                               };
            var references = new ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = 3 };
            references.UpdateItems(choices.ToArray());
            // The result goes straight back to Submit, which treats null as no choice.
            var selectedItem = messageBoxService.ShowMultiChoiceMessageBox("Question", "SettingChanged", references, false);
            return selectedItem;
        }
    }
}
