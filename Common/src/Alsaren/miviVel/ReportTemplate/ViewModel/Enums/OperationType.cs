namespace Alsaren.miviVel.ReportTemplate.ViewModel.Enums
{
    /// <summary>
    /// What an undo/redo operation did to the template.
    /// </summary>
    public enum OperationType
    {
        /// <summary>Elements were inserted (no original value).</summary>
        Add,

        /// <summary>Elements were removed (no new value).</summary>
        Delete,

        /// <summary>An element was changed in place.</summary>
        Update
    }
}
