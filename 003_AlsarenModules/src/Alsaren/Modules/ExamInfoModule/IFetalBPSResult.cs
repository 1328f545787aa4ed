using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// One result band of a biophysical profile method (a score range and its meaning).
    /// </summary>
    public interface IFetalBPSResult : INamedObject<string>
    {
    }
}
