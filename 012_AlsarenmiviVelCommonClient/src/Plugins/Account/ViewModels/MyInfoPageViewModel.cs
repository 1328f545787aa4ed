/*
 * Backs the personal information page: it copies the current account detail into bindable fields,
 * lets the user edit nickname, hospital, department and a country, province and city choice, and
 * saves them through the account manager. Country, province and city form a cascade: setting a
 * country reloads the province or city list and picks its first entry, and setting a province
 * reloads its cities, so assignments must go through the setters for the lists to follow. The
 * stored region string is parsed on load and rebuilt on save, with IsForeign deciding its shape.
 * The avatar is kept current by the account manager's update event, which is unhooked on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    internal class MyInfoPageViewModel : BasePageViewModel, IMyInfoPageViewModel
    {
        readonly IAccountManager _accountManager;
        readonly IUIManager _uiManager;
        /// <summary>
        /// Taken once in the constructor; when it is null the page shows only the country list,
        /// save returns without doing anything and avatar change shows a Fail hint.
        /// </summary>
        readonly AccountDetail _accountDetail;
        private string _userName;
        private bool _isFullNameVisible;
        private string _fullName;
        private byte[] _avatar;
        private string _nickname;
        private string _selectedCountry;
        private string _selectedProvince;
        private string _selectedCity;
        private string _hospital;
        private string _department;
        private bool _isForeign;

        public string UserName
        {
            get => _userName;
            set
            {
                if (_userName == value)
                {
                    return;
                }

                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public bool IsFullNameVisible
        {
            get => _isFullNameVisible;
            set
            {
                if (_isFullNameVisible != value)
                {
                    _isFullNameVisible = value;
                    OnPropertyChanged(nameof(IsFullNameVisible));
                }
            }
        }

        public string FullName
        {
            get => _fullName;

            set
            {
                if (_fullName == value)
                {
                    return;
                }

                _fullName = value;
                OnPropertyChanged(nameof(FullName));
                // Keeps the visibility flag in step with the text: a null, empty or whitespace
                // full name hides it.
                IsFullNameVisible = !string.IsNullOrWhiteSpace(_fullName);
            }
        }

        public byte[] Avatar
        {
            get => _avatar;
            protected set
            {
                // Arrays compare by reference here, so a new array with identical bytes still
                // raises a change.
                if (_avatar == value)
                {
                    return;
                }

                _avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        public string NickName
        {
            get => _nickname;

            set
            {
                if (_nickname == value)
                {
                    return;
                }

                _nickname = value;
                OnPropertyChanged(nameof(NickName));
            }
        }
        public string SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                // Null or empty values are ignored, so a selection cannot be cleared through this
                // setter; a real change runs the cascade that refills the dependent list.
                if (_selectedCountry != value && !string.IsNullOrEmpty(value))
                {
                    _selectedCountry = value;
                    OnPropertyChanged(nameof(SelectedCountry));
                    OnSelectedcoutryChanged();
                }
            }
        }

        public bool IsAllInOneVersion => AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion;

        public string SelectedProvince
        {
            get => _selectedProvince;
            set
            {
                if (_selectedProvince != value && !string.IsNullOrEmpty(value))
                {
                    _selectedProvince = value;
                    OnPropertyChanged(nameof(SelectedProvince));
                    OnSelectedprovinceChanged();
                }
            }
        }

        public string SelectedCity
        {
            get => _selectedCity;
            set
            {
                if (_selectedCity != value && !string.IsNullOrEmpty(value))
                {
                    _selectedCity = value;
                    OnPropertyChanged(nameof(SelectedCity));
                }
            }
        }

        public string Hospital
        {
            get => _hospital;
            set
            {
                if (_hospital == value)
                {
                    return;
                }
                _hospital = value;
                OnPropertyChanged(nameof(Hospital));
            }
        }

        public string Department
        {
            get => _department;
            set
            {
                if (_department == value)
                {
                    return;
                }
                _department = value;
                OnPropertyChanged(nameof(Department));
            }
        }
        public bool IsForeign
        {
            get => _isForeign;
            set
            {
                if (_isForeign != value)
                {
                    _isForeign = value;
                    OnPropertyChanged(nameof(IsForeign));
                }
            }
        }

        public IList<string> Provinces { get; private set; }

        public IList<string> Cities { get; private set; }

        public IList<string> Countries { get; private set; }

        public ICommand OkCommand { get; }

        public ICommand ChangeAvatarCommand { get; }

        public MyInfoPageViewModel()
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();

            _accountDetail = _accountManager.CurrentAccountDetail;

            OkCommand = new RelayCommand(OnSave);
            ChangeAvatarCommand = new RelayCommand(OnChangeAvatar);

            Initialize();

        _accountManager.AccountDetailUpdated += OnAccountDetailUpdated;
        }

        /// <summary>
        /// Unhooks the handler added in the constructor so the account manager no longer calls into
        /// a disposed page.
        /// </summary>
        protected override void DoDispose()
        {
            _accountManager.AccountDetailUpdated -= OnAccountDetailUpdated;
            base.DoDispose();
        }

        private void Initialize()
        {
            // Countries must be filled before InitializeRegion, which checks membership in it and
            // whose country assignment drives the cascade; the empty Provinces and Cities lists
            // give the cascade lists to clear.
            Countries = RegionHelper.GetCountryNames().ToList();
            Provinces = new List<string>();
            Cities = new List<string>();

            if (_accountDetail == null)
            {
                return;
            }

            UserName = _accountDetail.Name;
            FullName = _accountDetail.FullName;
            SetUserAvatar(_accountDetail.SmallAvatar);
            NickName = _accountDetail.NickName;
            Hospital = _accountDetail.Hospital;
            Department = _accountDetail.Department;

            InitializeRegion(_accountDetail.Region);
        }

        private void InitializeRegion(string region)
        {
            if (!string.IsNullOrEmpty(region) && region.Contains("|"))
            {
                // Stored as country|province|city. A foreign region is saved with an empty middle
                // part, so "X||Y" splits into "X", "" and "Y" and still has three parts; "A|B" has
                // two and falls back to the first country.
                var regionInfo = region.Split(new[] { "|" }, StringSplitOptions.None);

                if (regionInfo.Length == 3)
                {
                    var countryName = RegionHelper.GetCountryName(regionInfo[0]);

                    // A country name not in the list leaves every selection unset.
                    if (Countries.Contains(countryName))
                    {
                        // This assignment first runs the cascade, which picks the first province
                        // and city; the lines below then overwrite those defaults, and if a lookup
                        // gives null or empty the setter ignores it and the default stays.
                        SelectedCountry = countryName;

                        if (_selectedCountry == "中国" || _selectedCountry == "China")
                        {
                            var provinceName = RegionHelper.GetChinaProvinceName(regionInfo[1]);
                            SelectedProvince = provinceName;

                            var cityName = RegionHelper.GetChinaCityName(regionInfo[1], regionInfo[2]);
                            SelectedCity = cityName;
                        }
                        else
                        {
                            var cityName = RegionHelper.GetOtherCountryCityName(regionInfo[0], regionInfo[2]);
                            SelectedCity = cityName;
                        }
                    }
                }
                else
                {
                    SelectedCountry = Countries.FirstOrDefault();
                }
            }
            else
            {
                SelectedCountry = Countries.FirstOrDefault();
            }
        }

        private void OnSelectedcoutryChanged()
        {
            if (!string.IsNullOrEmpty(_selectedCountry))
            {
                // Chinese regions use a province level while other countries go straight to a city
                // list; IsForeign records which case applies so OnSave builds the matching region
                // string.
                if (_selectedCountry == "中国" || _selectedCountry == "China")
                {
                    Provinces = RegionHelper.GetChinaProvinces().ToList();
                    OnPropertyChanged(() => Provinces);
                    // Setting the first province triggers OnSelectedprovinceChanged, which in turn
                    // loads that province's cities and selects the first of them.
                    SelectedProvince = Provinces.FirstOrDefault();
                    IsForeign = false;
                }
                else
                {
                    Cities = RegionHelper.GetOtherCountryCities(_selectedCountry).ToList();
                    OnPropertyChanged(() => Cities);
                    // Written straight to the field because the setter ignores empty values; no
                    // change notification is raised for it.
                    _selectedProvince = string.Empty;
                    SelectedCity = Cities.FirstOrDefault();
                    IsForeign = true;
                }
            }
            else
            {
                Provinces.Clear();
                Cities.Clear();
                SelectedCity = string.Empty;
                SelectedProvince = string.Empty;
            }
        }

        private void OnSelectedprovinceChanged()
        {
            if (!string.IsNullOrEmpty(_selectedProvince))
            {
                Cities = RegionHelper.GetChinaCities(_selectedProvince).ToList();
                OnPropertyChanged(() => Cities);
                SelectedCity = Cities.FirstOrDefault();
            }
            else
            {
                Cities.Clear();
                SelectedCity = string.Empty;
            }
        }

        private void SetUserAvatar(byte[] smallAvatar)
        {
            // Null or empty bytes fall back to the default avatar image, so Avatar is not left
            // empty when account data exists.
            if (smallAvatar == null || smallAvatar.Length == 0)
            {
                Avatar = LoadImageHelper.LoadDefaultUserAvatar();
                return;
            }

            Avatar = smallAvatar;
        }

        private async void OnSave()
        {
            try
            {
                if (_accountDetail == null)
                {
                    return;
                }

                string region;

                // Foreign: country key, empty province part, then city name, so key K and city C
                // give "K||C". Otherwise the three keys are joined as country|province|city.
                if (_isForeign)
                {
                    region = RegionHelper.GetCountryKey(_selectedCountry) + "||" +
                             RegionHelper.GetOtherCountryCityName(_selectedCountry, _selectedCity);
                }
                else
                {
                    region = RegionHelper.GetCountryKey(_selectedCountry) + "|" +
                             RegionHelper.GetChinaProvinceKey(_selectedProvince) + "|" +
                             RegionHelper.GetChinaCityKey(_selectedProvince, _selectedCity);
                }

                // Set before validation so the finally block, which clears it, also covers the
                // early returns below.
                IsBusy = true;

                if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
                {
                    // Limits apply only in the all-in-one version; a null value passes because a
                    // null length compared with 30 is false, while a 31-character hospital stops
                    // the save with a hint.
                    if (Hospital?.Length > 30)
                    {
                        _uiManager.ShowHintMessage("HospitalExceedMaxLength");
                        return;
                    }

                    if (Department?.Length > 30)
                    {
                        _uiManager.ShowHintMessage("DepartmentExceedMaxLength");
                        return;
                    }
                }

                // A true result closes the page through OnClosedRequest; false keeps it open with
                // a failure hint.
                var isSucceed = await _accountManager.ChangeAccountInfoAsync(NickName, region, Hospital, Department);

                if (isSucceed)
                {
                    _uiManager.ShowHintMessage("AlterUserInfoSueccess");
                    OnClosedRequest();
                }
                else
                {
                    _uiManager.ShowHintMessage("AlterUserInfoFail");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnChangeAvatar()
        {
            if (_accountDetail == null)
            {
                _uiManager.ShowHintMessage("Fail");
                return;
            }

            // Passes the image token and current small avatar to the avatar page; the returned
            // task's result is not used, and Avatar changes here only through
            // OnAccountDetailUpdated.
            await _uiManager.ShowPageAsync<IAlterAvatarPageViewModel>(
                new AlterAvatarPageViewMode(
                    _accountDetail.AvatarImageToken, 
                    _accountDetail.SmallAvatar));
        }

        private void OnAccountDetailUpdated(object sender, AccountDetailUpdatedArgs e)
        {
            // Only a SmallAvatar item updates the picture; other updated items are ignored by this
            // page.
            var  item = e.Items.FirstOrDefault(t => t.AccountItemType == AccountItemType.SmallAvatar);

            if (item != null)
            {
                Avatar = item.GetValue<byte[]>();
            }
        }
    }
}
