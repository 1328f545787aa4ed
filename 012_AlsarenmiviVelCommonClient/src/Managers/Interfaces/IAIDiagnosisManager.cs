namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The AI diagnosis of exams (the report editor holds it; no member is called yet).
    /// </summary>
    public interface IAIDiagnosisManager
    {
    }
}
