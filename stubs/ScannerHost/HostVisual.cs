// Stand-in for the scanner program's live image (not in the repository): one image with a B mode
// and its area, probe "C5-2", never frozen by hardware.
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule.CustomEventArgs;

namespace ScannerHost
{
    /// <summary>
    /// The live image of the stand-in scanner.
    /// </summary>
    public class HostVisual : ILiveVisual
    {
        private bool _freezed;

        /// <summary>Makes the image with <paramref name="probe"/>.</summary>
        public HostVisual(IProbe probe)
        {
            Probe = probe;
            Tissue = new HostMode(this);
            PrimaryTissueArea = new HostTissueArea(Tissue);
            WorkingModes = new NotificationList<IMode> { Tissue };
            VisualAreas = new NotificationList<IVisualArea> { PrimaryTissueArea };
        }

        /// <summary>Raised when adorners come or go.</summary>
        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornersChanged;

        /// <summary>Raised before the probe changes.</summary>
        public event EventHandler ProbeChanging;

        /// <summary>Raised after the probe changed.</summary>
        public event EventHandler ProbeChanged;

        /// <summary>Raised when the active mode changed.</summary>
        public event EventHandler ActiveModeChanged;

        /// <summary>Raised when the working modes change.</summary>
        public event EventHandler<CollectionChangedArgs<IMode>> WorkingModesChanged;

        /// <summary>Raised before the image is released.</summary>
        public event EventHandler PreRelease;

        /// <summary>Raised when areas come or go.</summary>
        public event EventHandler<CollectionChangedArgs<IVisualArea>> VisualAreasChanged;

        /// <summary>Raised when the image froze or unfroze.</summary>
        public event EventHandler FreezedChanged;

        /// <summary>Raised before the image unfreezes.</summary>
        public event EventHandler<FreezingEventArgs> UnFreezing;

        /// <summary>The adorners drawn.</summary>
        public NotificationList<IAdorner> Adorners { get; } = new NotificationList<IAdorner>();

        /// <summary>The body mark.</summary>
        public BodyPattern BodyPattern { get; set; }

        /// <summary>The B-mode area, the whole screen.</summary>
        public TissueArea PrimaryTissueArea { get; private set; }

        /// <summary>The B mode.</summary>
        public IMode Tissue { get; private set; }

        /// <summary>No flow mode.</summary>
        public IMode Flow => null;

        /// <summary>No cine player.</summary>
        public ICinePlayer CinePlayer => null;

        /// <summary>No functions.</summary>
        public INamedList<IFunction> SupportedFunctions { get; } = new NamedList<IFunction>();

        /// <summary>The probe.</summary>
        public IProbe Probe { get; private set; }

        /// <summary>The B mode.</summary>
        public IMode ActiveMode => Tissue;

        /// <summary>The B mode.</summary>
        public IReadableList<IMode> WorkingModes { get; private set; }

        /// <summary>The B-mode area.</summary>
        public IReadableList<IVisualArea> VisualAreas { get; private set; }

        /// <summary>Always the active image.</summary>
        public bool Active { get; set; } = true;

        /// <summary>Live or frozen.</summary>
        public VisualStates State => _freezed ? VisualStates.FreezedSingle : VisualStates.Live;

        /// <summary>Freezes or unfreezes.</summary>
        public bool Freezed
        {
            get { return _freezed; }
            set
            {
                if (_freezed != value)
                {
                    if (!value)
                    {
                        UnFreezing?.Invoke(this, new FreezingEventArgs());
                    }
                    _freezed = value;
                    FreezedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The stand-in computes nothing.</summary>
        public object ComputeParameter(RecordParams parameter, object input) => null;

        /// <summary>The stand-in keeps no imaging parameters.</summary>
        public void SetParameter(IMode mode, RecordParams parameter, object value)
        {
        }

        /// <summary>Changes the probe, raising the probe events.</summary>
        public void ChangeProbe(IProbe probe)
        {
            ProbeChanging?.Invoke(this, EventArgs.Empty);
            Probe = probe;
            ProbeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
