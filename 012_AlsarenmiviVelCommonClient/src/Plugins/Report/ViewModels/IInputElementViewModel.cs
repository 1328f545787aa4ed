using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// An element of the report editor the user fills in.
    /// </summary>
    public interface IInputElementViewModel : IElementViewModel
    {
        /// <summary>The report's value the element edits.</summary>
        IElementValue GetElementValue();
    }
}
