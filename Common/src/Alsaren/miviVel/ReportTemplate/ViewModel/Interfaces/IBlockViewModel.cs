namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of a block: a paragraph, table, grid, image list or atlas.
    /// </summary>
    public interface IBlockViewModel : IElementViewModel
    {
    }
}
