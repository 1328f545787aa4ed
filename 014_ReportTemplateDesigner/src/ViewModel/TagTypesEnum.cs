namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// The kinds of data a template element can be bound to in the tag settings.
    /// </summary>
    public enum TagTypesEnum
    {
        /// <summary>General (patient and exam) data.</summary>
        GeneralContent,

        /// <summary>Common measurements.</summary>
        CommonMeasureContent,

        /// <summary>Other measurements.</summary>
        OtherMeasureContent,

        /// <summary>Diagnostic entries.</summary>
        DiagnosticEntryContent
    }
}
