using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.Interfaces
{
    /// <summary>
    /// The page picking diagnosis terms.
    /// </summary>
    public interface ITermCarouselPageViewModel : IPageViewModel
    {
    }
}
