/*
 * Wraps an already computed weight as its own result type. Value, unit and target unit are copied
 * from the given FloatValue, the table name goes into the additional description, and
 * WorksheetAffinity is turned off.
 */
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW {
    public class EFWRepresentation : FloatValue {
        public new const string Id = "EFWRepresentation";
        public override string TypeName {
            get {
                return Id;
            }
        }
        public EFWRepresentation(FloatValue weight,string tableName)
            : base("EFW") {
                Description = "EFW";
                Value = weight.Value;
                Unit = weight.Unit;
                TargetUnit = weight.TargetUnit;
                AdditinalDescription = tableName;
                WorksheetAffinity = false;
        }                    
    }
}
