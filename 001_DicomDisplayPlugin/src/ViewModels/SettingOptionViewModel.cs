/*
 * Wraps setting parameters as bindable view models for string, bool and int values. Each subclass
 * reads and writes the wrapped parameter's Value directly and records the value it finds at
 * construction as DefaultValue. It raises a change only when the value really differs. With
 * AutoSave on, each real change asks the system setting manager to save the user common settings;
 * otherwise the owner saves through SaveValue. SetToSavedValue goes through the Value setter,
 * while ResetValue writes the parameter directly.
 */
using DicomDisplayPlugin.Manager;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    using System;
    using Managers;

    /// <summary>
    /// SettingOptionViewModel base, all setting items will contains a value tite property
    /// </summary>
    /// <seealso cref="Alsaren.IUS.Common.Client.ViewModels.ViewModel" />
    /// <seealso cref="DicomDisplayPlugin.ViewModels.ISettingOptionViewModel" />
    public abstract class SettingOptionViewModel<T> : ViewModel, ISettingOptionViewModel where T : IParameter
    {
        #region Fields

        /// <summary>
        /// The wrapped parameter; every Value read and write in the subclasses goes to it.
        /// </summary>
        protected readonly T Parameter;

        #endregion Fields

        #region Properties

        /// <summary>
        /// If value changed, trigger save value
        /// </summary>
        public bool AutoSave
        {
            get;
            set;
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingOptionViewModel{T}"/> class.
        /// </summary>
        protected SettingOptionViewModel(T parameter)
        {
            // AutoSave starts off, so changes stay unsaved until the owner turns it on or calls
            // SaveValue.
            AutoSave = false;
            Parameter = parameter;
            // Description is the parameter's Name, or null when no parameter is given.
            Description = parameter?.Name;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Asks the system setting manager to save the user common settings; the call names no
        /// parameter, so that manager decides what is written.
        /// </summary>
        public void SaveValue()
        {
            AppManager.Instance.GetManager<ISystemSettingManager>().SaveUserCommonSetting();
        }

        /// <summary>
        /// Overridden by each subclass to load Parameter.SavedValue; the base does nothing.
        /// </summary>
        public virtual void SetToSavedValue()
        {
        }

        /// <summary>
        /// Calls ChangeSavedValue on the parameter; SetToSavedValue in the subclasses later reads
        /// Parameter.SavedValue.
        /// </summary>
        public void UpdateSavedValue()
        {
            Parameter.ChangeSavedValue();
        }

        /// <summary>
        /// Overridden by each subclass to restore DefaultValue; the base does nothing.
        /// </summary>
        public virtual void ResetValue()
        {
        }

        #endregion Methods
    }

    /// <summary>
    /// String setting option
    /// </summary>
    /// <seealso cref="DicomDisplayPlugin.ViewModels.SettingOptionViewModel{T}" />
    public class StringOptionViewModel : SettingOptionViewModel<StringParameter>
    {
        #region Properties

        public string DefaultValue
        {
            get;
            set;
        }

        public string Value
        {
            get
            {
                return Parameter.Value;
            }

            set
            {
                // The static Equals handles null on either side, so changing null to an empty
                // string counts as a change.
                if (!Equals(Parameter.Value, value))
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);

                    if (AutoSave)
                    {
                        SaveValue();
                    }
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StringOptionViewModel"/> class. And initial all property values
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public StringOptionViewModel(StringParameter parameter) : base(parameter)
        {
            // DefaultValue is the parameter's value at construction, not a separate stored
            // default; ResetValue returns to it.
            DefaultValue = Parameter.Value;
        }
        
        #endregion Constructors

        #region Methods

        public override void ResetValue()
        {
            // Writes the parameter directly, bypassing the Value setter, so no change notification
            // is raised and AutoSave does not save.
            Parameter.Value = DefaultValue;
        }

        public override void SetToSavedValue()
        {
            // Goes through Value, so a saved value that differs raises a change and is saved when
            // AutoSave is on.
            Value = Parameter.SavedValue;
        }

        #endregion Methods
    }

    /// <summary>
    /// Boolean setting option
    /// </summary>
    /// <seealso cref="DicomDisplayPlugin.ViewModels.SettingOptionViewModel{T}" />
    public class BoolOptionViewModel : SettingOptionViewModel<BoolParameter>
    {
        #region Properties

        public bool DefaultValue
        {
            get;
            set;
        }

        public bool Value
        {
            get
            {
                return Parameter.Value;
            }

            set
            {
                // Same pattern as the string option, comparing with !=.
                if (Parameter.Value != value)
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);

                    if (AutoSave)
                    {
                        SaveValue();
                    }
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolOptionViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public BoolOptionViewModel(BoolParameter parameter) : base(parameter)
        {
            DefaultValue = Parameter.Value;
        }

        #endregion Constructors

        #region Methods

        public override void ResetValue()
        {
            // A direct write, as in the string option: no notification and no auto-save.
            Parameter.Value = DefaultValue;
        }

        public override void SetToSavedValue()
        {
            // Goes through Value, so notification and auto-save apply to a differing saved value.
            Value = Parameter.SavedValue;
        }

        #endregion Methods
    }


    /// <summary>
    /// Integer setting option
    /// </summary>
    /// <seealso cref="DicomDisplayPlugin.ViewModels.SettingOptionViewModel{T}" />
    public class IntOptionViewModel : SettingOptionViewModel<IntParameter>
    {
        #region Properties

        public int DefaultValue
        {
            get;
            set;
        }

        public int Value
        {
            get
            {
                return Parameter.Value;
            }

            set
            {
                // Same pattern as the other options; an equal value changes nothing and saves
                // nothing.
                if (Parameter.Value != value)
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);

                    if (AutoSave)
                    {
                        SaveValue();
                    }
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IntOptionViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public IntOptionViewModel(IntParameter parameter) : base(parameter)
        {
            DefaultValue = Parameter.Value;
        }

        #endregion Constructors

        #region Methods

        public override void ResetValue()
        {
            // A direct write that raises no notification and skips AutoSave.
            Parameter.Value = DefaultValue;
        }

        public override void SetToSavedValue()
        {
            // Goes through Value, so notification and auto-save apply to a differing saved value.
            Value = Parameter.SavedValue;
        }

        #endregion Methods
    }

}
