/*
 * Checks that the settings panel ElementSettingViewModelFactory builds for a single-selection
 * element edits that element's Items list directly. A new choice is appended, an empty or repeated
 * choice is refused, and removal takes out the panel's selected item.
 */
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using Xunit;

namespace miviVel.Tests.ReportTemplateDesigner
{
    public class SelectorElementSettingTests
    {
        [Fact]
        public void ChoicesAddedAndRemovedInThePanelReachTheElementAndEmptyOrRepeatedOnesAreRefused()
        {
            ReportTemplateDesignerTests.InitializeApp();
            // The managers are initialized first, then a no-op hint indicator is registered so any
            // hint the panel shows goes nowhere.
            AppManager.Instance.GetManager<IUiManager>().RegisterHintMessageIndicatorCreator(() => new ReportTemplateDesignerTests.SilentHint());
            var element = new SingleSelected { Items = { "Normal" } };
            var panel = (SelectorElementSettingViewModel)new ElementSettingViewModelFactory()
                .CreateElementSettingViewModel(new SingleSelectedViewModel(element, null));

            panel.NewItem = "Abnormal";
            // "Abnormal" is appended; the empty string and the repeated "Normal" are refused,
            // leaving Normal then Abnormal.
            panel.AddCommand.Execute(panel.NewItem);
            panel.AddCommand.Execute("");
            panel.AddCommand.Execute("Normal");
            Assert.Equal(new[] { "Normal", "Abnormal" }, element.Items);

            panel.SelectedItem = "Normal";
            // The command is given "Abnormal", yet "Normal" goes, because removal follows
            // SelectedItem; the "Unknown" call then changes nothing, and the panel's Items match
            // the element's.
            panel.RemoveCommand.Execute(panel.NewItem);
            panel.RemoveCommand.Execute("Unknown");
            Assert.Equal(new[] { "Abnormal" }, element.Items);
            Assert.Equal(new[] { "Abnormal" }, panel.Items);
        }
    }
}
