namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Translation keys of the designer's button labels.
    /// </summary>
    public static class LanguageString
    {
        /// <summary>
        /// "Remove".
        /// </summary>
        public const string Remove = "Remove";
    }
}
