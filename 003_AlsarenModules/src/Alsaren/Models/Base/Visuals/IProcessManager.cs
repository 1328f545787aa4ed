using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A visual that runs the scanner's image processing.
    /// </summary>
    public interface IProcessManager
    {
        /// <summary>Runs the scanner's calculation <paramref name="calculator"/> on <paramref name="placement"/>; null when it found nothing.</summary>
        object ComputeParameter(RecordParams calculator, double[] placement);
    }
}
