namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Who may see a wonderful case.
    /// </summary>
    public enum BestCasePermissions
    {
        /// <summary>The creator only.</summary>
        Personal,
        /// <summary>Shared with overseas cooperation partners.</summary>
        OverseasCooperation
    }
}
