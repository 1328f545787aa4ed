namespace Alsaren.miviVel.ReportTemplate.ViewModel.Managers
{
    /// <summary>
    /// The part of a template a top-level block belongs to.
    /// </summary>
    public enum DocumentRegion
    {
        /// <summary>The body, or not a top-level block.</summary>
        Body,

        /// <summary>The page header.</summary>
        Header,

        /// <summary>The page footer.</summary>
        Footer
    }
}
