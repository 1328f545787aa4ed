using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The score given to one item of a biophysical profile.
    /// </summary>
    public interface IFetalBPSPoint : ISerializableData
    {
        /// <summary>The item's name.</summary>
        string ItemName { get; }

        /// <summary>The score.</summary>
        int Point { get; }
    }
}
