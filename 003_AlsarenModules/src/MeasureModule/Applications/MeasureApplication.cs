/*
 * Groups the seven measure modes of one scan application and tracks which of them is current. The
 * constructor builds every mode and puts it into Modes. Setting CurrentMode deactivates the
 * outgoing mode's current item, activates the incoming one's, then raises CurrentModeChanged.
 * EqualsToScanApplication matches this definition against a scanner application, and Register is
 * passed down to every mode.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.MeasureModule.Applications
{
    public class MeasureApplication
    {
        private Alsaren.Models.Base.Visuals.IVisual _scanVisual;
        private MeasureMode _currentMode;

        public string Category { get; private set; }

        public string Description { get; private set; }

        public INamedList<string, MeasureMode> Modes { get; private set; }

        public string ReferenceId { get; private set; }

        public string Id { get; private set; }

        public string Probe { get; private set; }

        public DefinitionPriorityEnum Priority { get; private set; }

        public MeasureMode Tisse { get; private set; }

        public MeasureMode Flow { get; private set; }

        public MeasureMode TissueTM { get; private set; }

        public MeasureMode Doppler { get; private set; }

        public MeasureMode Undefined { get; private set; }

        public MeasureMode Tissue3D { get; private set; }

        public MeasureMode EI { get; private set; }

        public MeasureMode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                // Only a different mode taken from Modes is accepted; any other value leaves the
                // current mode unchanged and raises no event.
                if (!ReferenceEquals(_currentMode, value) && Modes.Contains(value))
                {
                    // When the registered measure service is not a MeasureServiceImpl, service is
                    // null and items are always deactivated and activated. Otherwise NeedRetain
                    // lets an item stay active across the switch.
                    MeasureServiceImpl service = ServiceManager.Instance.GetService<IMeasureService>() as MeasureServiceImpl;
                    if (_currentMode != null && _currentMode.CurrentFolder != null && _currentMode.CurrentFolder.CurrentItem != null)
                    {
                        if (service == null || !service.NeedRetain(_currentMode.CurrentFolder.CurrentItem))
                        {
                            _currentMode.CurrentFolder.CurrentItem.OnDeActivate();
                        }
                    }

                    // The old mode's item is released before the field changes and the new one is
                    // started after it. Handlers of CurrentModeChanged therefore see the new mode
                    // with its item already initialized.
                    _currentMode = value;
                    if (_currentMode != null && _currentMode.CurrentFolder != null && _currentMode.CurrentFolder.CurrentItem != null)
                    {
                        if (service == null || !service.NeedRetain(_currentMode.CurrentFolder.CurrentItem))
                        {
                            _currentMode.CurrentFolder.CurrentItem.OnActivate();
                            _currentMode.CurrentFolder.CurrentItem.Initialize(null);
                        }
                    }

                    OnCurrentModeChanged();
                }
            }
        }

        public string SpeciesDescription { get; private set; }

        public event EventHandler CurrentModeChanged;

        public MeasureApplication(string id,
            string description,
            string category,
            DefinitionPriorityEnum priority,
            string probe,
            string refId,
            string species)
        {
            this.Id = id;
            this.Description = description;
            this.Category = category;
            this.Priority = priority;
            this.Probe = probe;
            // A null reference id is stored as empty; StringEquals treats null and empty alike in
            // any case.
            this.ReferenceId = refId ?? string.Empty;

            this.Tisse = new MeasureMode("Tissue", this, priority);
            this.Flow = new MeasureMode("Flow", this, priority);
            this.TissueTM = new MeasureMode("TissueTM", this, priority);
            this.Doppler = new MeasureMode("Doppler", this, priority);
            this.Tissue3D = new MeasureMode("Tissue3D", this, priority);
            this.Undefined = new MeasureMode("Undefined", this, priority);
            this.EI = new MeasureMode("EI", this, priority);

            // These names are the same strings as the constants that
            // MeasureModeTypes.ToMeasureModeType returns.
            this.Modes = new NamedList<string, MeasureMode>() { Tisse, Flow, TissueTM, Doppler, Tissue3D, Undefined, EI};
            this.SpeciesDescription = species;
        }

        internal void Register(bool isRegister)
        {
            foreach (MeasureMode mode in this.Modes)
            {
                mode.Register(isRegister);
            }
        }

        #region Private Methods

        public bool EqualsToScanApplication(string probe, ApplicationInfo scanApplication)
        {
            if (scanApplication == null)
            {
                return false;
            }

            // A non-reserved scan application drops the probe argument, so only definitions with a
            // null or empty Probe can match it. For example, probe "P1" against a non-reserved
            // application matches a definition whose Probe is "" but not one whose Probe is "P1".
            if (!scanApplication.IsReserved)
            {
                probe = string.Empty;
            }

            // All four pairs must match: probe, Id, category name against Category, and original
            // id against ReferenceId.
            return StringEquals(probe, this.Probe)
                    && StringEquals(this.Id, scanApplication.Id)
                    && StringEquals(this.Category, scanApplication.CategoryName)
                    && StringEquals(this.ReferenceId, scanApplication.OriginalId);
        }

        private void OnCurrentModeChanged()
        {
            EventHandler handler = this.CurrentModeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private bool StringEquals(string a, string b)
        {
            // The comparison is ordinal and case-sensitive, with null and empty counting as equal:
            // ("", null) gives true, and ("ob", "OB") gives false.
            return (string.Equals(a, b) || (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b)));
        }
        #endregion
        public static bool IsOBApplication(MeasureApplication app)
        {
            // Category "OB" must match exactly, while any category containing "REPRO" counts. So
            // "OB-GYN" gives false and "REPRO_A" gives true.
            return app != null && !string.IsNullOrEmpty(app.Category) && (app.Category == "OB" || app.Category.Contains("REPRO"));
        }
    }
}
