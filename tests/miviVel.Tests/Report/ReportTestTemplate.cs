using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace miviVel.Tests.Report
{
    /// <summary>
    /// A template with a title paragraph, a 2x2 table whose first row is merged and has a dotted
    /// bottom border, and a footer with the page number.
    /// </summary>
    internal static class ReportTestTemplate
    {
        internal static ReportTemplateDocument Create()
        {
            var document = new ReportTemplateDocument { Name = "Test" };
            var title = new Paragraph { HorizontalAlignment = HorizontalLayout.Center };
            title.AddElement(new StaticText { Text = "Ultrasound Report", FontSize = 18 });
            document.AddBlock(title);

            var table = new RTTable();
            table.SetCells(2, 2);
            table.MergeCell(0, 0, 0, 1);
            var merged = table.GetCell(0, 0);
            merged.Borders.Bottom = new RTBorder { BorderStyle = RTBorderStyle.Dot, Thickness = 1 };
            var label = new Paragraph();
            label.AddElement(new StaticText { Text = "Name:" });
            label.AddElement(new InputText { Tag = ElementTag.PatientName });
            merged.AddBlock(label);
            document.AddBlock(table);

            var footer = new Paragraph();
            footer.AddElement(new PageNumberElement { PageNumberStyle = PageNumberStyle.CurrentAndLastNumber });
            document.AddFooterBlock(footer);
            return document;
        }
    }
}
