/*
 * Extends ConfigTopItem with the calculator settings of an item meta: the outputs it can produce,
 * its primary output, the formulas it supports and the one in use, and arguments that offer a
 * fixed list of values. LoadItem fills all of these once, from Meta.Calculator and Meta.Args,
 * during construction. WorkingFormular writes the chosen formula's name back into the calculator's
 * argument. An item whose meta has no calculator ends with empty lists, a null primary output and
 * no working formula.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System;
using System.Linq;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigItem : ConfigTopItem
    {
        private ConfigFormularItem _workingFormular;
        private readonly NamedList<ConfigOutputItem> _availableOutputs;
        private readonly NamedList<ConfigFormularItem> _supportFormulars;
        private readonly NamedList<ConfigurableArgItem> _configurableArgs; 
        #region Properties (7) 

      

        public INamedList<ConfigOutputItem> AvailableOutputs
        {
            get { return _availableOutputs; }
        }

        /// <summary>
        /// Set only by LoadItem, and whichever output is chosen is also flagged IsIndispensable.
        /// </summary>
        public ConfigOutputItem PrimaryOutputItem { get; private set; }
        
        public INamedList<ConfigFormularItem> SupportFormulars
        {
            get { return _supportFormulars; }
        }

        public ConfigFormularItem WorkingFormular
        {
            get
            {
                return _workingFormular;
            }
            set
            {
                // Assigning null clears the working formula argument.
                if (_workingFormular != value)
                {
                    _workingFormular = value;
                    if (WorkingFormularParam != null)
                    {
                        WorkingFormularParam.Value = _workingFormular?.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Null when the meta has no calculator or the calculator has no working-formula argument;
        /// WorkingFormular then keeps its field without storing the name.
        /// </summary>
        protected MeasureParam WorkingFormularParam
        {
            get
            {
                if (Meta.Calculator != null)
                {
                    MeasureParam param = Meta.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey);
                    return param;
                }
                return null;
            }

        }

        /// <summary>
        /// Same lookup as WorkingFormularParam, applied to the outputs argument.
        /// </summary>
        public MeasureParam OutputsParam
        {
            get
            {
                if (Meta.Calculator != null)
                {
                    MeasureParam param = Meta.Calculator.Args.TryGetItem(MeasureParam.OutputsKey);
                    return param;
                }
                return null;
            }

        }

        public INamedList<ConfigurableArgItem> ConfigurableArgs
        {
            get { return _configurableArgs; }
        }

        

       
        #endregion Properties 

        #region Constructors (1) 

        public ConfigItem(ItemMeta meta)
            : base(meta)
        {
            _availableOutputs = new NamedList<ConfigOutputItem>();
            _supportFormulars = new NamedList<ConfigFormularItem>();
            _configurableArgs = new NamedList<ConfigurableArgItem>();
            LoadItem();
        }


        #endregion Constructors 

        #region Methods (1) 

        // Protected Methods (1) 

        protected void LoadItem()
        {
            if (Meta.Calculator != null)
            {

                foreach ( OutputItemMeta outputItemMeta in Meta.Calculator.AvailableOutputs)
                {
                    // An output is skipped only when it carries an enabled flag whose value does
                    // not parse as true, e.g. "false" or "no"; outputs without the flag are kept.
                    MeasureParam enabledParam = outputItemMeta.Args.TryGetItem(MeasureParam.IsEnabledKey);

                    if (enabledParam!=null)
                    {
                        bool parsed = true;
                        if (!(bool.TryParse(enabledParam.Value,out parsed)&& parsed))
                        {

                            continue;
                        }

                    }
                    ConfigOutputItem configOutputItem = new ConfigOutputItem(outputItemMeta, this);


                    _availableOutputs.Add(configOutputItem);
                }
                // Example: a stored primary "Area" that is among the available outputs wins.
                // Otherwise the first output with IsSelected set is used, and if none is selected
                // there is no primary output. A stored name whose output was skipped above falls
                // through to the selected rule.
                MeasureParam param = Meta.Calculator.Args.TryGetItem(MeasureParam.PrimaryOutputKey);
                if (param != null && !string.IsNullOrEmpty(param.Value)
                       && _availableOutputs.ContainsKey(param.Value))
                {
                    PrimaryOutputItem = AvailableOutputs.GetItem(param.Value);
                }
                else
                {
                    var availableselected=_availableOutputs.FindAll(x => x.IsSelected);
                    if (availableselected.Count() > 0)
                    {
                        PrimaryOutputItem = availableselected.FirstOrDefault();
                    }
                    else
                    {
                        PrimaryOutputItem = null;
                    }
                       
                }
                if (PrimaryOutputItem != null)
                {
                    PrimaryOutputItem.IsIndispensable = true;
                }
                // Every calculator formula is listed; no enabled flag is checked here.
                foreach (FormularMeta formularMeta in Meta.Calculator.AvailableFormulars)
                {
                    _supportFormulars.Add(new ConfigFormularItem(formularMeta));
                }
                if (_supportFormulars.Count > 0 && WorkingFormularParam != null)
                {
                    // An unknown stored formula name gives null, which leaves no working formula.
                    WorkingFormular = _supportFormulars.TryGetItem(WorkingFormularParam.Value);
                }               
               

                // Example: an argument "Unit" becomes configurable when Meta.Args also holds
                // "Unit" followed by ArgMetaPostfixKey, and that companion supplies the allowed
                // values. An entry whose name or companion name is already in the list is not
                // added again.
                foreach (var param1 in Meta.Args)
                {
                    MeasureParam metaparam = Meta.Args.TryGetItem(param1.Name + MeasureParam.ArgMetaPostfixKey);
                    if (metaparam != null && !_configurableArgs.ContainsKey(param1.Name)
                        && !_configurableArgs.ContainsKey(metaparam.Name))
                    {
                        _configurableArgs.Add( new ConfigurableArgItem(param1,metaparam));
                    }
                }
            }
        }
        #endregion Methods 
    }
}
