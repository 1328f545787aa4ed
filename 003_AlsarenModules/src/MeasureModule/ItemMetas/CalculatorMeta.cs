/*
 * Groups a calculator's arguments, outputs, processors and formulars into name-keyed lists that
 * the constructor always creates. Dirty and IsValueDirty look only at Args and AvailableOutputs.
 * Clone rebuilds all four lists from per-element clones, so the copy can be edited without
 * touching this instance.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using

    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Alsaren.Infrastructure.Collections;
    #endregion
    /// <summary>
    /// 计算器元数据
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Calculator")]
    public class CalculatorMeta {
        public NamedList<MeasureParam> Args { get; private set; }
        public NamedList<OutputItemMeta> AvailableOutputs { get; private set; }
        public NamedList<CalculatorProcessorMeta> AvailableProcessors { get; private set; }
        public NamedList<FormularMeta> AvailableFormulars { get; private set; }

        /// <summary>
        /// Processors and formulars do not count here; changes inside them never make the
        /// calculator dirty.
        /// </summary>
        public bool Dirty {
            get { return Args.Any(x => x.Dirty) || AvailableOutputs.Any(x => x.Dirty); }
        }

        public bool IsValueDirty {
            get { return Args.Any(x => x.IsValueDirty) || AvailableOutputs.Any(x => x.IsValueDirty); }
        }

        public CalculatorMeta() {
            Args = new NamedList<MeasureParam>();
            AvailableOutputs = new NamedList<OutputItemMeta>();
            AvailableProcessors = new NamedList<CalculatorProcessorMeta>();
            AvailableFormulars = new NamedList<FormularMeta>();
        }

        internal CalculatorMeta Clone(bool useSaveoutputItemMeta = false) {
            var clone = new CalculatorMeta();

            foreach (var arg in Args) {
                clone.Args.Add(arg.Clone());
            }

            foreach (var availableOutput in AvailableOutputs) {
                // The flag reaches only outputs. There, it makes Unit parameters shared between
                // original and clone instead of copied.
                clone.AvailableOutputs.Add(availableOutput.Clone(useSaveoutputItemMeta));
            }

            foreach (var availableProcessor in AvailableProcessors) {
                clone.AvailableProcessors.Add(availableProcessor.Clone());
            }

            foreach (var availableFormular in AvailableFormulars) {
                clone.AvailableFormulars.Add(availableFormular.Clone());
            }

            return clone;
        }
    }
}
