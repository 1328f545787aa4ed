/*
 * Four table types with implicit values, SD at 0 through NormalDistribution at 3.
 */
namespace Alsaren.Modules.MeasurementModule.Infrastructure.OBTables
{
    public enum TableType
    {
        SD,
        Mean,
        Percentage,
        NormalDistribution
    }
}
