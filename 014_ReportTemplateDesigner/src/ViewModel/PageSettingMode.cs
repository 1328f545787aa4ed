namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Which group of page settings the page setting dialog shows.
    /// </summary>
    public enum PageSettingMode
    {
        /// <summary>All groups.</summary>
        All,

        /// <summary>The paper size.</summary>
        PageSize,

        /// <summary>The page margins.</summary>
        PageMargin,

        /// <summary>The header height.</summary>
        HeaderHeight,

        /// <summary>The footer height.</summary>
        FooterHeight
    }
}
