/*
 * Checks that the calculation dialog's non-public remove handler deletes an item only after a
 * confirmation box answers OK. The dialog is built without running any constructor, its Items list
 * is filled by hand, and OnRemove is called through reflection. A message box creator registered
 * on the UI manager returns a stub whose answer comes from a captured local. Switching that local
 * from Cancel to OK between two identical calls therefore switches the outcome from keeping the
 * item to removing it.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.miviVel.Report.Models;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using Xunit;

namespace miviVel.Tests.ReportTemplateDesigner
{
    public class CalculationRemoveTests
    {
        [Fact]
        public void RemoveTakesTheCalculationOutOnlyWhenTheMessageBoxAnswersOk()
        {
            // The dialog's constructor reads the main window (WPF, absent under Mono), so the dialog is
            // made without it and its Remove handler is run as RemoveCommand runs it.
            var dialog = (CustomizeCalculationWindowViewModel)FormatterServices.GetUninitializedObject(typeof(CustomizeCalculationWindowViewModel));
            var calculation = new CustomizeCalculationViewmodel(new CustomizeCalculation { Id = "Ratio" });
            dialog.Items = new ObservableCollection<CustomizeCalculationViewmodel> { calculation };
            // The lookup needs NonPublic | Instance because the handler is not public; if the
            // method is renamed, GetMethod returns null and the Invoke calls below throw.
            var remove = typeof(CustomizeCalculationWindowViewModel).GetMethod("OnRemove", BindingFlags.NonPublic | BindingFlags.Instance);
            var answer = MessageBoxResult.Cancel;
            // The app's managers must exist before GetManager is asked for the UI manager.
            ReportTemplateDesignerTests.InitializeApp();
            // The lambda captures the variable answer, not its current value, so each box built
            // reads whatever answer holds at that moment.
            AppManager.Instance.GetManager<IUiManager>().RegisterMessageBoxCreator((title, message, buttons, owner, ok, cancel) => new AnsweredBox(answer));

            // With Cancel the item stays, leaving one entry.
            remove.Invoke(dialog, new object[] { calculation });
            Assert.Single(dialog.Items);
            answer = MessageBoxResult.OK;
            remove.Invoke(dialog, new object[] { calculation });
            Assert.Empty(dialog.Items);
        }

        /// <summary>
        /// Stub box that shows nothing and returns the fixed answer from both Show and ShowAsync,
        /// so the handler gets it whichever one it calls.
        /// </summary>
        private class AnsweredBox : IMessageBox
        {
            private readonly MessageBoxResult _answer;

            public AnsweredBox(MessageBoxResult answer)
            {
                _answer = answer;
            }

            public MessageBoxResult Show() => _answer;

            public Task<MessageBoxResult> ShowAsync() => Task.FromResult(_answer);
        }
    }
}
