/*
 * Holds the folder configuration of one measure mode: every available folder, the ordered subset
 * marked as working, a default folder and the currently selected folder. Initialize reads the
 * saved working-folder list and default-folder name from the mode's parameters once, at
 * construction. Later changes made through AddWorkingFolder, RemoveWorkingFolder, MoveItem or the
 * DefaultFolder setter are written back into those same parameter objects. Collection events come
 * from the two NamedList callbacks, while default, selection and move events are raised directly
 * by the setters and MoveItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Config
{
    /// <summary>
    /// 测量模式配置
    /// </summary>
    public class ConfigMode : INamedObject<string>
    {
        // fields
        #region Private Fields

        private ConfigFolder _defaultFolder;
        /// <summary>
        /// All available folders: after construction the working ones come first in saved order,
        /// then the rest in the mode's order.
        /// </summary>
        private readonly NamedList<ConfigFolder> _folders;
        /// <summary>
        /// Ordered working folders; this order is what gets saved to the working-folders parameter
        /// as semicolon-separated names.
        /// </summary>
        private readonly NamedList<ConfigFolder> _workingFolders;
        private readonly MeasureMode _measureMode;
        /// <summary>
        /// Parameter objects kept from Initialize so later changes can write back into them; either
        /// may be null when the mode has no such parameter, and then nothing is saved for it.
        /// </summary>
        private MeasureParam _defaultFolderParam;
        private MeasureParam _workingFoldersParam;
        private ConfigFolder _selectedFolder;

        #endregion Private Fields

        // events
        #region Public Events

        public event EventHandler<CollectionChangedArgs<ConfigFolder>> FoldersChanged;

        public event EventHandler<CollectionChangedArgs<ConfigFolder>> WorkingFoldersChanged;

        public event EventHandler DefaultFolderChanged;

        /// <summary>
        /// 当前选择的测量层发送改变后发生
        /// </summary>
        public event EventHandler SelectedFolderChanged;

        /// <summary>
        /// 工作测量层顺序发送变化后发生
        /// </summary>
        public event EventHandler<ItemIndexChangedEventArgs> ItemMoved;

        #endregion Public Events

        // properties
        #region Public Properties

        /// <summary>默认测量层
        /// 
        /// </summary>
        public ConfigFolder DefaultFolder
        {
            get => _defaultFolder;
            set
            {
                // Reference comparison: assigning the same instance raises no event and writes
                // nothing.
                if (!ReferenceEquals(_defaultFolder, value))
                {
                    _defaultFolder = value;
                    // Assigning null still changes the folder and raises the event, but leaves the
                    // saved default name as it was.
                    if (_defaultFolderParam != null && value != null)
                        _defaultFolderParam.Value = value.Name;
                    DefaultFolderChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ConfigFolder SelectedFolder
        {
            get => _selectedFolder;
            set
            {
                if (!ReferenceEquals(_selectedFolder, value))
                {
                    _selectedFolder = value;
                    RaiseSelectedFolderChanged();
                }
            }
        }

        /// <summary>
        /// 可用测量层的集合
        /// </summary>
        public INamedList<ConfigFolder> Folders => _folders;

        /// <summary>
        /// 工作测量层
        /// </summary>
        public INamedList<ConfigFolder> WorkingFolders => _workingFolders;
        /// <summary>
        /// Name of <see cref="ConfigMode"/>
        /// </summary>
        public string Name => _measureMode.ModeType;

        #endregion Public Properties

        // ctors
        #region Public Constructors

        public ConfigMode(MeasureMode measureMode)
        {
            if (measureMode == null) throw new ArgumentNullException();
            _measureMode = measureMode;
            // Each list forwards its changes through these callbacks to FoldersChanged and
            // WorkingFoldersChanged.
            _folders = new NamedList<ConfigFolder>(OnFolderCollectionChanged);
            _workingFolders = new NamedList<ConfigFolder>(OnWorkingFolderCollectionChanged);
            Initialize();
        }
        #endregion Public Constructors

        #region Private Method
        /// <summary>
        /// 初始化参数
        /// </summary>
        private void Initialize()
        {
            IList<ConfigFolder> workingList = new List<ConfigFolder>();
            IList<ConfigFolder> folderList = new List<ConfigFolder>();
            IList<string> measureParams = new List<string>();
            _workingFoldersParam = _measureMode.Params.TryGetItem(MeasureParam.WorkingFoldersKey);
            // Without a saved working-folder list, measureParams stays empty and every folder goes
            // to the non-working list.
            if (_workingFoldersParam != null && !string.IsNullOrEmpty(_workingFoldersParam.Value))
            {
                measureParams = _workingFoldersParam.Value.Split(';');
            }

            foreach (MeasureFolder sFolder in _measureMode.AvailableFolders)
            {
                ConfigFolder configFolder = new ConfigFolder(sFolder);
                // Membership uses an exact, case-sensitive match against the saved names.
                if (measureParams.Contains(configFolder.Name))
                {
                    workingList.Add(configFolder);
                }
                else
                {
                    folderList.Add(configFolder);
                }
            }

            IList<ConfigFolder> configFolderList = new List<ConfigFolder>();
            // Working folders follow the order of the saved string, not the mode's folder order,
            // and saved names that match no available folder are dropped. Example: saved "B;A"
            // with available A, B, C gives working B, A and folders B, A, C.
            foreach (string workingFolder in measureParams)
            {
                ConfigFolder configFolder = workingList.FirstOrDefault(x => x.Name == workingFolder);
                if (configFolder != null)
                    configFolderList.Add(configFolder);
            }

            _workingFolders.AddRange(configFolderList);
            _folders.AddRange(configFolderList);
            _folders.AddRange(folderList);

            _defaultFolderParam = _measureMode.Params.TryGetItem(MeasureParam.DefaultFolderKey);
            if (_defaultFolderParam != null && !string.IsNullOrEmpty(_defaultFolderParam.Value))
            {
                // The default is looked up among all folders, so it need not be a working folder;
                // an unknown name leaves it null.
                _defaultFolder = Folders.TryGetItem(_defaultFolderParam.Value);
            }

            var currentConfigFolder = (ConfigFolder)null;
            if (_measureMode.CurrentFolder != null)
            {
                currentConfigFolder = _workingFolders.FirstOrDefault(x => x.Name == _measureMode.CurrentFolder.Name);
            }
            // Selection prefers the working folder named like the mode's current folder and falls
            // back to the default. Fields are assigned directly here, so DefaultFolderChanged and
            // SelectedFolderChanged are not raised during construction.
            _selectedFolder = currentConfigFolder ?? _defaultFolder;
        }

        /// <summary>
        /// 更新工作测量层的顺序
        /// </summary>
        private void UpdateWorkingFoldersSequence()
        {
            // Example: working folders B, A give "B;A"; an empty list gives an empty string.
            string sequenceString = _workingFolders.Aggregate(string.Empty, (current, folder) => current + folder.Name + ";");
            sequenceString = sequenceString.TrimEnd(';');
            // The parameter is written only when the text actually differs from what is stored.
            if (_workingFoldersParam != null && sequenceString != _workingFoldersParam.Value)
            {
                _workingFoldersParam.Value = sequenceString;
            }
        }

        #endregion Private Method

        #region Public Method

        /// <summary>
        /// 添加一个工作测量层
        /// </summary>
        /// <param name="folderId">测量层的Id</param>
        public void AddWorkingFolder(string folderId)
        {
            // Only folders already present in Folders can become working; the folder is appended
            // at the end, and a name that is already working is ignored.
            ConfigFolder folder = _folders.TryGetItem(folderId);
            if (folder != null && !_workingFolders.ContainsKey(folderId))
            {
                _workingFolders.Add(folder);
                UpdateWorkingFoldersSequence();
            }
        }

        /// <summary>
        /// 移除工作测量层
        /// </summary>
        /// <param name="folderId">测量层的Id</param>
        public void RemoveWorkingFolder(string folderId)
        {
            ConfigFolder folder = _workingFolders.TryGetItem(folderId);
            if (folder != null)
            {
                _workingFolders.Remove(folder);
                UpdateWorkingFoldersSequence();
                // If the removed folder was the default, the first remaining working folder
                // becomes default, or null when none remain.
                if (ReferenceEquals(_defaultFolder, folder))
                {
                    DefaultFolder = _workingFolders.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// 移动工作测量层
        /// </summary>
        /// <param name="oldIndex">测量层原始Index</param>
        /// <param name="newIndex">测量层新的Index</param>
        public void MoveItem(int oldIndex, int newIndex)
        {
            // Indices past the end are clamped to the last position, so MoveItem(5, 0) on three
            // folders moves the last folder to the front.
            if (newIndex >= this._workingFolders.Count) newIndex = this._workingFolders.Count - 1;
            if (oldIndex >= this._workingFolders.Count) oldIndex = this._workingFolders.Count - 1;

            if (_workingFolders.Count > 0 && _workingFolders.Count > oldIndex && _workingFolders.Count > newIndex)
            {
                // The working list is rebuilt from a reordered copy, so it goes through a full
                // clear and re-add instead of a single move.
                List<ConfigFolder> list = this._workingFolders.ToList();

                ConfigFolder item = list[oldIndex];
                if (item == null) return;
                list.Remove(item);
                list.Insert(newIndex, item);

                _workingFolders.Clear();
                _workingFolders.AddRange(list);

                // ItemMoved carries the clamped indices and fires before the default and the saved
                // order are updated.
                this.ItemMoved?.Invoke(this, new ItemIndexChangedEventArgs(item.Name, oldIndex, newIndex));

                if (_workingFolders.Count > 0)
                {
                    // Any move that touches position 0 makes the new first folder the default.
                    // Example: A, B, C with MoveItem(2, 0) becomes C, A, B, and C becomes default.
                    if (newIndex == 0 || oldIndex == 0)
                    {
                        var firstFolder = _workingFolders.FirstOrDefault();
                        if (firstFolder != null)
                        {
                            DefaultFolder = firstFolder;
                        }
                    }
                }

                UpdateWorkingFoldersSequence();
                // SelectedFolderChanged is raised again although the selected instance is
                // unchanged, but only when something is selected.
                if (_selectedFolder != null)
                    RaiseSelectedFolderChanged();
            }
        }

        private void OnFolderCollectionChanged(object sender, CollectionChangedArgs<ConfigFolder> e)
        {
            this.FoldersChanged?.Invoke(this, e);
        }

        private void OnWorkingFolderCollectionChanged(object sender, CollectionChangedArgs<ConfigFolder> e)
        {
            this.WorkingFoldersChanged?.Invoke(this, e);
        }

        private void RaiseSelectedFolderChanged()
        {
            this.SelectedFolderChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Public Method
    }

    /// <summary>
    /// Event data for MoveItem: the moved folder's name with its old and new positions.
    /// </summary>
    public class ItemIndexChangedEventArgs : EventArgs
    {
        public string Name { get; private set; }

        public int OldeIndex { get; private set; }

        public int NewIndex { get; private set; }

        public ItemIndexChangedEventArgs(string name, int oldIndex, int newIndex)
        {
            Name = name;
            OldeIndex = oldIndex;
            NewIndex = newIndex;
        }
    }

}
