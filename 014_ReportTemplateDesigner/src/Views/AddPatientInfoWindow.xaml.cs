/*
 * Keeps this dialog's list box selection and the view model's SelectedPatientInfoTypes list in
 * step. When the list box loads, the initial selection is derived from the view model's
 * RTtableElements by matching tag names against the listed types. If there are no elements, a
 * default set of eight types is used instead. That selection is written into the view model, and
 * the matching items are then marked selected in the list box. The _isLoading flag makes the
 * selection handler ignore those programmatic changes, so afterwards only user changes add or
 * remove types in the view model list.
 */
#region Using

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;

#endregion

namespace ReportTemplateDesigner.Views
{
    /// <summary>
    /// AddPatientInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddPatientInfoWindow
    {
        /// <summary>
        /// Types to select when the list box loads; starts as the default eight and is replaced
        /// only when the view model has table elements.
        /// </summary>
        private IEnumerable<PatientInfoType> _selectedPatientInfoTypes;
        /// <summary>
        /// True only while the Loaded handler sets selections, so SelectionChanged does not echo
        /// them back into the view model.
        /// </summary>
        private bool _isLoading = false;
        public AddPatientInfoWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };
            _selectedPatientInfoTypes = new List<PatientInfoType>
            {
                PatientInfoType.PatientName,
                PatientInfoType.PatientGender,
                PatientInfoType.PatientAge,
                PatientInfoType.PatientId,
                PatientInfoType.PatientMedicalRecordsNumber,
                PatientInfoType.HospitalName,
                PatientInfoType.InspectionPhysician,
                PatientInfoType.ReportPhysician
            };
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made during loading are already in the view model list, so handling them
            // here would add each type a second time.
            if (this._isLoading) return;

            if (this.ViewModel is AddPatientInfoPageViewModel addPatientInfoPageViewModel)
            {
                // The list is updated incrementally: added items are appended and removed items
                // are taken out one occurrence each, with no duplicate check.
                if (e.AddedItems != null) addPatientInfoPageViewModel.SelectedPatientInfoTypes.AddRange(e.AddedItems.OfType<PatientInfoType>());
                if (e.RemovedItems != null) foreach (var item in e.RemovedItems.OfType<PatientInfoType>())
                    {
                        addPatientInfoPageViewModel.SelectedPatientInfoTypes.Remove(item);
                    }
            }
        }

        private void PatientInfoTypesListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set before any selection changes so every change made below is ignored by the
            // handler.
            this._isLoading = true;
            if (this.ViewModel is AddPatientInfoPageViewModel viewModel)
            {
                var elements = viewModel.RTtableElements;
                // With null or empty elements, the current _selectedPatientInfoTypes is kept,
                // which on first load is the constructor's default eight.
                if (elements != null && elements.Count > 0)
                {
                    // Each element is matched to the first listed type whose name is a substring
                    // of the tag name, so list order decides overlapping names; the perf physician
                    // type is spelt "Paitent" while its tag is "Patient". An element whose tag
                    // names no listed type is left out.
                    var mint = PatientInfoTypesListBox.Items.SourceCollection.OfType<PatientInfoType>(); // 把控件上所有患者信息按顺序转成枚举值
                    var currentSelection = new List<PatientInfoType>();
                    this._selectedPatientInfoTypes = null; // 清空
                    // Untagged elements are skipped because matching needs Tag.Name.
                    foreach (var patientInfoElement in elements.Where(el => el.Tag != null)) // 获取对应的患者信息
                    {
                        // The cast to nullable makes FirstOrDefault return null when nothing
                        // matches, instead of the enum's default member, which would wrongly
                        // select a type.
                        var matchResult = mint.Where(l => patientInfoElement.Tag.Name.Contains(l.ToString().Replace("Paitent", "Patient")))
                                              .Select(l => (PatientInfoType?)l).FirstOrDefault();
                        if (matchResult.HasValue)
                        {
                            currentSelection.Add(matchResult.Value);
                        }
                    }
                    this._selectedPatientInfoTypes = currentSelection;
                }
                // The view model gets its own list copy; the selection handler later adds to and
                // removes from this list.
                viewModel.SelectedPatientInfoTypes = this._selectedPatientInfoTypes.ToList();
            }

            // This runs even when ViewModel is not the expected type, in which case the default
            // types are still selected in the list box.
            foreach (var pit in this._selectedPatientInfoTypes)
            {
                // ContainerFromItem returns null for items whose ListBoxItem has not been
                // generated, and those items are left unselected.
                var container = PatientInfoTypesListBox.ItemContainerGenerator.ContainerFromItem(pit) as ListBoxItem;
                if (container != null)
                {
                    container.IsSelected = true;
                }
            }
            // Cleared last, so only later user changes reach the view model.
            this._isLoading = false;
        }
    }
}
