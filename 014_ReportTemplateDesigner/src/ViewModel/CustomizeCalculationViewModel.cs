/*
 * Wraps one CustomizeCalculation model so the calculation window's list can hold and show it.
 */
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.ViewModel
{
    public class CustomizeCalculationViewmodel
    {
        public CustomizeCalculationViewmodel(CustomizeCalculation model)
        {
            Model = model;
        }

        public CustomizeCalculation Model { get; }
    }
}
