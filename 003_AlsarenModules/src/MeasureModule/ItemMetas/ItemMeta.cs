/*
 * Describes one measure item as a tree: name, base type, definition priority, arguments, child
 * items and a calculator. Dirty and IsValueDirty walk that tree through the arguments, the
 * calculator and every child. UpdateBaseType wipes the contents and can refill them from a
 * template item, and CreateItem passes this meta to MeasureItemFactory. The argument getters look
 * up a MeasureParam by name in Args and return its string Value, either unchanged or converted.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using
    using System;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Modules.MeasureModule.Items;
    #endregion

    /// <summary>
    /// Measure Item Meta
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public class ItemMeta : INamedObject<string> {
        public string Name { get; private set; }
        public BaseType BaseType { get; private set; }

        public NamedList<MeasureParam> Args { get; private set; }
        public NamedList<ItemMeta> ChildItems { get; private set; }
        public CalculatorMeta Calculator { get; private set; }

        /// <summary>
        /// ItemMeta
        /// </summary>
        public DefinitionPriorityEnum Priority { get; private set; }

        public bool Dirty {
            get {
                // UserDefined priority alone makes the item dirty, even when every argument still
                // holds its default. Children are checked recursively.
                return
                    Priority == DefinitionPriorityEnum.UserDefined ||
                    Args.Any(x => x.Dirty) ||
                    (Calculator != null && Calculator.Dirty) ||
                    ChildItems.Any(x => x.Dirty);
            }
        }

        public bool IsValueDirty {
            get {
                // Ignores Priority and compares values only, so a UserDefined item whose values
                // all match their defaults is not value-dirty.
                return
                    Args.Any(x => x.IsValueDirty) ||
                    (Calculator != null && Calculator.IsValueDirty) ||
                    ChildItems.Any(x => x.IsValueDirty);
            }
        }

        public ItemMeta(string name, BaseType baseType, DefinitionPriorityEnum priority) {
            Name = name;
            Priority = priority;

            Args = new NamedList<MeasureParam>();
            BaseType = baseType;
            ChildItems = new NamedList<ItemMeta>();
            Calculator = new CalculatorMeta();
        }

        public void UpdateBaseType(BaseType baseType, DefinitionPriorityEnum priority, ItemMeta baseItemMeta = null) {
            BaseType = baseType;
            Priority = priority;

            // Clearing first keeps arguments and children of the old base type from surviving the
            // change. Calculator is replaced, not cleared, so earlier references to it keep the
            // old content.
            Args.Clear();
            ChildItems.Clear();
            Calculator = new CalculatorMeta();

            if (baseItemMeta != null) {
                foreach (var arg in baseItemMeta.Args) {
                    Args.Add(arg.Clone());
                }

                foreach (var childItem in baseItemMeta.ChildItems) {
                    ChildItems.Add(childItem.Clone());
                }

                // Cloned without useSaveoutputItemMeta, so even Unit arguments are copied rather
                // than shared with the template.
                Calculator = baseItemMeta.Calculator.Clone();
            }
        }

        internal MeasureItem CreateItem(IMeasureItem parent) {
            return MeasureItemFactory.CreateMeasureItem(this, parent);
        }

        /// <summary>
        /// 试着获取指定名称的参数
        /// </summary>
        /// <param name="argKey"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal bool TryGetArgValue(string argKey, out string value) {
            var measureParam = Args.TryGetItem(argKey);
            if (measureParam != null) {
                value = measureParam.Value;
                return true;
            }

            // A missing argument yields an empty string, not null, together with false.
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// 试着获取指定名称的参数
        /// </summary>
        /// <param name="argKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal string GetArgValue(string argKey, string defaultValue) {
            var value = defaultValue;

            var measureParam = Args.TryGetItem(argKey);
            if (measureParam != null) {
                // A found parameter's Value wins even when it is null or empty; defaultValue
                // applies only when the name is absent.
                value = measureParam.Value;
            }

            return value;
        }

        /// <summary>
        /// 试着获取指定名称的参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal T GetArgValue<T>(string argKey, T defaultValue) {
            Type type = typeof(T);

            var measureParam = Args.TryGetItem(argKey);
            if (measureParam != null) {
                string value = measureParam.Value;

                if (type == typeof(string)) {
                    // Strings return the raw Value with no conversion or fallback.
                    return (T)(object)value;
                }

                if (type == typeof(bool)) {
                    // Only "0" and "1" are mapped directly; "1" gives true. Text such as "True"
                    // falls through to Convert.ChangeType, and "yes" throws there and yields
                    // defaultValue.
                    if (value == "0" || value == "1") {
                        return (T)(object)(value != "0");
                    }
                }

                try {
                    if (type.IsEnum) {
                        // Member names match ignoring case, and numeric text is also accepted by
                        // Enum.Parse. Any parse or conversion failure below returns defaultValue
                        // instead of throwing.
                        return (T)Enum.Parse(type, value, true);
                    }

                    return (T)Convert.ChangeType(value, type);
                } catch {
                    return defaultValue;
                }
            } else {
                return defaultValue;
            }
        }

        /// <summary>
        /// 试着获取指定类型的参数
        /// </summary>             
        /// <param name="argKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal RepetitionType TryGetArgValue(string argKey, RepetitionType defaultValue) {
            var measureParam = Args.TryGetItem(argKey);
            RepetitionType value;
            // A missing argument and a value that MeasureParamConverters cannot parse both yield
            // defaultValue.
            if (measureParam != null && MeasureParamConverters.TryParse(measureParam.Value, out value)) {
                return value;
            }

            return defaultValue;
        }

        internal ItemMeta Clone(bool useSaveoutputItemMeta = false) {
            // BaseType is passed by reference, not copied. The useSaveoutputItemMeta flag is
            // forwarded to every child and to the calculator.
            var clone = new ItemMeta(Name, BaseType, Priority);

            foreach (var arg in Args) {
                clone.Args.Add(arg.Clone());
            }

            foreach (var childItem in ChildItems) {
                clone.ChildItems.Add(childItem.Clone(useSaveoutputItemMeta));
            }

            clone.Calculator = Calculator.Clone(useSaveoutputItemMeta);

            return clone;
        }
    }
}
