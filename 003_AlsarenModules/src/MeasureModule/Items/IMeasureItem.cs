/*
 * Declares a named measure item placed in a tree through Parent and Root. It carries an ItemMeta,
 * an ICalculator and a current IMeasuredFeature, and reports BaseState changes through
 * StateChanged. Execute takes a PointInfo, Initialize takes an existing feature, and Reload takes
 * nothing; all three return a bool. Root is typed ITopItem, which itself extends IMeasureItem.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IMeasureItem : INamedObject<string>
    {
        string Description { get; }

        string BriefAnnotation { get; }

        string DescriptionPostfix { get; }

        BaseType BaseType { get; }

        string Path { get; }

        BaseState State { get; }

        DefinitionPriorityEnum Priority { get; }

        IMeasuredFeature Feature { get; }

        ItemMeta Meta { get; }

        ICalculator Calculator { get; }

        ITopItem Root { get; }

        IMeasureItem Parent { get; }

        event EventHandler<StateArgs> StateChanged;

        event EventHandler DescriptionPostfixChanged;

        void DownloadValueFromPreviousItem();

        bool Execute(PointInfo args);

        bool Initialize(IMeasuredFeature measuredFeature);

        bool Reload();

        void ChangeActiveIndex();
    }
}
