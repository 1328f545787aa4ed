namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The elastography function of an image.
    /// </summary>
    public interface IElastoImageCalculate : IFunction
    {
    }
}
