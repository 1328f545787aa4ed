namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The review state of a wonderful case.
    /// </summary>
    public enum AuditStateEnum
    {
        /// <summary>Not reviewed yet.</summary>
        NotAudit,
        /// <summary>Approved.</summary>
        Passed,
        /// <summary>Rejected.</summary>
        Rejected
    }
}
