/*
 * Configuration item offering several alternative calculation methods, each built from a child
 * meta named in the item's available-methods parameter. The chosen working method is restored from
 * a stored name at construction, and every later change of it is written back to that same
 * parameter.
 */
using System.Linq;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigMultiMethodItem : ConfigItem
    {
        /// <summary>
        /// 默认的计算方法
        /// </summary>
        private ConfigItem _workingMethod;
        /// <summary>
        /// 可替换的方法列表
        /// </summary>
        private readonly NamedList<ConfigItem> _availableMethods;

        /// <summary>
        /// 可替换的方法列表。
        /// </summary>
        public INamedList<ConfigItem> AvailableMethods => _availableMethods;

        /// <summary>
        /// 默认使用方法
        /// </summary>
        public ConfigItem WorkingMethod
        {
            get => _workingMethod;
            set
            {
                // Setting the same instance does nothing; setting null clears the field but leaves
                // the stored name unchanged.
                if (!ReferenceEquals(_workingMethod, value))
                {
                    _workingMethod = value;
                    ChangedDefaultMethodParam(_workingMethod);
                }
            }
        }

        #region ctors

        public ConfigMultiMethodItem(ItemMeta meta)
            : base(meta)
        {
            _availableMethods = new NamedList<ConfigItem>();
            LoadMultiMethodItem();
        }

        #endregion ctors

        #region 公共方法

        protected void LoadMultiMethodItem()
        {
            // 可替换的方法列表
            MeasureParam methodsParam = Meta.Args.TryGetItem(MeasureParam.AvailableMethodsKey);
            // availableMethods
            if (methodsParam != null)
            {
                string[] strArray = methodsParam.Value.Split(';');
                // Names are split on semicolons and looked up among the child metas; names without
                // a matching child are skipped, and the list keeps the stored order.
                foreach (string str in strArray)
                {
                    ItemMeta sChildMeta = Meta.ChildItems.TryGetItem(str);
                    if (sChildMeta != null)
                    {
                        _availableMethods.Add(ConfigTopItem.CreateConfigItem(sChildMeta));
                    }
                }

                MeasureParam defaultMethodParam = Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey);
                // Without a stored working-method parameter the working method stays null even
                // when methods exist. An unknown stored name falls back to the first method, and
                // because the setter is used, the parameter is then overwritten with that method's
                // name.
                if (_availableMethods.Count() > 0 && defaultMethodParam != null)
                {
                    WorkingMethod = _availableMethods.TryGetItem(defaultMethodParam.Value) ?? _availableMethods.FirstOrDefault();
                }
            }
        }
        #endregion 公共方法

        #region 方法

        private void ChangedDefaultMethodParam(ConfigItem method)
        {
            if (method != null)
            {
                MeasureParam defaultMethodParam = Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey);
                if (defaultMethodParam != null)
                {
                    defaultMethodParam.Value = method.Name;
                }
            }
        }

        #endregion 方法
    }
}
