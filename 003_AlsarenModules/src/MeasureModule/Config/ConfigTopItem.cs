/*
 * Top-level wrapper around an item meta that exposes its name, description and categories, and
 * hosts the factory that turns a meta into the matching configuration item.
 * CreateConfigDetailModel builds a new configuration model for the wrapped meta on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigTopItem : INamedObject<string>
    {
        protected readonly ItemMeta Meta;
        /// <summary>
        /// 进阶測量,設置項需要的Categories
        /// </summary>
        public IList<string> Categories { get; set; }

        public string Description { get; private set; }

        public string Name => Meta.Name;

        /// <summary>
        /// 是否需要进行参数配置。
        /// 当参数需要配置时，需可以显示配置编辑器
        /// </summary>
        public bool NeedConfig => IsAnyConfigable(Meta);

        public ConfigTopItem(ItemMeta meta)
        {
            if (meta == null) throw new ArgumentNullException();
            Meta = meta;
            MeasureParam descriptionParam = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            // A description parameter wins even when its value is empty; Categories stays null
            // when no non-empty categories parameter is stored.
            Description = descriptionParam != null ? descriptionParam.Value : Name;
            MeasureParam categories = Meta.Args.TryGetItem(MeasureParam.CategoriesKey);
            if (categories != null && !string.IsNullOrEmpty(categories.Value))
            {
                Categories = categories.Value.Split(';').ToList();
            }
        }

        public ConfigItem CreateConfigDetailModel()
        {
            return CreateConfigItem(Meta);
        }

        #region 公共静态方法

        /// <summary>
        /// 根据meta创建视图实体
        /// </summary>
        /// <param name="meta">数据实体</param>
        /// <returns>配置模型</returns>
        public static ConfigItem CreateConfigItem(ItemMeta meta)
        {
            // Metas without a base type yield null. The multi-method check comes first, so a
            // multi-method meta with children still becomes a ConfigMultiMethodItem; otherwise any
            // child makes a protocol item.
            if (meta == null || meta.BaseType == null) return null;

            if (meta.BaseType.IsMultiMethod)
            {
                return new ConfigMultiMethodItem(meta);
            }
            if (meta.ChildItems.Count > 0)
            {
                return new ConfigProtocolItem(meta);
            }

            return new ConfigItem(meta);
        }
        #endregion 公共静态方法

        #region 方法

        private bool IsAnyConfigable(ItemMeta meta)
        {
            // Configuration is reported as needed whenever the meta has a base type.
            if (meta.BaseType == null) return false;
            return true;
        }
        #endregion 方法
    }
}
