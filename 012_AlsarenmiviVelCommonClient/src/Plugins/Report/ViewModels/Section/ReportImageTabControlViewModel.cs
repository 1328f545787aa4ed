using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// The images a report can show, in tabs: the exam's images on the server, local images,
    /// obstetric graphs and worksheets.
    /// </summary>
    public class ReportImageTabControlViewModel : ModalPageViewModel, ISelectReportImagesPageViewModel
    {
        private int _selectedIndex;

        /// <summary>Creates the tabs for the report.</summary>
        public ReportImageTabControlViewModel(ReportData reportData)
        {
            ReportData = reportData;
            RemoteImages = new ReportRemoteImagesViewModel(reportData);
            LocalImages = new ReportImagesViewModel("LocalImages");
            OBGraphes = new ReportImagesViewModel("OBGraphes");
            Worksheets = new ReportImagesViewModel("Worksheets");
            TabItems = new ObservableCollection<TabItemViewModel> { RemoteImages, LocalImages, OBGraphes, Worksheets };
        }

        /// <summary>The report's data.</summary>
        public ReportData ReportData { get; }

        /// <summary>The exam's images on the server.</summary>
        public ReportRemoteImagesViewModel RemoteImages { get; }

        /// <summary>The local images.</summary>
        public ReportImagesViewModel LocalImages { get; }

        /// <summary>The obstetric graphs.</summary>
        public ReportImagesViewModel OBGraphes { get; }

        /// <summary>The worksheets.</summary>
        public ReportImagesViewModel Worksheets { get; }

        /// <summary>The tabs.</summary>
        public ObservableCollection<TabItemViewModel> TabItems { get; }

        /// <summary>The tab shown.</summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged(() => SelectedIndex);
            }
        }
    }
}
