namespace Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.ViewModels
{
    /// <summary>
    /// The diagnosis-term plug-in's view of the terms.
    /// </summary>
    public class TermsViewViewModel : TermsViewModel
    {
    }
}
