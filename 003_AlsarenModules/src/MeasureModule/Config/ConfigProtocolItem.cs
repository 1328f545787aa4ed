/*
 * Configuration item that contains other configuration items, one per child meta, created in meta
 * order when the item is constructed.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Config
{
    /// <summary>
    /// 测量协议项
    /// </summary>
    public class ConfigProtocolItem : ConfigItem
    {
        private readonly NamedList<ConfigItem> _childItems;

        public INamedList<ConfigItem> ChildItems => _childItems;

        public ConfigProtocolItem(ItemMeta meta)
            : base(meta)
        {
            _childItems = new NamedList<ConfigItem>();
            LoadProtocolItem();
        }

        #region 方法

        protected void LoadProtocolItem()
        {
            foreach (ItemMeta childItem in Meta.ChildItems)
            {
                // The shared factory picks each child's kind, so nested protocol items are built
                // recursively; metas it rejects return null and are skipped.
                ConfigItem child = ConfigTopItem.CreateConfigItem(childItem);
                if (child != null)
                {
                    _childItems.Add(child);
                }
            }
        }

        #endregion 方法
    }
}
