/*
 * A DocIO word document that also implements the report document interface.
 */
namespace Alsaren.miviVel.ReportGenerator
{
    using Report.Interfaces;
    using Syncfusion.DocIO.DLS;

    public class ReportWordDocument : WordDocument, IReportWordDocument
    {
    }
}
