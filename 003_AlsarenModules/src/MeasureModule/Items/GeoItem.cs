/*
 * Specializes a measure item for items whose result is a geometry feature of type T, keeping that
 * feature in GeoFeature and exposing it through the base Feature property. Initialization,
 * deactivation and deselection each reset the caliper first. Execution lets the base class run,
 * then recalculates through the calculator, passing the point information when the calculator
 * accepts it. Undo requests either roll back one step and recalculate, detach the geometry, or
 * detach it and also drop the feature.
 */
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// 测量项中"几何对象"的抽象类, 此类包含"几何对像", 比如可以是Distance等
    /// </summary>
    public abstract class GeoItem<T> : MeasureItem
        where T : GeometryFeature
    {
        #region internals
        /// <summary>
        /// 包含的"几何对象"
        /// </summary>
        protected internal T GeoFeature { get; set; }
        #endregion

        #region protected
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="parent"></param>
        protected GeoItem(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent) { }

        /// <summary>
        /// 構造函式
        /// </summary>
        protected GeoItem() { }

        protected internal override MeasuredFeature Feature
        {
            get
            {
                return GeoFeature;
            }
            set
            {
                // A value that is not a T is stored as null, so the base class reads back null
                // after assigning a feature of another type.
                GeoFeature = value as T;
            }
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            #region caliper
            CaliperExtension.ResetCaliper();
            #endregion
            // A null feature or one of the wrong type reaches the typed overload as default(T), so
            // overrides have to cope with a null start.
            if (measuredFeature is T)
            {
                return OnInitialize(measuredFeature as T);
            }
            else
                return OnInitialize(default(T));
        }

        protected virtual bool OnInitialize(T measuredFeature)
        {
            State = ItemStates.Waiting;
            return true;
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            switch (action)
            {
                case UnExecuteAction.OneStep:
                    OnUnExecuteOneStep();
                    // Recalculation runs only when both a feature and a calculator exist, and only
                    // after the subclass hook has removed its last step.
                    if (GeoFeature != null && Calculator != null)
                    {
                        Calculator.Calculate();
                    }
                    break;

                case UnExecuteAction.AllSteps:
                    if (GeoFeature != null)
                    {
                        GeoFeature.DetachGeometry();
                        // Unlike GeometryOnly, undoing all steps also drops the feature, so a
                        // later Feature read returns null.
                        GeoFeature = null;
                    }
                    break;

                case UnExecuteAction.GeometryOnly:
                    if (GeoFeature != null)
                    {
                        GeoFeature.DetachGeometry();
                    }
                    break;
            }
        }

        protected virtual void OnUnExecuteOneStep() { }

        /// <summary>
        /// 测量项设置为deactive
        /// </summary>
        protected internal override void OnDeActivate()
        {
            #region caliper
            CaliperExtension.ResetCaliper();
            if (this.GeoFeature != null)
            {
                // This runs before base.OnDeActivate, which clears Feature; after that call the
                // feature could no longer be reached here.
                this.GeoFeature.ActivePointIndex = -1;
            }
            #endregion
      
            base.OnDeActivate();
        }

        protected internal override void OnUnSelected()
        {
            #region caliper
            CaliperExtension.ResetCaliper();
            #endregion
            base.OnUnSelected();
        }

        #region allow custom process
        protected override void OnExecuted(Alsaren.Modules.RenderModule.PointInfo args)
        {
            base.OnExecuted(args);
            if (this.GeoFeature != null && Calculator != null)
            {
                #region caliper
                IGeoCalculator gc = Calculator as IGeoCalculator;
                if (null != gc)
                {
                    // A geometry calculator gets the point information and its processors are run
                    // explicitly; any other calculator gets a plain Calculate call.
                    gc.Calculate(args);
                    Calculator.ExecuteProcessors();
                }
                else
                    Calculator.Calculate();
                #endregion
            }
        }
        #endregion

        #endregion
    }
}
