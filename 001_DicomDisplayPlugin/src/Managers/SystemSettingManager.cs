/*
 * Holds the plugin's runtime settings: a few values forwarded from the display plugin settings,
 * and a name-keyed table of configuration parameters loaded from two sections. InitializeSetting
 * fills the table from Setting.conf first and then overwrites values from UserCommonSetting.conf,
 * so the user file only adjusts parameters the base file already defined. SaveUserCommonSetting
 * writes the user-adjustable parameters back to UserCommonSetting.conf and asks the measurement
 * manager to refresh its settings. GetParameter and GetValue read from the table, and GetValue
 * converts the stored value to the requested type. InitializeLanguage separately loads embedded
 * translation files and picks the active language.
 */
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.Managers
{
    public class SystemSettingManager : ISystemSettingManager, IDisplayPluginSetting
    {
        #region Field

        private IVidLocalDataManager _localDataManager;

        private IDisplayPluginSetting _displayPluginSetting;

        /// <summary>
        /// Parameter table keyed by parameter name; it is filled by InitializeSetting and stays
        /// empty until then, so earlier lookups return null or the default.
        /// </summary>
        private readonly Dictionary<string, IParameter> _parameters;
        #endregion

        #region

        /// <summary>
        /// These read-only values are fetched from the display plugin settings on every access,
        /// whereas Language and LoggerPath below are copied once in the constructor and can then be
        /// overwritten independently.
        /// </summary>
        public bool AutoPlayCine => _displayPluginSetting.AutoPlayCine;

        public bool AutoDivideVideo => _displayPluginSetting.AutoDivideVideo;

        public bool AIDiagnosis => _displayPluginSetting.AIDiagnosis;

        public int CineInterval => _displayPluginSetting.CineInterval;

        public VidCinePlayMode CinePlayMode => _displayPluginSetting.CinePlayMode;

        public string Language { get; set; }

        public VidImageQuality ImageQuelity => _displayPluginSetting.ImageQuelity;

        public string LoggerPath { get; set; }

        /// <summary>
        /// 图标资源路径
        /// </summary>
        public string ImageResourceFolder => $@"Resources.Icons";

        public string SettingFolder { get; set; }

        /// <summary>
        /// Builds a new list of the current parameter objects on each access, so it is a snapshot
        /// of the table, not a live view.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters => _parameters.Values.ToList();
        #endregion

        public SystemSettingManager(
                IDisplayPluginSetting displayPluginSetting)
        {
            this._displayPluginSetting = displayPluginSetting;
            this._parameters = new Dictionary<string, IParameter>();
            this.Language = displayPluginSetting.Language;
            this.LoggerPath = displayPluginSetting.LoggerPath;
        }

        private void OnFeatureCollectionChanged(object sender, Alsaren.IUS.Common.Args.CollectionChangedArgs<Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Feature> e)
        {
            // Any feature collection change reloads both setting files and resolves the local data
            // manager again.
            InitializeSetting();
        }

        #region Private Methods


        public void InitializeSetting()
        {
            // The data manager must be resolved before the loads, which read through it.
            // Setting.conf must load before UserCommonSetting.conf because the user load only
            // updates entries that already exist.
            _localDataManager = DicomDisplayPlugin.Manager.AppManager.Instance.GetManager<IDicomLocalDataManager>();
            LoadSetting();
            LoadUserCommonSetting();
        }

        public void InitializeLanguage()
        {
            this.InitializeLanguage(_displayPluginSetting.Language);
        }

        public void InitializeLanguage(string currentLanguage)
        {
            var resourcePath = this.GetType().Assembly.GetName().Name;
            // Every supported language gets its translation text if the embedded resource exists;
            // for assembly name A and language L the resource name is A.Common.Languages.L.json,
            // and a missing resource is skipped without error.
            foreach (var item in TranslateHelper.SupportedLanguages)
            {
                var path = $"{resourcePath}.Common.Languages.{item}.json";

                using (var fileStream = this.GetType().Assembly.GetManifestResourceStream(path))
                {
                    if (fileStream != null)
                    {
                        var text = (new StreamReader(fileStream)).ReadToEnd();
                        TranslateHelper.AddLanguageResource(item, text);
                    }
                }
            }

            // Falls back to the first supported language when the requested one is not in the
            // list, and to null when the list is empty.
            if (TranslateHelper.SupportedLanguages.FirstOrDefault(v => v == currentLanguage) != null)
            {
                TranslateHelper.CurrentLanguage = currentLanguage;
            }
            else
            {
                TranslateHelper.CurrentLanguage = TranslateHelper.SupportedLanguages.FirstOrDefault();
            }
        }
        #endregion

        #region 设置

        private void LoadSetting()
        {
            try
            {
                // If no section comes back, reading its Sections throws and the catch below logs
                // it, leaving the table unchanged.
                var sectionParaSerializable = _localDataManager.Get<SectionParameters>(@"Setting.conf");
                var sectionDictonary = new ConvertSerislizableParameterToParameterClient().GetAllSectionParameters(sectionParaSerializable.Sections);
                // Entries with the same name are replaced by the loaded object, new names are
                // added, and names absent from the file stay in the table.
                AddOrUpdateParameteres(this._parameters, sectionDictonary);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("LoadSetting failed {0}",ex));
            }

        }

        /// <summary>
        /// 加载 用户界面个性化常用设置
        /// </summary>
        private void LoadUserCommonSetting()
        {
            try
            {
                var sectionParam = _localDataManager.Get<SectionParameters>(@"UserCommonSetting.conf");

                // When no user file exists, the current state is saved instead; this creates the
                // file only if SaveUserCommonSetting finds parameters to write.
                if (sectionParam != null)
                {
                    var sectionDictonary = new ConvertSerislizableParameterToParameterClient().GetAllSectionParameters(sectionParam.Sections);
                    ChangeParameterValue(sectionDictonary);
                }
                else
                {
                    SaveUserCommonSetting();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("LoadUserCommonSetting failed {0}", ex));
            }
        }

        private void ChangeParameterValue(Dictionary<string, IParameter> paras)
        {
            foreach (var para in paras)
            {
                // The indexer requires the name to exist already. An unknown name throws
                // KeyNotFoundException, which LoadUserCommonSetting catches, and any values
                // changed before it stay changed.
                this._parameters[para.Key].ChangeParameterValue(para.Value);
            }
        }

        public IUserSettingHelper UserCommonSettingHelper { get; set; }

        /// <summary>
        /// 修改参数的SectionName
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="sectionName"></param>
        protected Dictionary<string, IParameter> ChangeSectionName(Dictionary<string, IParameter> parameters, string sectionName)
        {
            // Only the exact name UserCommonSetting.conf triggers the rewrite. The same dictionary
            // is returned, and the Section of each parameter object in it is changed in place.
            if (sectionName == "UserCommonSetting.conf")
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    parameters.ElementAt(i).Value.Section = "UserCommonSetting";
                }
            }
            return parameters;
        }

        /// <summary>
        /// 保存用户界面个性化常用设置
        /// </summary>
        public void SaveUserCommonSetting()
        {
            var updatedParameters = new Dictionary<string, IParameter>();

            // The four enum parameters go in first, and only if flagged as changed, each as a new
            // StringParameter copy holding the same name, section and value.
            AddChangedParameters(updatedParameters);

            // The five names excluded here are the four AddChangedParameters handles plus
            // CursorSize, which is never saved; excluding them keeps Add from throwing on a
            // duplicate name. Every other parameter is saved whether or not it changed.
            var changedParameters = this._parameters.Values.Where(m => m.Name != "ShowResultFontSize"
                                                                     && m.Name != "AnnotationFontSize"
                                                                     && m.Name != "CursorSize"
                                                                     && m.Name != "ShapeCursorSize"
                                                                     && m.Name != "ShowResultLocation").ToList();

            foreach (var para in changedParameters)
            {
                updatedParameters.Add(para.Name, para);
            }

            // Because the remaining entries are the table's own objects, renaming their section to
            // UserCommonSetting also changes the section seen through GetParameter and Parameters
            // afterwards.
            var sectionParameters = new ConvertParameterToSerislizableParameter().ChangeToSectionParameters(ChangeSectionName(updatedParameters, "UserCommonSetting.conf").Values.ToList());

            // Nothing is stored and no refresh happens when the conversion yields no sections.
            if (sectionParameters.Any())
            {
                SectionParameters pluginUIsectionParaSerializable = new SectionParameters() { Id = @"UserCommonSetting.conf", Sections = sectionParameters };
                _localDataManager.Store(pluginUIsectionParaSerializable);
                var manager = DicomDisplayPlugin.Manager.AppManager.Instance.GetManager<Managers.DicomMeasure.IDicomMeasureManager>();
                manager.MeasurDicomSettings.RefreshSettings();
            }
        }

        private void AddChangedParameters(Dictionary<string, IParameter> changedParameters)
        {
            var shapeCursorSizeParameter = GetParameter<EnumStringParameter>("ShapeCursorSize");
            var showResultLocationParameter = GetParameter<EnumStringParameter>("ShowResultLocation");
            var showResultFontSizeParameter = GetParameter<EnumStringParameter>("ShowResultFontSize");
            var annotationFontSizeParameter = GetParameter<EnumStringParameter>("AnnotationFontSize");

            // A parameter that is absent, of another type, or not flagged as changed is left out
            // of the saved file.
            if (shapeCursorSizeParameter != null && IsEnumStringParameteChanged(shapeCursorSizeParameter))
            {
                var sizeParameter = GetStringParameter(shapeCursorSizeParameter);
                changedParameters.Add("ShapeCursorSize", sizeParameter);
            }

            if (showResultFontSizeParameter != null && IsEnumStringParameteChanged(showResultFontSizeParameter))
            {
                var sizeParameter = GetStringParameter(showResultFontSizeParameter);
                changedParameters.Add("ShowResultFontSize", sizeParameter);
            }

            if (showResultLocationParameter != null && IsEnumStringParameteChanged(showResultLocationParameter))
            {
                var locationParameter = GetStringParameter(showResultLocationParameter);
                changedParameters.Add("ShowResultLocation", locationParameter);
            }

            if (annotationFontSizeParameter != null && IsEnumStringParameteChanged(annotationFontSizeParameter))
            {
                var sizeParameter = GetStringParameter(annotationFontSizeParameter);
                changedParameters.Add("AnnotationFontSize", sizeParameter);
            }
        }

        private StringParameter GetStringParameter(EnumStringParameter enumStringParameter)
        {
            // Copies the enum parameter's name, section and value into a plain StringParameter, so
            // the saved entry is written as a string parameter.
            var resultLocationParameter = new StringParameter();
            resultLocationParameter.Name = enumStringParameter.Name;
            resultLocationParameter.Section = enumStringParameter.Section;
            resultLocationParameter.Value = enumStringParameter.Value;
            return resultLocationParameter;
        }

        private static bool IsEnumStringParameteChanged(EnumStringParameter enumStringParameter)
        {
            // The null check repeats the callers' guard, so passing null returns false.
            return enumStringParameter != null && enumStringParameter.IsChanged;
        }

        /// <summary>
        /// Add Parameters to Parameters
        /// Update parameters in Parameters
        /// </summary>
        /// <param name="parameters">Dictionay Parameter List</param>
        /// <param name="sourceParameters">Dictionay Parameter List</param>
        private void AddOrUpdateParameteres(Dictionary<string, IParameter> parameters, Dictionary<string, IParameter> sourceParameters)
        {
            foreach (var para in sourceParameters)
            {
                // Example: a table holding A and B merged with a source holding B and C ends with
                // A, the source's B object, and C.
                if (parameters.ContainsKey(para.Key))
                {
                    parameters[para.Key] = para.Value;
                }
                else
                {
                    parameters.Add(para.Key, para.Value);
                }
            }
        }

        #endregion

        #region gets

        public T GetParameter<T>(string name) where T : class, IParameter
        {
            // Returns null both when the name is missing and when the stored object is not a T;
            // the failed cast is logged instead of thrown.
            T parameter = null;
            try
            {
                if (_parameters.ContainsKey(name))
                {
                    parameter = (T)_parameters[name];
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Failed to get parameter {name}. type:{typeof(T)}.ex:{ex}");
            }


            return parameter;
        }

        public T GetValue<T>(string name, T defaultValue = default(T))
        {
            T value = defaultValue;
            // Types are matched exactly, so a subclass of one of these parameter types, an
            // unlisted type or a missing name all return defaultValue.
            var parameter = GetParameter<IParameter>(name);
            var type = parameter?.GetType();
            if (type == typeof(StringParameter))
            {
                var p = (StringParameter)parameter;
                // Conversion failures are not caught here, so GetValue can throw ArgumentException
                // even though missing names fall back to the default.
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(IntParameter))
            {
                var p = (IntParameter)parameter;
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(LongParameter))
            {
                var p = (LongParameter)parameter;
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(EnumStringParameter))
            {
                var p = (EnumStringParameter)parameter;
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(RangeIntParameter))
            {
                var p = (RangeIntParameter)parameter;
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(RangeLongParameter))
            {
                var p = (RangeLongParameter)parameter;
                return ConvertValue<T>(p.Value);
            }
            else if (type == typeof(BoolParameter))
            {
                var p = (BoolParameter)parameter;
                return ConvertValue<T>(p.Value);
            }

            return value;
        }
        public ISettingHelper SettingHelper { get; set; }

        private T ConvertValue<T>(object value)
        {
            // Convert.ChangeType turns a stored 12 into 12.0 for double or "12" for string. A
            // value it cannot convert, such as "abc" into int or null into a value type, is
            // rethrown as ArgumentException.
            T result = default(T);
            try
            {
                result = (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex)
            {
                throw new ArgumentException($@"parameter {value} change type to {typeof(T)} failed, {ex}");
            }

            return result;
        }
        #endregion
    }
}
