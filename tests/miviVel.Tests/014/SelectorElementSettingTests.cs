using System;
using System.IO;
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
            var storage = new ReportTemplateStorage();
            var root = Path.Combine(Path.GetTempPath(), "rtd-" + Guid.NewGuid().ToString("N"));
            storage.SetUserDefinedFolder(Path.Combine(root, "default"), Path.Combine(root, "user"));
            AppManager.Instance.Initialize(storage);
            AppManager.Instance.GetManager<IUiManager>().RegisterHintMessageIndicatorCreator(() => new SilentHint());
            var element = new SingleSelected { Items = { "Normal" } };
            var panel = (SelectorElementSettingViewModel)new ElementSettingViewModelFactory()
                .CreateElementSettingViewModel(new SingleSelectedViewModel(element, null));

            panel.NewItem = "Abnormal";
            panel.AddCommand.Execute(panel.NewItem);
            panel.AddCommand.Execute("");
            panel.AddCommand.Execute("Normal");
            Assert.Equal(new[] { "Normal", "Abnormal" }, element.Items);

            panel.SelectedItem = "Normal";
            panel.RemoveCommand.Execute(panel.NewItem);
            panel.RemoveCommand.Execute("Unknown");
            Assert.Equal(new[] { "Abnormal" }, element.Items);
            Assert.Equal(new[] { "Abnormal" }, panel.Items);
        }

        private class SilentHint : IHintMessageIndicator
        {
            public void Show(string message)
            {
            }
        }
    }
}
