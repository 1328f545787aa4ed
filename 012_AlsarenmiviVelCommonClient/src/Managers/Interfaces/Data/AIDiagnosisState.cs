namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// How far the AI diagnosis of an exam has got.
    /// </summary>
    public enum AIDiagnosisState
    {
        /// <summary>No AI diagnosis.</summary>
        None,

        /// <summary>Being diagnosed.</summary>
        Diagnosing,

        /// <summary>Diagnosed.</summary>
        Diagnosed,
    }
}
