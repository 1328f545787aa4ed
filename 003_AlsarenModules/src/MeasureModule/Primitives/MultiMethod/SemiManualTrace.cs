/*
 * Multi-method trace item for two base types whose DescriptionPostfix follows the working method's
 * description, with a configured prefix trimmed off. The postfix is recomputed on every
 * WorkingMethodChanged and once at construction.
 */
using System;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using System.Windows;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Modules.RenderModule;
using Alsaren.DataManager.Infrastructure;
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    public class SemiManualTrace : MultiMethodItem {
        public SemiManualTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || (meta.BaseType != MeasureTypes.SemiManualTrace && meta.BaseType !=MeasureTypes.SemiManualTraceByFlowVol)) {
                throw new System.ArgumentException();
            }
            // The handler is also called directly so the postfix is set from the initial working
            // method, not only after a later change.
            WorkingMethodChanged += MultiSemiautoTraceWorkingMethodChanged;
            MultiSemiautoTraceWorkingMethodChanged(null, EventArgs.Empty);
        }
        private void MultiSemiautoTraceWorkingMethodChanged(object sender, EventArgs e) {
            if (WorkingMethod != null) {
                string result = WorkingMethod.Description;
                if (Parent != null)//Parent为空说明正在路基Meta中，获取期描述无意义
                {
                    // With prefix "X", the description "X Trace" gives "Trace". "X Trace Extra"
                    // also gives "Trace", since only the second word is kept. "Y Trace" is kept
                    // whole.
                    var param = Meta.Args.TryGetItem(MeasureParam.PrefixKey);
                    if (param != null && !string.IsNullOrEmpty(param.Value)) {
                        string[] splitCollection = WorkingMethod.Description.Split(' ');
                        if (splitCollection.Length > 1 && splitCollection[0].Equals(param.Value))
                            result = splitCollection[1];
                    }
                }
                DescriptionPostfix = result;
            }
        }
        public static SemiManualTrace Create(ItemMeta meta, IMeasureItem parent) {
            return new SemiManualTrace(meta, parent);
        }
    }
}
