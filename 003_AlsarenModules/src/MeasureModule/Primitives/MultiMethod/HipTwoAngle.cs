/*
 * Multi-method hip angle item that keeps a list of growth type labels and can write a chosen label
 * into the working method's "Type" output. Execution is refused in display modes the base type
 * does not support. Each initialization empties the label list before the base class runs.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using static Alsaren.Modules.MeasureModule.Primitives.Angle;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    public class HipTwoAngle : MultiMethodItem {
        public const string TypeI = "Type I";
        public const string TypeIIa = "Type IIa";
        public const string TypeIIb = "Type IIb";
        public const string TypeIIIa = "Type IIIa";
        public const string TypeIIIb = "Type IIIb";
        public const string TypeIV = "Type IV";

        public NotificationList<string> GrowthTypeCandidates {
            get;
            private set;
        }
        /// <summary>
        /// Does nothing when there is no working method, its feature is null, or its calculator has
        /// no output named "Type". Otherwise the label becomes that output's value.
        /// </summary>
        public void UpdateGrowthType(string type) {
            if (WorkingMethod!=null&&WorkingMethod.Feature!=null) {
                var output = WorkingMethod.Calculator.Outputs.FirstOrDefault(x => x.Name == "Type");
                if(output!=null) {
                    WorkingMethod.Feature.UpdateValue(output,type);
                }
            }
        }
        /// <summary>
        /// Returning false without calling the base skips all base handling for points coming from
        /// unsupported modes.
        /// </summary>
        protected override bool OnExecute(PointInfo args) {
            if(!BaseType.SupportedModes.Contains(args.VisualArea.Mode.ModeType)) {
                return false;
            }
            return base.OnExecute(args);
        }
        internal HipTwoAngle(ItemMeta meta, IMeasureItem parent): base(meta,parent) {
            GrowthTypeCandidates = new NotificationList<string>();
        }
        /// <summary>
        /// The list is cleared first so labels from a previous measurement do not linger once the
        /// base class initializes the new feature.
        /// </summary>
        protected override bool OnInitialize(MeasuredFeature measuredFeature) {
            GrowthTypeCandidates.Clear();
            return base.OnInitialize(measuredFeature);
        }
        /// <summary>
        /// The BaseType check lives here rather than in the constructor, so only Create enforces
        /// it.
        /// </summary>
        internal static HipTwoAngle Create(ItemMeta meta, IMeasureItem parent) {
            if(meta ==null ||meta.BaseType !=MeasureTypes.HipTwoAngle) {
                throw new ArgumentException();
            }
            return new HipTwoAngle(meta, parent);
        }
    }
}
