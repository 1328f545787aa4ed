using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.CustomEventArgs;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// One image of the scanner (live or frozen) with its modes, areas and adorners.
    /// </summary>
    public interface IVisual
    {
        /// <summary>The adorners drawn on the image.</summary>
        NotificationList<IAdorner> Adorners { get; }

        /// <summary>Raised when adorners come or go.</summary>
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornersChanged;

        /// <summary>The body mark shown on the image.</summary>
        BodyPattern BodyPattern { get; set; }

        /// <summary>The main tissue area.</summary>
        TissueArea PrimaryTissueArea { get; }

        /// <summary>The tissue (B) mode.</summary>
        IMode Tissue { get; }

        /// <summary>The flow (colour) mode, or null.</summary>
        IMode Flow { get; }

        /// <summary>The cine player.</summary>
        ICinePlayer CinePlayer { get; }

        /// <summary>The functions the image supports, by name.</summary>
        INamedList<IFunction> SupportedFunctions { get; }

        /// <summary>Computes a host parameter (a flow profile ...) from <paramref name="input"/>.</summary>
        object ComputeParameter(RecordParams parameter, object input);

        /// <summary>Sets an imaging parameter of <paramref name="mode"/>.</summary>
        void SetParameter(IMode mode, RecordParams parameter, object value);

        /// <summary>The probe of the image.</summary>
        IProbe Probe { get; }

        /// <summary>Raised before the probe changes.</summary>
        event EventHandler ProbeChanging;

        /// <summary>Raised after the probe changed.</summary>
        event EventHandler ProbeChanged;

        /// <summary>The mode being worked on.</summary>
        IMode ActiveMode { get; }

        /// <summary>Raised when the active mode changed.</summary>
        event EventHandler ActiveModeChanged;

        /// <summary>The modes shown.</summary>
        IReadableList<IMode> WorkingModes { get; }

        /// <summary>Raised when the working modes change.</summary>
        event EventHandler<CollectionChangedArgs<IMode>> WorkingModesChanged;

        /// <summary>Raised before the image is released.</summary>
        event EventHandler PreRelease;

        /// <summary>The areas of the image.</summary>
        IReadableList<IVisualArea> VisualAreas { get; }

        /// <summary>Raised when areas come or go.</summary>
        event EventHandler<CollectionChangedArgs<IVisualArea>> VisualAreasChanged;

        /// <summary>True while the image is the active one.</summary>
        bool Active { get; set; }

        /// <summary>The image's state.</summary>
        VisualStates State { get; }

        /// <summary>True while frozen; setting it freezes or unfreezes.</summary>
        bool Freezed { get; set; }

        /// <summary>Raised when <see cref="Freezed"/> changed.</summary>
        event EventHandler FreezedChanged;

        /// <summary>Raised before the image unfreezes.</summary>
        event EventHandler<FreezingEventArgs> UnFreezing;
    }
}
