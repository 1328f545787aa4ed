/*
 * Declares the measurement service and an internal results lookup. The service exposes measure
 * applications and the working one, named FetusNode results, obstetric and auto-measure providers,
 * settings and a depth value. It has change events for the working application, applications,
 * state, running flag, results and current item. Paths come from a caller-registered Func<bool,
 * string>, and GetPath takes the same kind of bool, named isPreset.
 */
using System;
using System.Collections.Generic;

using Alsaren.Models.Base;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.MeasureModule
{
    public interface IMeasureService
    {
        /// <summary>
        /// Read-only here; DepthChanged is its only notification.
        /// </summary>
        FloatValue Depth { get; }

        event EventHandler DepthChanged;

        BaseState State { get; }

        MeasureApplication WorkingApplication { get; }

        bool IsShowResults { get; }

        bool IsShowMeasureUI { get; }

        IReadableList<MeasureApplication> Applications
        {
            get;
        }

        INamedList<FetusNode> Results
        {
            get;
        }

        bool IsMeasureRunning
        {
            get;
            set;
        }

        /// <summary>
        /// Settable like IsMeasureRunning, but unlike that property it has no change event in this
        /// interface.
        /// </summary>
        bool IsChangingFrame { get; set; }

        IObstetricDataProvider ObstetricDataProvider
        {
            get;
        }

        IAutoMeasureProvider AutoMeasureProvider
        {
            get;
        }

        FlowVelocityProfile FlowVelocityProfile { get; }

        IMeasurementSettings Settings { get; }

        event EventHandler CurrentItemChanged;

        event EventHandler VisibilityChanged;

        /// <summary>
        /// Subscribers must use the event name exactly as spelled here.
        /// </summary>
        event EventHandler WorkingAppplicationChanged;

        event EventHandler<CollectionChangedArgs<MeasureApplication>> ApplicationsChanged;

        event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        event EventHandler IsMeasureRunningChanged;

        event EventHandler<CollectionChangedArgs<FetusNode>> ResultsChanged;

        void Rotate(int delta);

        /// <summary>
        /// cancelled defaults to false, so a call that passes only the application is the
        /// non-cancelled form.
        /// </summary>
        void SaveMeasureApplication(MeasureApplication measureApplication, bool cancelled = false);

        void ReselectCurrentItem();

        void PauseMeasuring();

        void ResumeMeasuring();

        /// <summary>
        /// 注册一个路径获取的方法，传入的参数是获取 exam 下的路径还是 preset 的路径
        /// 返回相应的路径
        /// </summary>
        /// <param name="pathGetter"></param>
        void RegisterPathGetter(Func<bool, string> pathGetter);

        string GetPath(bool isPreset);

        /// <summary>
        /// 删除最顶端的测量（要求传入的Feature必须是最顶端的）
        /// </summary>
        /// <param name="feature"></param>
        void DeleteTopFeature(IMeasuredFeature feature);

        /// <summary>
        /// TJF流程中，根据切面的幅度获取扫查节点中绑定的节点，如果当前工作的扫查节点为空，则返回空
        /// </summary>
        /// <returns></returns>
        ScanNode GetScanNode();

        /// <summary>
        /// Settable and separate from the read-only IsShowResults; the two are distinct members.
        /// </summary>
        bool IsMeasureResultVisible { get; set; }

        /// <summary>
        /// Same parameterless signature as IMeasureItem.ChangeActiveIndex.
        /// </summary>
        void ChangeActiveIndex();
    }

    /// <summary>
    /// Internal to this assembly, so only code inside it can reach fetus nodes and concrete
    /// features through this interface.
    /// </summary>
    internal interface IMeasuredResults
    {
        /// <summary>
        /// 尝试获取一个胎儿节点，如果没有该节点，返回空
        /// </summary>
        /// <param name="fetusIndex"></param>
        /// <returns></returns>
        FetusNode TryGetFetusNode(int fetusIndex);

        /// <summary>
        /// Takes interface-typed features but returns the concrete MeasuredFeature type.
        /// </summary>
        MeasuredFeature GetLast(List<IMeasuredFeature> featureList);
    }
}
