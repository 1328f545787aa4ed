/*
 * Identifies one worksheet column by a Guid and tracks whether it is working; ValueRow.OnUpdate
 * reads only working columns. Each real change of IsWorking first calls the owning FeatureNode's
 * OnWorkingItemsChanged and then raises IsWorkingChanged.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public class WorkSheetColumn : INamedObject<Guid>
    {
        /// <summary>
        /// Starts false, so a new column is not working until it is set.
        /// </summary>
        private bool _isWorking;

        private readonly FeatureNode _parent;

        public event EventHandler IsWorkingChanged;

        internal WorkSheetColumn(FeatureNode parent, Guid guid)
        {
            _parent = parent;
            Name = guid;
        }

        public Guid Name
        {
            get;
            private set;
        }

        public bool IsWorking
        {
            get
            {
                return _isWorking;
            }
            set
            {
                if (_isWorking != value)
                {
                    _isWorking = value;
                    OnIsWorkingChanged();
                }
            }
        }

        private void OnIsWorkingChanged()
        {
            _parent.OnWorkingItemsChanged();
            
            if (IsWorkingChanged != null)
                IsWorkingChanged(this, EventArgs.Empty);
        }
    }
}
