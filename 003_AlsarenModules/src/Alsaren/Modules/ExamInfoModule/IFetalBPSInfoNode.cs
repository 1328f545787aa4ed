namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The biophysical profile of one fetus.
    /// </summary>
    public interface IFetalBPSInfoNode
    {
    }
}
