using System;
using System.Collections.Generic;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A report template: page setup, header, body and footer blocks, and its own tags,
    /// calculations and translations.
    /// </summary>
    public interface IReportTemplateDocument : IReportTemplateBody
    {
        /// <summary>
        /// Name of the template (its file name without extension).
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Whether the user made the template (it is not one of the defaults).
        /// </summary>
        bool IsCustom { get; set; }

        /// <summary>
        /// When the template was last saved.
        /// </summary>
        DateTime UpdateTime { get; set; }

        /// <summary>
        /// Blocks of the page header.
        /// </summary>
        IReadOnlyList<IBlockElement> Header { get; }

        /// <summary>
        /// Blocks of the page footer.
        /// </summary>
        IReadOnlyList<IBlockElement> Footer { get; }

        /// <summary>
        /// Size of the page.
        /// </summary>
        RTPageSize PageSize { get; set; }

        /// <summary>
        /// Page margins.
        /// </summary>
        RTThickness PagePadding { get; set; }

        /// <summary>
        /// Fixed height of the header, or null to follow its blocks.
        /// </summary>
        double? HeaderHeight { get; set; }

        /// <summary>
        /// Fixed height of the footer, or null to follow its blocks.
        /// </summary>
        double? FooterHeight { get; set; }

        /// <summary>
        /// Distance of the header from the top of the page.
        /// </summary>
        double HeaderDistance { get; set; }

        /// <summary>
        /// Distance of the footer from the bottom of the page.
        /// </summary>
        double FooterDistance { get; set; }

        /// <summary>
        /// Whether the report is printed light on black.
        /// </summary>
        bool InvertColor { get; set; }

        /// <summary>
        /// The tags the user added, by name.
        /// </summary>
        Dictionary<string, ElementTag> Tags { get; }

        /// <summary>
        /// Adds a user tag under its name.
        /// </summary>
        void AddTag(ElementTag tag);

        /// <summary>
        /// Removes a user tag.
        /// </summary>
        void RemoveTag(ElementTag tag);

        /// <summary>
        /// Tells listeners that the page size or margins changed.
        /// </summary>
        void RaisePageSizeChanged();

        /// <summary>
        /// Tells listeners that the header or footer height changed.
        /// </summary>
        void RaiseHeightChanged();

        /// <summary>
        /// Deep copy of the template.
        /// </summary>
        IReportTemplateDocument Clone();

        /// <summary>
        /// Writes the template with the given serializer.
        /// </summary>
        void Save(string filePath, IReportTemplateSerializer serializer);
    }
}
