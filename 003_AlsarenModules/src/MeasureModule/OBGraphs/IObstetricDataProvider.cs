/*
 * Declares obstetric table access and fetus selection, plus a status enum for lookups. Tables are
 * keyed by OBTableCategory, author and measure name. Authors and descriptions can be listed, one
 * entry can be checked with TableExists and TablePriority, and GetOBTable fetches it. The lookup
 * methods return a GrowthIndexValueStatus and hand back their numbers through out parameters.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Primitives.EFW;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public enum GrowthIndexValueStatus
    {
        Success,
        Failed,
        OutOfTableRange,
        Normal
    }

    public interface IObstetricDataProvider
    {
        /// <summary>
        /// Settable and paired with SelectedFetusIndexChanged, while TotalFetuses is read-only with
        /// its own event.
        /// </summary>
        int SelectedFetusIndex { get; set; }

        int TotalFetuses { get; }

        EFW EFW { get; }

        INamedList<IFetalBPSMethod> BPSMethods { get; }

        event System.EventHandler SelectedFetusIndexChanged;

        event System.EventHandler TotalFetusesChanged;

        IReadableList<string> GetTableAuthors(OBTableCategory category);

        IReadableList<OBTableDescription> GetTableDescriptions(OBTableCategory category, string author);

        bool TableExists(OBTableCategory category, string author, string measureItem);

        TablePriorityEnum TablePriority(OBTableCategory category, string author, string measureItem);

        void UpdateOBTables();

        OBTable GetOBTable(OBTableCategory category, string author, string measureNomenclature);

        /// <summary>
        /// Takes both the measured value and its Unit, and unlike the gestational-age lookup it
        /// also needs gaInDays; it yields a percentile and a limitation.
        /// </summary>
        GrowthIndexValueStatus TryLookupPercentileFromTable(OBTable table, float measureValue, Unit measureValueUnit, float gaInDays, out float percentile, out float limitation);

        GrowthIndexValueStatus TryLookupGestationalAgeFromTable(OBTable table, float measureValue, Unit measureValueUnit, out float growthAge);
    }
}
