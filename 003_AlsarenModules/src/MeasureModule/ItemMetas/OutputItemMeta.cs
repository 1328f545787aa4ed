/*
 * A named formular output described by its arguments. It is dirty or value-dirty as soon as any
 * argument is. Clone copies the argument list and can share the Unit parameter instead of copying
 * it.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using

    using System.Linq;

    using Alsaren.Infrastructure.Collections;
    #endregion

    /// <summary>
    /// Formular Output元数据
    /// </summary>
    public class OutputItemMeta : INamedObject<string> {
        public string Name { get; private set; }
        public NamedList<MeasureParam> Args { get; private set; }

        public bool Dirty {
            get { return Args.Any(x => x.Dirty); }
        }

        public bool IsValueDirty {
            get { return Args.Any(x => x.IsValueDirty); }
        }

        public OutputItemMeta(string name) {
            Name = name;

            Args = new NamedList<MeasureParam>();
        }

        internal OutputItemMeta Clone(bool useSaveoutputItemMeta = false) {
            var clone = new OutputItemMeta(Name);

            foreach (var arg in Args) {
                // When the flag is set, the Unit parameter is the same instance in original and
                // clone, so a later Value change on one shows in both. Every other argument is
                // cloned.
                if (useSaveoutputItemMeta &&
                    arg.Name == MeasureParam.UnitKey) {
                    clone.Args.Add(arg);
                } else {
                    clone.Args.Add(arg.Clone());
                }
            }

            return clone;
        }
    }
}
