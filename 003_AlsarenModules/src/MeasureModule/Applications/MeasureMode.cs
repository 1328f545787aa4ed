namespace Alsaren.Modules.MeasureModule.Applications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Modules.MeasureModule.ItemMetas;
    using Alsaren.Modules.MeasureModule.Items;

    /// <summary>
    /// Measure Mode model.
    /// </summary>
    public class MeasureMode : INamedObject<string>
    {
        /// <summary>
        /// Available folders list.
        /// </summary>
        private readonly NamedList<MeasureFolder> _availableFolders;

        /// <summary>
        /// Working folders list.
        /// </summary>
        private readonly NamedList<MeasureFolder> _workingFolders;

        /// <summary>
        /// Parameters list.
        /// </summary>
        private readonly NamedList<MeasureParam> _params;

        /// <summary>
        /// Default folder.
        /// </summary>
        private MeasureFolder _defaultFolder;

        /// <summary>
        /// Whether mode has been initialized.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Current focused folder.
        /// </summary>
        private MeasureFolder _currentFolder;

        /// <summary>
        /// Fires when the folder list changes.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<MeasureFolder>> AvailableFoldersChanged;

        /// <summary>
        /// Fires when the folder list changes.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<MeasureFolder>> WorkingFoldersChanged;

        /// <summary>
        /// Fires when the default folder has changed.
        /// </summary>
        public event EventHandler DefaultFolderChanged;

        /// <summary>
        /// Fires when the current folder has changed.
        /// </summary>
        public event EventHandler CurrentFolderChanged;

        /// <summary>
        /// Fires when the associate mode has changed.
        /// </summary>
        public event EventHandler AssociateModeChanged;

        /// <summary>
        /// Gets measure mode name.
        /// </summary>
        string INamedObject<string>.Name => this.ModeType;

        /// <summary>
        /// Gets measure mode type.
        /// </summary>
        public string ModeType { get; private set; }

        /// <summary>
        /// Gets the measure application.
        /// </summary>
        public MeasureApplication Application { get; private set; }

        /// <summary>
        /// Gets the scan mode name which the mode associated.
        /// </summary>
        public string ModeName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the mode is working.
        /// </summary>
        public bool IsWorking => !string.IsNullOrEmpty(this.ModeName);

        /// <summary>
        /// Gets setting range.
        /// </summary>
        public DefinitionPriorityEnum Priority { get; private set; }

        /// <summary>
        /// Gets the available folders.
        /// </summary>
        public INamedList<MeasureFolder> AvailableFolders => this._availableFolders;

        /// <summary>
        /// Gets the working folders.
        /// </summary>
        public INamedList<MeasureFolder> WorkingFolders => this._workingFolders;

        /// <summary>
        /// Gets or sets the default folder.
        /// </summary>
        public MeasureFolder DefaultFolder
        {
            get => this._defaultFolder;

            set
            {
                // A folder outside the working list is ignored rather than raising, so the default
                // is always either null or a working folder.
                if (this._defaultFolder != value && (this._workingFolders.Contains(value) || (value == null && !this._workingFolders.Any())))
                {
                    this._defaultFolder = value;
                    this.OnDefaultFolderChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current focused folder.
        /// </summary>
        public MeasureFolder CurrentFolder
        {
            get => this._currentFolder;

            set
            {
                if (this._currentFolder != value)
                {
                    // Null is accepted so callers can clear focus, as Reload does before
                    // rebuilding the working list; any other folder must already be working.
                    if (this.WorkingFolders.Contains(value) || value == null)
                    {
                        MeasureServiceImpl measureService = ServiceManager.Instance.GetService<IMeasureService>() as MeasureServiceImpl;

                        // The outgoing item is deactivated before the field changes, so the old
                        // folder's item never stays active alongside the new one.
                        if (this._currentFolder != null && this._currentFolder.CurrentItem != null)
                        {
                            // Deactivate the current item unless it needs to be retained.
                            if (measureService == null || !measureService.NeedRetain(this._currentFolder.CurrentItem))
                            {
                                this._currentFolder.CurrentItem.OnDeActivate();
                            }
                        }

                        this._currentFolder = value;

                        if (this._currentFolder != null)
                        {
                            // The folder is initialized before its current item is read, since the
                            // item may not be set until the folder has initialized.
                            this._currentFolder.Initialize();

                            if (this._currentFolder.CurrentItem != null)
                            {
                                // An item the measure service asks to retain is neither activated
                                // nor reinitialized, matching the skip on deactivation above.
                                if (measureService == null || !measureService.NeedRetain(this._currentFolder.CurrentItem))
                                {
                                    this._currentFolder.CurrentItem.OnActivate();
                                    ((IMeasureItem)this._currentFolder.CurrentItem).Initialize(null);
                                }
                            }
                        }

                        // The event fires after activation, including when focus is cleared to
                        // null.
                        this.OnCurrentFolderChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameters from configuration file.
        /// </summary>
        internal INamedList<MeasureParam> Params => this._params;

        /// <summary>
        /// Gets the default folder parameter.
        /// </summary>
        private MeasureParam DefaultFolderParam => this.Params[MeasureParam.DefaultFolderKey];

        /// <summary>
        /// Gets the working folders parameter.
        /// </summary>
        private MeasureParam WorkingFoldersParam => this.Params[MeasureParam.WorkingFoldersKey];

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasureMode" /> class.
        /// </summary>
        /// <param name="modeType">The Mode Type.</param>
        /// <param name="application">The measure application.</param>
        /// <param name="priority">The Priority.</param>
        public MeasureMode(string modeType, MeasureApplication application, DefinitionPriorityEnum priority)
        {
            this.ModeType = modeType;
            this.Application = application;
            this.Priority = priority;
            this._availableFolders = new NamedList<MeasureFolder>(this.OnAvailableFoldersChanged);
            this._workingFolders = new NamedList<MeasureFolder>(this.OnWorkingFoldersChanged);
            this._params = new NamedList<MeasureParam>
            {
                new MeasureParam(MeasureParam.WorkingFoldersKey, string.Empty, priority),
                new MeasureParam(MeasureParam.DefaultFolderKey, string.Empty, priority)
            };
        }

        /// <summary>
        /// Reloads working folder and default folder.
        /// </summary>
        /// <returns>Whether update or not.</returns>
        public bool Reload()
        {
            bool isUpdated = false;

            foreach (MeasureFolder folder in this.AvailableFolders)
            {
                // Every folder is reloaded even after one reports a change, so no folder misses
                // its reload.
                if (folder.Reload())
                {
                    isUpdated = true;
                }
            }

            if (this.DefaultFolderParam != null &&
                this.DefaultFolderParam.IsValueDirty &&
                !string.IsNullOrEmpty(this.DefaultFolderParam.Value))
            {
                // TryGetItem is used, so a default name that is not a working folder fails the
                // setter's check and the old default is kept.
                this.DefaultFolder = this._workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                if (this.CurrentFolder == null)
                {
                    this.CurrentFolder = this.DefaultFolder;
                }

                isUpdated = true;
            }

            if (this.WorkingFoldersParam != null &&
                this.WorkingFoldersParam.IsValueDirty &&
                !string.IsNullOrEmpty(this.WorkingFoldersParam.Value))
            {
                // The focused folder's name is kept so focus can be restored on the same folder
                // after the list is rebuilt.
                string currentName = this._currentFolder != null ? this._currentFolder.Name : string.Empty;
                // Focus is cleared first so its item is deactivated before the folder it belongs
                // to may leave the working list.
                this.CurrentFolder = null;
                this._workingFolders.Clear();
                // Change notifications are held while the list is refilled, so listeners and the
                // default-folder repair see one change rather than one per folder.
                using (this._workingFolders.LockOnCollectionChanged())
                {
                    // The value is a semicolon separated list of names; names with no matching
                    // available folder, including empty ones from a trailing separator, are
                    // skipped. Duplicates are passed to Add unchanged.
                    List<string> folderNames = this.WorkingFoldersParam.Value.Split(';').ToList();
                    foreach (string folderName in folderNames)
                    {
                        MeasureFolder folder;
                        if ((folder = this._availableFolders.TryGetItem(folderName)) != null)
                        {
                            this._workingFolders.Add(folder);
                        }
                    }
                }

                MeasureFolder newCurrentFolder = this._workingFolders.TryGetItem(currentName);
                if (newCurrentFolder != null)
                {
                    this.CurrentFolder = newCurrentFolder;
                }

                // The default is read again because the rebuild may have removed the old default
                // or added the configured one.
                this.DefaultFolder = this._workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                if (this.CurrentFolder == null)
                {
                    this.CurrentFolder = this.DefaultFolder;
                }

                isUpdated = true;
            }

            return isUpdated;
        }

        /// <summary>
        /// Associate scan mode's name.
        /// </summary>
        /// <param name="scanMode">The scan mode.</param>
        internal void AssosiateScanMode(IMode scanMode)
        {
            // A null scan mode clears ModeName, which makes IsWorking false.
            this.ModeName = scanMode == null ? string.Empty : scanMode.Meta.DisplayName;
            this.Initialize();
            // Associating always refocuses on the default folder, dropping whatever folder had
            // focus.
            this.CurrentFolder = this.DefaultFolder;
            this.OnAssociateModeChanged();
        }

        /// <summary>
        /// Initializes measure mode.
        /// </summary>
        internal void Initialize()
        {
            // This runs once per instance; later changes to the working list come only through
            // Reload.
            if (!this._isInitialized)
            {
                // Unlike Reload, this does not check for an empty value, so an empty parameter
                // produces an empty working list.
                string[] folderNames = this.WorkingFoldersParam.Value.Split(';');
                using (this._workingFolders.LockOnCollectionChanged())
                {
                    this._workingFolders.Clear();
                    foreach (string folderName in folderNames)
                    {
                        MeasureFolder folder;
                        if ((folder = this._availableFolders.TryGetItem(folderName)) != null)
                        {
                            this._workingFolders.Add(folder);
                        }
                    }
                }

                this.DefaultFolder = this._workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                this._isInitialized = true;
            }
        }

        /// <summary>
        /// Adds folder to the mode.
        /// </summary>
        /// <param name="folder">The folder to add.</param>
        public void AddFolder(MeasureFolder folder)
        {
            this._availableFolders.Add(folder);
        }

        /// <summary>
        /// Removes folder to the mode.
        /// </summary>
        /// <param name="folder">The folder to remove.</param>
        public void RemoveFolder(MeasureFolder folder)
        {
            this._availableFolders.Remove(folder);
        }

        /// <summary>
        /// Handles <see cref="AvailableFolders"/> changed event.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments.</param>
        private void OnAvailableFoldersChanged(object sender, CollectionChangedArgs<MeasureFolder> e)
        {
            // Notifications on the working list are held while removed folders are dropped from
            // it, so a working folder never outlives its available entry.
            using (this._workingFolders.LockOnCollectionChanged())
            {
                // Synchronize working folders with available folders
                foreach (MeasureFolder removedItem in e.RemovedItems)
                {
                    if (this._workingFolders.Contains(removedItem))
                    {
                        this._workingFolders.Remove(removedItem);
                    }
                }

                EventHandler<CollectionChangedArgs<MeasureFolder>> handler = this.AvailableFoldersChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Handles <see cref="WorkingFolders"/> changed event.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments.</param>
        private void OnWorkingFoldersChanged(object sender, CollectionChangedArgs<MeasureFolder> e)
        {
            EventHandler<CollectionChangedArgs<MeasureFolder>> handler = this.WorkingFoldersChanged;
            if (handler != null)
            {
                handler(this, e);
            }

            // If the default left the working list, the configured default value is tried first,
            // then the first working folder; the result is null when the list is empty.
            if (!this._workingFolders.Contains(this.DefaultFolder))
            {
                this.DefaultFolder = this._workingFolders.TryGetItem(this.DefaultFolderParam.DefaultValue) ?? this._workingFolders.FirstOrDefault();
            }

            // Focus is moved only when a focused folder was removed; if nothing had focus, it
            // stays unfocused.
            if (this.CurrentFolder != null && !this._workingFolders.Contains(this.CurrentFolder))
            {
                this.CurrentFolder = this.DefaultFolder;
            }
        }

        /// <summary>
        /// Raises <see cref="DefaultFolderChanged"/> event.
        /// </summary>
        private void OnDefaultFolderChanged()
        {
            EventHandler handler = this.DefaultFolderChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises <see cref="CurrentFolderChanged"/> event.
        /// </summary>
        private void OnCurrentFolderChanged()
        {
            EventHandler handler = this.CurrentFolderChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises <see cref="AssociateModeChanged"/> event.
        /// </summary>
        private void OnAssociateModeChanged()
        {
            EventHandler handler = this.AssociateModeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Locks <see cref="OnAvailableFoldersChanged"/> handler.
        /// </summary>
        /// <returns>Disposable refrence</returns>
        public IDisposable LockOnAvailableFoldersChanging()
        {
            // Disposing the returned object releases the lock. While it is held, removals are not
            // mirrored into the working folders.
            return this._availableFolders.LockOnCollectionChanged();
        }

        /// <summary>
        /// Register or unregister all folder's libraries.
        /// </summary>
        /// <param name="isRegister">Should register the libraries.</param>
        internal void Register(bool isRegister)
        {
            foreach (MeasureFolder folder in this.AvailableFolders)
            {
                // Both registering and unregistering cover the available folders, not only the
                // working ones.
                folder.Register(isRegister);
            }
        }
    }
}
