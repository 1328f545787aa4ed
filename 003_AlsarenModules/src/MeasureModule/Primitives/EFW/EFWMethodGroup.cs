/*
 * Base for groups of fetal weight estimation methods. A subclass supplies the matching logic, the
 * items each method depends on and the estimate itself, while this class holds the candidate list,
 * the preferred method and the current working method. The constructor fills the candidates only
 * when the product specification enables the feature, and the first candidate becomes the root
 * preference. Setting WorkingMethod raises WorkingMethodChanged only when the value really
 * changes. Subclasses build their results through CreateWeightValue, which rounds the weight and
 * takes the display unit from the measure settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW {
    internal abstract class EFWMethodGroup:IEFWMethodGroup {
        /// <summary>
        /// Starts at MeasureTypes.None, so the first assignment of any other method raises
        /// WorkingMethodChanged.
        /// </summary>
        private BaseType _workingMethod = MeasureTypes.None;

        public event EventHandler WorkingMethodChanged;
        internal ParameterDefaultValue DefaultPreferMethod {
            get;
            private set;
        }
        internal BaseType PreferMethod {
            get {
                return (BaseType)DefaultPreferMethod.DefaultValue;
            }
        }
        public string AuthorName {
            get;
            private set;
        }
        public IReadableList<BaseType> CandidateMethods {
            get;
            private set;
        }
        public BaseType WorkingMethod {
            get {
                return _workingMethod;
            }
            set {
                if (_workingMethod != value) {
                    _workingMethod = value;
                    OnWorkingMethodChanged();
                }
            }
        }
        
        /// <summary>
        /// True when the effective DefaultValue differs from the value stored at Root priority.
        /// </summary>
        internal bool HasUserDefinePrefer {
            get {
                return !(DefaultPreferMethod.GetPriorityValue(ParameterMetaPriorities.Root) == DefaultPreferMethod.DefaultValue);
            }
        }

        protected EFWMethodGroup(string authorName,
            IEnumerable<BaseType> methods) {
            // The flag defaults to true when the specification entry is missing. In the enabled
            // branch, methods must hold at least one entry because index 0 is read for the root
            // preference. In the disabled branch the candidate list stays empty, so
            // GetDependentItems() returns an empty list and no root preference is set.
            if (ResourceManager.GetValue("Product-GeneralSpecification","SupportEFW",true)) {
                CandidateMethods = new NotificationList<BaseType>(methods);
                DefaultPreferMethod = new ParameterDefaultValue();
                DefaultPreferMethod.SetPriorityValue(ParameterMetaPriorities.Root, CandidateMethods[0]);
            }
            else {
                CandidateMethods = new NotificationList<BaseType>();
                DefaultPreferMethod = new ParameterDefaultValue();
            }
            AuthorName = authorName;
        }
        public abstract BaseType GetMatchedMethod(IEnumerable<string> items);
        public abstract IReadableList<string> GetDependentItems(BaseType method);
        /// <summary>
        /// NaN passes through unrounded. Any other value is rounded to ResultDigits with midpoints
        /// going away from zero, so 1234.25 with 1 digit becomes 1234.3. The given unit stays as
        /// Unit, and TargetUnit comes from the EFWUnit setting.
        /// </summary>
        protected FloatValue CreateWeightValue(float value, Unit unit = Unit.Gram) {
            if (!float.IsNaN(value)) {
                value = (float)Math.Round(value, ServiceManager.Instance.GetService<IMeasureService>().Settings.ResultDigits, MidpointRounding.AwayFromZero);
            }   
            var efwUnitStr = ServiceManager.Instance.GetService<IMeasureService>().Settings.EFWUnit;

            var _efwUnit = ParseEFWUnit(unit, efwUnitStr);
            return new FloatValue("EFW") {
                Description = "EFW",
                Value = value,
                Unit = unit,
                TargetUnit = _efwUnit
            };
        }
        /// <summary>
        /// Builds the union of dependent items across all candidates, in first-seen order with
        /// duplicates dropped. If candidate A needs x and y and candidate B needs y and z, the
        /// result is x, y, z.
        /// </summary>
        public IReadableList<string> GetDependentItems() {
            NotificationList<string> dependents = new NotificationList<string>();
            foreach(var method in CandidateMethods) {
                foreach(var item in GetDependentItems(method)) {
                    if(!dependents.Contains(item)) {
                        dependents.Add(item);
                    }
                }
            }

            return dependents;
        }
        public abstract FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents);
      
        protected virtual void OnWorkingMethodChanged() {
            if (WorkingMethodChanged != null) {
                WorkingMethodChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Matching ignores case. "auto" keeps the source unit, "g" and "kg" force grams or
        /// kilograms, and any other text falls back to grams.
        /// </summary>
        private Unit ParseEFWUnit(Unit srcUnit, string efwUnit) {
            Unit efw;
            if (efwUnit.Equals("auto", StringComparison.InvariantCultureIgnoreCase)) {
                efw = srcUnit;
            }
            else if (efwUnit.Equals("g", StringComparison.InvariantCultureIgnoreCase)) {
                efw = Unit.gram;
            }
            else if (efwUnit.Equals("kg", StringComparison.InvariantCultureIgnoreCase)) {
                efw = Unit.kilograms;
            }
            else {
                efw = Unit.gram;
            }
            return efw;
        }
    }    
}
