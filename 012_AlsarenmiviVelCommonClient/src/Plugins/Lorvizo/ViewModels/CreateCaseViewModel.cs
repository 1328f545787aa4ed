/*
 * Backs a modal page for creating a remote-diagnosis case. The user enters a patient id and name,
 * collects images or videos, and submits them for upload. The image list starts with a placeholder
 * select-box item, and AddImageData inserts each new image just ahead of it. Choosing the
 * placeholder opens a video-type page, and the type chosen there is stamped on each image added
 * afterwards. On submit, the inputs are validated, the suggested patient id is recorded under the
 * CreateNewCasePatientId setting, and the non-placeholder images go to ICreateNewCaseManager. The
 * completion event then clears the busy state and closes the page on success.
 */
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using System;
using System.Linq;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class CreateCaseViewModel : ModalPageViewModel, ICreateCaseViewModel
    {
        /// <summary>
        /// These managers are looked up from AppManager.Instance in the constructor, so that
        /// registry must be filled before this view model is created.
        /// </summary>
        readonly IUIManager _uIManager;
        readonly ISystemManager _systemManager;
        readonly ICreateNewCaseManager _createNewCaseManager;
        readonly IPlatformManager _platformManager;

        string _patientId;
        public string PatientId
        {
            get => _patientId;
            set
            {
                if (_patientId != value)
                {
                    _patientId = value;
                    OnPropertyChanged(() => PatientId);
                }
            }
        }

        string _patientName;
        public string PatientName
        {
            get => _patientName;
            set
            {
                if (_patientName != value)
                {
                    _patientName = value;
                    OnPropertyChanged(() => PatientName);
                }
            }
        }

        /// <summary>
        /// Holds the select-box placeholder plus every added image, so a Count below 2 at submit
        /// means no real image was added.
        /// </summary>
        public ObservableCollection<CreateRemoteDiagnosticImage> CreateRemoteDiagnosticImages { get; }
        /// <summary>
        /// The type stamped on new images. It starts as Breast and is replaced by each choice made
        /// on the video-type page. Because a new object is assigned, images added earlier keep the
        /// type that was in force when they were added.
        /// </summary>
        public CasetypeOption AIType = new CasetypeOption()
        {
            Name=TranslateHelper.Translate("Breast"),
            AiType = "Breast",
        };

        public CreateCaseViewModel()
        {
            // The placeholder carries IsSelectBox so that submit can filter it out, and it is the
            // only item wired to open the video-type page.
            CreateRemoteDiagnosticImages = new ObservableCollection<CreateRemoteDiagnosticImage>();
            var model = new CreateRemoteDiagnosticImage()
            {
                IsSelectBox = true
            };
            model.OnSelectImageEventHandler += OnOnSelectImageEventHandler;
            CreateRemoteDiagnosticImages.Add(model);
            _uIManager = AppManager.Instance.GetManager<IUIManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _createNewCaseManager = AppManager.Instance.GetManager<ICreateNewCaseManager>();
            _platformManager= AppManager.Instance.GetManager<IPlatformManager>();
            // Unsubscribed in OnClosedRequest, which the close command runs through as well.
            _createNewCaseManager.OnUpLoadCompleted += OnUpLoadCompleted;
            // This must run after _systemManager is assigned, because GetPatientId reads the
            // stored setting through it.
            PatientId=GetPatientId();
        }

        private void OnUpLoadCompleted(object sender, bool e)
        {
            // The busy flag, the message box and the close all run on the main dispatcher. IsBusy
            // is cleared in both outcomes, but only success closes the page, so after a failure
            // the user can submit again.
            _platformManager.MainDispatcher.Invoke(() => { 
                IsBusy = false;
                if (e)
                {
                    _uIManager.ShowMessageBox("Prompt", "TheCaseHasBeenUploaded", MessageBoxButtonEnum.OK);
                    OnClosedRequest();
                }
                else
                {
                    _uIManager.ShowMessageBox("Prompt", "TheCaseHasBeenUploadfial", MessageBoxButtonEnum.OK);
                }
            });
        }

        /// <summary>
        /// Each click builds a fresh SelectVideoTypeViewModel and shows it. The reference is kept
        /// in a field so that OnSelectVieoType can unsubscribe from it later.
        /// </summary>
        private void OnOnSelectImageEventHandler(object? sender, EventArgs e)
        {
            SelectVideoTypeViewModel = new SelectVideoTypeViewModel();;
            SelectVideoTypeViewModel.OnSelectVieoType += OnSelectVieoType;
            _uIManager.ShowPage<ISelectVideoTypeViewModel>(SelectVideoTypeViewModel);
        }

        /// <summary>
        /// A null choice is ignored. Otherwise the choice becomes AIType before
        /// OnSelectImageEventHandler fires, so an image that a subscriber then adds through
        /// AddImageData gets the new type. After that, the page's handler is detached and the
        /// reference dropped.
        /// </summary>
        private void OnSelectVieoType(object? sender, CasetypeOption e)
        {
            if (e is null) return;
            AIType = e;
            OnSelectImageEventHandler?.Invoke(this,EventArgs.Empty);
            SelectVideoTypeViewModel.OnSelectVieoType -= OnSelectVieoType;
            SelectVideoTypeViewModel = null;
        }

        public event EventHandler? OnSelectImageEventHandler;

        SelectVideoTypeViewModel SelectVideoTypeViewModel;

        /// <summary>
        /// Null data shows DocumentError on the main dispatcher and adds nothing. Otherwise the
        /// item is inserted at Count-1, just ahead of the placeholder; for example, with only the
        /// placeholder present (Count 1) it goes to index 0.
        /// </summary>
        public void AddImageData(object data,bool isVideo,string id)
        {
            if (data == null)
            {
                _platformManager.MainDispatcher.Invoke(() => {
                    _uIManager.ShowMessageBox("Prompt", "DocumentError", MessageBoxButtonEnum.OK);
                });
                return;
            }
            var model = new CreateRemoteDiagnosticImage()
            {
                Id = id,
                 AiType= AIType,
                ImageData= data,
                IsVideo= isVideo
            };
            // Only real images get a remove handler; the placeholder has none.
            model.OnRemoveImageEventHandler += OnRemoveImageEventHandler;
            CreateRemoteDiagnosticImages.Insert(CreateRemoteDiagnosticImages.Count-1, model);
        }

        private void OnRemoveImageEventHandler(object? sender, string e)
        {
            // Removes only the first item whose Id matches; an unknown Id leaves the list
            // unchanged.
            var remove=CreateRemoteDiagnosticImages.FirstOrDefault(f => f.Id==e);
            if (remove != null) 
            {
                CreateRemoteDiagnosticImages.Remove(remove);
            }
        }

        /// <summary>
        /// Suggests the next id as today's yyyyMMdd followed by a three-digit sequence, stepping
        /// past the value stored under CreateNewCasePatientId. For example, if the stored value is
        /// today's prefix plus 004, candidates 001 to 004 are not above it, so the prefix plus 005
        /// is returned. A stored value from an earlier day is below prefix plus 001, so 001 is
        /// returned at once. A stored value that is not a number makes Convert.ToInt64 throw.
        /// </summary>
        private string GetPatientId()
        {
            //读取设置中保存的数值
            string? maxPatientId = _systemManager.GetParameter<StringParameter>("CreateNewCasePatientId")?.Value;
            int index = 1;
            string newPatientId = SpliceString(index);
            //如果本地存储的PatientId不为空，将其转换为Long类型的数值，再将当前日期拼接而成的PatientId转换为Long类型的数值
            long localPatientId = Convert.ToInt64(string.IsNullOrEmpty(maxPatientId) ? "0" : maxPatientId);
            long newPatientIdNum = Convert.ToInt64(newPatientId);
            //大于或等于我们就将其在基础上加1（序号+1），再拼接成新的PatientId
            while (localPatientId >= newPatientIdNum)
            {
                //如果拼接的PatientId大于一天内的总和，那么将其序号重置为1
                if (newPatientIdNum >= Convert.ToInt64(SpliceString(999)))
                {
                    // If the candidate has reached suffix 999 and the stored value is still not
                    // below it, the result falls back to suffix 001 rather than growing to four
                    // digits.
                    newPatientId = SpliceString(1);
                    break;
                }
                else
                {
                    index = index + 1;
                    newPatientId = SpliceString(index);
                    newPatientIdNum = Convert.ToInt64(newPatientId);
                }
            }
            return newPatientId;
        }

        private string SpliceString(int index)
        {
            // D3 pads to at least three digits: 7 gives 007 and 999 gives 999. The eight date
            // digits plus the suffix fit easily in a long.
            string indexStr = string.Format("{0:D3}", index);
            return DateTime.Now.ToString("yyyyMMdd") + indexStr;
        }

        /// <summary>
        /// The checks run in order: id, name, image count, then a Yes/No confirmation. The first
        /// failure shows its message and stops the submit.
        /// </summary>
        protected override void OnExecuteSubmitCommand(object o)
        {
            if (string.IsNullOrEmpty(PatientId))
            {
                _uIManager.ShowMessageBox("Prompt", "IdCannotBeEmpty", MessageBoxButtonEnum.OK);
                return;
            }
            if (string.IsNullOrEmpty(PatientName))
            {
                _uIManager.ShowMessageBox("Prompt", "NameannotBeEmpty", MessageBoxButtonEnum.OK);
                return;
            }
            if (CreateRemoteDiagnosticImages.Count<2)
            {
                _uIManager.ShowMessageBox("Prompt", "NoImageSelected", MessageBoxButtonEnum.OK);
                return;
            }
            if (_uIManager.ShowMessageBox("Prompt", "ConfirmSubmit", MessageBoxButtonEnum.YesNo)!= MessageBoxResult.Yes)
            {
                return;
            }

            // If the setting is absent, it is created and registered. It only gets a new value
            // when the trimmed id equals the id GetPatientId suggests now, meaning the user kept
            // the suggestion; a hand-typed id leaves the stored counter unchanged.
            var patientIdItem = _systemManager.GetParameter<StringParameter>("CreateNewCasePatientId");
            if (patientIdItem == null)
            {
                patientIdItem = new StringParameter() { Name = "CreateNewCasePatientId" };
                _systemManager.AddServerItemParameter(patientIdItem);
            }
            if (PatientId?.Trim() == GetPatientId())
            {
                patientIdItem.Value = PatientId;
            }
            // Settings are saved before the upload starts, and IsBusy stays true until the
            // completion handler clears it.
            _systemManager.SaveUserSetting();
            IsBusy = true;
            // The placeholder is filtered out, and each image is flattened into a
            // SelfBuiltCaseInfo that carries the type's AiType string rather than the option
            // object.
            _createNewCaseManager.CreateCaseAndUploadImages(PatientId, PatientName, CreateRemoteDiagnosticImages.Where(f => !f.IsSelectBox).Select(f => { return new SelfBuiltCaseInfo() { Id = f.Id, AiType = f.AiType.AiType, ImageData = f.ImageData, IsVideo = f.IsVideo };}).ToList());
        }

        protected override void OnExecuteClose(object o)
        {
            base.OnExecuteClose(o);
        }

        protected override void OnClosedRequest()
        {
            // Detaching before the base close stops a closed page from showing messages for later
            // upload results.
            _createNewCaseManager.OnUpLoadCompleted -= OnUpLoadCompleted;
            base.OnClosedRequest();
        }

    }

    /// <summary>
    /// One tile in the case's image list: either the select-box placeholder or an added image or
    /// video. Its two commands only raise events, leaving the owning view model to open the type
    /// picker or to remove the item by Id.
    /// </summary>
    public class CreateRemoteDiagnosticImage
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public CasetypeOption AiType { get; set; }
        public object ImageData { get; set; }
        public bool IsVideo { get; set; }= false;
        public bool IsSelectBox { get; set; }= false;
        public ButtonCommand SelectImageCommand { get; }
        public ButtonCommand RemoveImageCommand { get; }

        public CreateRemoteDiagnosticImage()
        {
            SelectImageCommand = new ButtonCommand(OnSelectImage);
            RemoveImageCommand = new ButtonCommand(OnRemoveImage);
        }

        private void OnRemoveImage(object obj)
        {
            // Passes Id as the event argument, and the owner uses it to find the item to remove.
            OnRemoveImageEventHandler?.Invoke(this,Id); 
        }

        private void OnSelectImage(object obj)
        {
            OnSelectImageEventHandler?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler? OnSelectImageEventHandler;
        public event EventHandler<string>? OnRemoveImageEventHandler;
    }
}
