/*
 * A named calculator processor with its own arguments. Clone creates a new instance with the same
 * name and a clone of each argument, so changing a value on the copy leaves the source processor
 * unchanged.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using

    using Alsaren.Infrastructure.Collections;
    #endregion
    /// <summary>
    /// Process元数据
    /// </summary>
    public class CalculatorProcessorMeta : INamedObject<string> {
        public string Name { get; private set; }
        public NamedList<MeasureParam> Args { get; private set; }

        public CalculatorProcessorMeta(string name) {
            Name = name;
            Args = new NamedList<MeasureParam>();
        }

        public CalculatorProcessorMeta Clone() {
            var clone = new CalculatorProcessorMeta(Name);

            foreach (var arg in Args) {
                clone.Args.Add(arg.Clone());
            }

            return clone;
        }
    }

}
