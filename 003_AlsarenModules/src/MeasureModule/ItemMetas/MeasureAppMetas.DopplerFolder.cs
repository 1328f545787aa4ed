/*
 * Builds the default Doppler measurement folder, a single section named "General" of kind Folder.
 * It is filled with measurement item definitions from the ItemsConfiguration factory helpers
 * (CreateItem, CreateTwoLocation, CreateSemiManualTrace, CreateVelocityTrace and others), called
 * in a fixed order. After the last item is added, the method walks the section's children and
 * records their names as one semicolon-joined string under the working-items attribute. It also
 * names "Velocity" as the default item. The list is built from the section's contents, so the
 * order of the Add calls is the order of the list, and an item added after that step would not
 * appear in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using System.Xml.Serialization;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        #region Define Measure Methods

        private partial class ItemsConfiguration
        {
            /// <summary>
            /// Each call constructs a new section, fills it and returns it with its two attributes
            /// set; the method itself reads and writes no field of the enclosing classes.
            /// </summary>
            private MeasureMetaSection CreateDopplerDefualtFolder()
            {
                var general = new MeasureMetaSection("General", MeasureSectionType.Folder);

                // Velocity is the first item, and its name is also the literal set as the default
                // item at the end, so renaming it here means changing that default as well.
                general.Add(CreateItem("Velocity", MeasureTypes.Velocity));
                // PG is built on the Velocity measure type rather than a gradient type, with the
                // string "PG" passed in two positional slots; most items here pass only a name and
                // a type.
                general.Add(CreateItem("PG", MeasureTypes.Velocity, null, null, null, "PG", null, null, null, null, null, "PG"));
                general.Add(CreateItem("Time", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Acceleration", MeasureTypes.SlopeDoppler));
                general.Add(CreateItem("PS", MeasureTypes.Velocity));
                general.Add(CreateItem("ED", MeasureTypes.Velocity));
                general.Add(CreateItem("MD", MeasureTypes.Velocity));
                // The semi-manual trace helper receives the item name, two further strings (here
                // identical to the name) and a flag set true; Mean PG and the VTI items below pass
                // "MPG" and "VTI" in those string slots instead.
                general.Add(CreateSemiManualTrace("TAMAX", "TAMAX", "TAMAX", true));
                general.Add(CreateSemiManualTrace("TAMEAN", "TAMEAN", "TAMEAN", true));
                // PI goes through its own trace helper with just a name, whereas RI on the next
                // line is a plain CreateItem of the ResistivityIndex type.
                general.Add(CreatePulsatilityIndexTrace("PI"));
                general.Add(CreateItem("RI", MeasureTypes.ResistivityIndex));
                // PS/ED is a single item of the two-velocity ratio type, while its inverse ED/PS
                // below is built with CreateTwoLocation and explicit sub-location names.
                general.Add(CreateItem("PS/ED", MeasureTypes.AbRatioTwoVelocity));
                // The sub-location names "ED" and "PS" are given in the order they appear in the
                // item name, and are the same strings as the standalone ED and PS items added
                // above.
                general.Add(CreateTwoLocation("ED/PS", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "ED", "PS"));
                // The multi-method string lists three names separated by semicolons, each equal to
                // the name of an item added above (Velocity, Time, Acceleration), so renaming one
                // of those items would leave the names here no longer matching.
                general.Add(CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "Velocity;Time;Acceleration"));
                // The unit dictionary is keyed by the item's own name and assigns it cubic
                // centimetres through Unit.CM3.
                general.Add(CreateItem("FLOW VOL", MeasureTypes.FlowVol, null, null, null, null, null, null, new Dictionary<string, Unit> { { "FLOW VOL", Unit.CM3 } }));
                general.Add(CreateItem("Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateSemiManualTrace("Mean PG", "MPG", "MPG", true));
                // "SV;CO" is a semicolon-separated string of two entries passed positionally; SV-D
                // further down passes the same string in the same slot.
                general.Add(CreateItem("SV", MeasureTypes.Sv, null, null, null, "SV;CO"));
                general.Add(CreateItem("HR", MeasureTypes.Hr));

                // Adult Heart
                general.Add(CreateItem("PV", MeasureTypes.Velocity));
                general.Add(CreateItem("LVOT Vmax", MeasureTypes.Velocity));
                // The only extra argument here is the string after eight nulls, "LVOT MPG"; RVOT
                // Max PG, PREnd Max PG and the Systemic Vein items use that same position for
                // their short names.
                general.Add(CreateItem("LVOT Max PG", MeasureTypes.MaxPgTwoLocation, null, null, null, null, null, null, null, null, "LVOT MPG"));
                general.Add(CreateItem("LVET", MeasureTypes.TimeSpan));
                general.Add(CreateItem("LVHR", MeasureTypes.Hr));
                general.Add(CreateVelocityTrace("LVOT Trace"));
                general.Add(CreateItem("SV-Card", MeasureTypes.Sv));
                general.Add(CreateItem("MR Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("MV Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("MR Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("MV Max PG", MeasureTypes.MaxPgTwoLocation));
                // Named arguments set the two velocity sub-locations, leave parameter values and
                // unit overrides null, and supply the display name "MV E/A"; TV E/A Ratio follows
                // the same pattern with TV names.
                general.Add(CreateTwoLocation("MV E/A Ratio", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "MV Vel E", "MV Vel A", paramValues: null, unitOverrides: null, displayNameOverride: "MV E/A"));
                general.Add(CreateItem("MV Acc Time", MeasureTypes.TimeSpan));
                // MV Dec Time is the most configured item. It is a slope-type measurement whose
                // semicolon list names five entries, three of which get units: Vmax in cm/s, PHT
                // in ms and MVA in cm². It also passes "Timespan" again in a later slot and uses
                // deriveFrom to map the "Acceleration" entry to the name "Dec Slope".
                general.Add(CreateItem("MV Dec Time", MeasureTypes.SlopeDoppler, null, null, null, "Timespan;Acceleration;Vmax;PHT;MVA", null, null, new Dictionary<string, Unit> { { "Vmax", Unit.CM_S }, { "PHT", Unit.MS }, { "MVA", Unit.CM2 } }, null, null, "Timespan", deriveFrom: new Dictionary<string, string> { { "Acceleration", "Dec Slope" } }));
                general.Add(CreateItem("MVET", MeasureTypes.TimeSpan));
                general.Add(CreateItem("MV A Dur", MeasureTypes.TimeSpan));
                general.Add(CreateItem("MV TTP", MeasureTypes.TimeSpan));
                // The slope items from here on differ only in the deriveFrom mapping:
                // "Acceleration" maps to "Acc Slope" for the Acc items and to "Dec Slope" for the
                // Dec items.
                general.Add(CreateItem("MR Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateItem("MV Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateItem("MV Dec", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Dec Slope" } }));
                // The PHT items pass one entry name in two positional slots, "Timespan" for the
                // PHT readings and "Area" for MVA by PHT and AVA by PHT.
                general.Add(CreateItem("MV PHT", MeasureTypes.Pht, null, null, null, "Timespan", null, null, null, null, null, "Timespan"));
                general.Add(CreateItem("MVA by PHT", MeasureTypes.Pht, null, null, null, "Area", null, null, null, null, null, "Area"));
                general.Add(CreateVelocityTrace("MR Trace"));
                general.Add(CreateVelocityTrace("MV Trace"));
                // The flow-area helper takes two prefixes; the pairs used in this folder are MV
                // with LV, AV with LV, TV with RV and PV with RV.
                general.Add(CreateFlowAreaByVti("MV", "LV"));
                // The TEI item combines two straight-line time spans named "MV C-O dur" and
                // "LVET"; the text "0.23~0.48" is passed unchanged as the last argument, and RV
                // TEI Index passes "0.24~0.42" in that place.
                general.Add(CreateTwoStraightLine("LV TEI Index", MeasureTypes.TeiIndex, MeasureTypes.TimeSpan, "MV C-O dur", "LVET", null, null, null, null, null, "0.23~0.48"));
                general.Add(CreateItem("AR Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("AREnd Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("Coarc Pre-Dust", MeasureTypes.Velocity));
                general.Add(CreateItem("Coarc Post-Dust", MeasureTypes.Velocity));
                general.Add(CreateItem("AR Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("AR PHT", MeasureTypes.Pht, null, null, null, "Timespan", null, null, null, null, null, "Timespan"));
                general.Add(CreateVelocityTrace("AR Trace"));
                general.Add(CreateItem("AV Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("AV Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("AV Acc Time", MeasureTypes.TimeSpan));
                general.Add(CreateItem("AV Dec Time", MeasureTypes.TimeSpan));
                general.Add(CreateItem("AVET", MeasureTypes.TimeSpan));
                general.Add(CreateItem("AVHR", MeasureTypes.Hr));
                // The ratio takes its two time spans from sub-locations named "AV Acc Time" and
                // "AVET", the same names as the standalone items just above; PV Ratio does
                // likewise with the PV names.
                general.Add(CreateTwoStraightLine("AV Ratio", MeasureTypes.AbRatioTwoTimeSpan, MeasureTypes.TimeSpan, "AV Acc Time", "AVET"));
                general.Add(CreateItem("AV Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateItem("AV Dec", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Dec Slope" } }));
                general.Add(CreateItem("AVA by PHT", MeasureTypes.Pht, null, null, null, "Area", null, null, null, null, null, "Area"));
                general.Add(CreateVelocityTrace("AV Trace"));
                general.Add(CreateFlowAreaByVti("AV", "LV"));
                general.Add(CreateItem("RVOT Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("RVOT Max PG", MeasureTypes.MaxPgTwoLocation, null, null, null, null, null, null, null, null, "RVOT MPG"));
                general.Add(CreateItem("RVET", MeasureTypes.TimeSpan));
                general.Add(CreateVelocityTrace("RVOT Trace"));
                general.Add(CreateItem("TR Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("TV Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("TR Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("TV Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateTwoLocation("TV E/A Ratio", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "TV Vel E", "TV Vel A", paramValues: null, unitOverrides: null, displayNameOverride: "TV E/A"));
                general.Add(CreateItem("TCO", MeasureTypes.TimeSpan));
                general.Add(CreateItem("TV TTP", MeasureTypes.TimeSpan));
                general.Add(CreateItem("TV_A_Dur", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Q-to-TV close", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Q-to-TV open", MeasureTypes.TimeSpan));
                general.Add(CreateItem("TR Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateItem("TV PHT", MeasureTypes.Pht, null, null, null, "Timespan", null, null, null, null, null, "Timespan"));
                general.Add(CreateVelocityTrace("TR Trace"));
                general.Add(CreateVelocityTrace("TV Trace"));
                general.Add(CreateFlowAreaByVti("TV", "RV"));
                general.Add(CreateTwoStraightLine("RV TEI Index", MeasureTypes.TeiIndex, MeasureTypes.TimeSpan, "TV C-O dur", "RVET", null, null, null, null, null, "0.24~0.42"));
                general.Add(CreateItem("PR Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("PREnd Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("PV Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("PR Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("PREnd Max PG", MeasureTypes.MaxPgTwoLocation, null, null, null, null, null, null, null, null, "PREnd MPG"));
                general.Add(CreateItem("PV Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateItem("PV Acc Time", MeasureTypes.TimeSpan));
                general.Add(CreateItem("PV Dec Time", MeasureTypes.TimeSpan));
                general.Add(CreateItem("PVET", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Q-to-PV close", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Q-to-PV open", MeasureTypes.TimeSpan));
                general.Add(CreateTwoStraightLine("PV Ratio", MeasureTypes.AbRatioTwoTimeSpan, MeasureTypes.TimeSpan, "PV Acc Time", "PVET"));
                general.Add(CreateItem("PR Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateItem("PR PHT", MeasureTypes.Pht, null, null, null, "Timespan", null, null, null, null, null, "Timespan"));
                general.Add(CreateItem("PV Acc", MeasureTypes.SlopeDoppler, null, null, null, deriveFrom: new Dictionary<string, string> { { "Acceleration", "Acc Slope" } }));
                general.Add(CreateVelocityTrace("PAEDP Trace"));
                general.Add(CreateVelocityTrace("PR Trace"));
                general.Add(CreateVelocityTrace("PV Trace"));
                general.Add(CreateItem("PVein Vel A", MeasureTypes.Velocity));
                general.Add(CreateItem("PVein Vel S", MeasureTypes.Velocity));
                general.Add(CreateItem("PVein Vel D", MeasureTypes.Velocity));
                general.Add(CreateItem("PVein Vd", MeasureTypes.Velocity));
                general.Add(CreateItem("PVein Vs", MeasureTypes.Velocity));
                general.Add(CreateItem("Systemic Vein Vd", MeasureTypes.Velocity, null, null, null, null, null, null, null, null, "Sys Vein Vd"));
                general.Add(CreateItem("Systemic Vein Vs", MeasureTypes.Velocity, null, null, null, null, null, null, null, null, "Sys Vein Vs"));
                general.Add(CreateItem("VSD Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("ASD Vmax", MeasureTypes.Velocity));
                general.Add(CreateItem("VSD Max PG", MeasureTypes.MaxPgTwoLocation));
                general.Add(CreateTwoLocation("PVein S/D Ratio", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "PVein Vel S", "PVein Vel D", displayNameOverride: "PVein S/D"));
                general.Add(CreateItem("PVein A Dur", MeasureTypes.TimeSpan));
                general.Add(CreateItem("IVCT", MeasureTypes.TimeSpan));
                general.Add(CreateItem("IVRT", MeasureTypes.TimeSpan));
                general.Add(CreateSemiManualTrace("PA VTI", "VTI", "VTI", true));
                general.Add(CreateFlowAreaByVti("PV", "RV"));
                general.Add(CreateSemiManualTrace("Systemic Vein VTI", "VTI", "VTI", true, null, "Sys Vein VTI"));
                general.Add(CreateItem("Qp/Qs", MeasureTypes.MultiQpQs));
                general.Add(CreateItem("SV-D", MeasureTypes.Sv, null, null, null, "SV;CO"));
                general.Add(CreateItem("Manual Trace", MeasureTypes.DopplerTrace));
                general.Add(CreateItem("Semiauto Trace", MeasureTypes.SemiautoTrace));
                general.Add(CreateItem("Auto Trace", MeasureTypes.AutoDopplerTrace));
                // PISA MR leaves the third argument null and passes "MR" as the fourth, unlike the
                // RI items below, which pass "RI" as the third.
                general.Add(CreateItem("PISA MR", MeasureTypes.PISA, null, "MR"));
                general.Add(CreateItem("MV Vel E", MeasureTypes.Velocity));
                general.Add(CreateItem("MV Vel A", MeasureTypes.Velocity));
                general.Add(CreateItem("MV E Dur", MeasureTypes.TimeSpan));
                general.Add(CreateItem("Med Vel S", MeasureTypes.Velocity));
                general.Add(CreateItem("Med Vel E'", MeasureTypes.Velocity));
                general.Add(CreateItem("Med Vel A'", MeasureTypes.Velocity));
                general.Add(CreateItem("Lat Vel S", MeasureTypes.Velocity));
                general.Add(CreateItem("Lat Vel E'", MeasureTypes.Velocity));
                general.Add(CreateItem("Lat Vel A'", MeasureTypes.Velocity));
                general.Add(CreateItem("TV Vel E", MeasureTypes.Velocity));
                general.Add(CreateItem("TV Vel A", MeasureTypes.Velocity));

                // One dictionary instance, setting the use-absolute-value key to the text "True",
                // is passed to all four E/E' ratio items below.
                var absValue = new Dictionary<string, string> { { MeasureParam.UseAbsValueKey, "True" } };
                // Each ratio and its inverse are separate items with the sub-location names
                // swapped; for example, E/Med E' uses "MV E" then "MV Med E'", and Med E'/E uses
                // the reverse order.
                general.Add(CreateTwoLocation("E/Med E'", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "MV E", "MV Med E'", paramValues: absValue));
                general.Add(CreateTwoLocation("Med E'/E", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "MV Med E'", "MV E", paramValues: absValue));
                general.Add(CreateTwoLocation("E/Lat E'", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "MV E", "Lat E'", paramValues: absValue));
                general.Add(CreateTwoLocation("Lat E'/E", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "Lat E'", "MV E", paramValues: absValue));

                // The left and right MCA and UT PI items and the umbilical PI item all pass null
                // then "PI" to the trace helper, so several items share that string while keeping
                // distinct names; the RI items likewise all pass "RI".
                general.Add(CreatePulsatilityIndexTrace("MCA PI(L)", null, "PI"));
                general.Add(CreatePulsatilityIndexTrace("MCA PI(R)", null, "PI"));
                general.Add(CreateItem("MCA RI(L)", MeasureTypes.ResistivityIndex, "RI"));
                general.Add(CreateItem("MCA RI(R)", MeasureTypes.ResistivityIndex, "RI"));
                general.Add(CreatePulsatilityIndexTrace("UT PI(L)", null, "PI"));
                general.Add(CreatePulsatilityIndexTrace("UT PI(R)", null, "PI"));
                general.Add(CreateItem("UT RI(L)", MeasureTypes.ResistivityIndex, "RI"));
                general.Add(CreateItem("UT RI(R)", MeasureTypes.ResistivityIndex, "RI"));
                general.Add(CreatePulsatilityIndexTrace("Umb A PI", null, "PI"));
                general.Add(CreateItem("Umb A RI", MeasureTypes.ResistivityIndex, "RI"));

                // The working-items value is built from the finished section; for example, items
                // Velocity, PG and Time would give "Velocity;PG;Time;" before trimming.
                var workingItems = new StringBuilder();

                // The foreach casts each child to MeasureMetaSection, so a child of any other type
                // would raise an InvalidCastException here.
                foreach (MeasureMetaSection m in general)
                {
                    // Names are appended unchanged, each followed by a semicolon, in the order the
                    // items were added.
                    workingItems.Append(m.Name).Append(';');
                }

                // TrimEnd removes the trailing separator, so "Velocity;PG;Time;" becomes
                // "Velocity;PG;Time". It strips every trailing semicolon, and a section with no
                // children yields an empty string.
                general.Attributes[MeasureParam.WorkingItemsKey] = workingItems.ToString().TrimEnd(';');
                // The default item is the literal "Velocity", which matches the first item's name;
                // nothing checks it against the list built above.
                general.Attributes[MeasureParam.DefaultItemKey] = "Velocity";

                return general;
            }
        }
        #endregion
    }
}
