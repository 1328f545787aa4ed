/*
 * A named formular with its own arguments. Clone rebuilds the list from clones of each
 * MeasureParam, so the copy's argument values can change without reaching the original formular.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using

    using Alsaren.Infrastructure.Collections;
    #endregion
    /// <summary>
    /// Formular元数据
    /// </summary>
    public class FormularMeta : INamedObject<string> {
        public string Name { get; private set; }

        public NamedList<MeasureParam> Args { get; private set; }

        public FormularMeta(string name) {
            Name = name;

            Args = new NamedList<MeasureParam>();
        }

        internal FormularMeta Clone() {
            var clone = new FormularMeta(Name);

            foreach (var arg in Args) {
                clone.Args.Add(arg.Clone());
            }

            return clone;
        }
    }
}
