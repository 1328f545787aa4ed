using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// One result band of a biophysical profile method (a score range and its meaning).
    /// </summary>
    public interface IFetalBPSResult : INamedObject<string>, ISerializableData
    {
    }
}
