/*
 * File-based store for report template documents saved as JSON, split between a folder of default
 * templates and a folder of user-defined ones. Initially only the user folder is set, to
 * ReportTemplates under the application base directory. SetUserDefinedFolder must supply a default
 * folder before Get can work. GetAll merges both folders, hides default templates meant for the
 * other language and sets IsCustom according to where each template came from. Store and Delete
 * act only on the user folder and only on ReportTemplateDocument models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Interfaces;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace ReportTemplateDesigner.Managers
{
    public class ReportTemplateStorage
    {
        #region Constant Fields

        private const string ReportTemplate = "ReportTemplates";
        private const string DefaultReportTemplates = "DefaultReportTemplates";
        private const string JsonExtension = ".json";

        #endregion

        #region Fields

        private readonly IReportTemplateSerializer _reportTemplateSerializer;
        private string _userDefinedFileFolder;
        private string _defaultFileFolder;

        #endregion

        #region Constructors

        /// <summary>
        /// The default folder starts empty, so CreateDeafultFolders only creates the user folder at
        /// this point.
        /// </summary>
        public ReportTemplateStorage()
        {
            _defaultFileFolder = string.Empty;
            _userDefinedFileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReportTemplate);
            CreateDeafultFolders();
            _reportTemplateSerializer = new ReportTemplateJsonSerializer();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces both folder paths and creates any folder that does not exist yet. The default
        /// folder comes first in the argument list, then the user folder.
        /// </summary>
        public void SetUserDefinedFolder(string defaultFolder, string userDefinedFolder)
        {
            _userDefinedFileFolder = userDefinedFolder;
            _defaultFileFolder = defaultFolder;
            CreateDeafultFolders();
        }

        public void Store<T>(T model)
        {
            if (model is ReportTemplateDocument document)
            {
                // The file name is taken from the document's Name. For example, Name "Invoice" is
                // saved as Invoice.json in the user folder. Models of any other type are ignored.
                var path = Path.Combine(_userDefinedFileFolder, document.Name + JsonExtension);

                document.Save(path, _reportTemplateSerializer);
            }
        }

        public T Get<T>(string key) where T : class, IStorage
        {
            if (typeof(T) == typeof(ReportTemplateDocument))
            {
                // Without a default folder, Get throws even when T is the supported type.
                if (string.IsNullOrEmpty(_defaultFileFolder))
                {
                    throw new NotSupportedException("Get report template failed: type is not ReportTemplateDocument.");
                }
                var path = Path.Combine(_defaultFileFolder, key + JsonExtension);
                // A template in the default folder takes precedence. The user folder is read only
                // when deserializing the default path returns null, for example when the key
                // exists only as a user template.
                var document = _reportTemplateSerializer.DeSerialize(path);
                if (document == null)
                {
                    path = Path.Combine(_userDefinedFileFolder, key + JsonExtension);
                    document = _reportTemplateSerializer.DeSerialize(path);
                }
                return document as T;
            }

            throw new NotSupportedException("Get report template failed: type is not ReportTemplateDocument.");
        }

        public IEnumerable<T> GetAll<T>()
        {
            var result = new List<T>();
            if (typeof(T) == typeof(ReportTemplateDocument))
            {
                // A missing folder yields no files rather than an error. The extension comparison
                // is case-sensitive, so files ending in ".JSON" are skipped.
                var defaultFileInfos = GetFilesByPath(_defaultFileFolder);
                var defaultReportTemplates = defaultFileInfos.Where(f => f.Extension == JsonExtension);

                var fileInfos = GetFilesByPath(_userDefinedFileFolder);
                var reportTemplates = fileInfos.Where(f => f.Extension == JsonExtension);

                // Files that deserialize to null are dropped. Every remaining default template is
                // marked non-custom.
                var defaultReportTemplateInfos = defaultReportTemplates.Select(GetDefaultReportTemplateInfo<T>).Where(
                    reportTemplateInfo => reportTemplateInfo != null).ToList();
                foreach (var defaultTemplate in defaultReportTemplateInfos)
                {
                    defaultTemplate.IsCustom = false;
                }

                // Under Chinese, default templates whose Id is in the English id list are hidden;
                // under any other language, those in the Chinese list are hidden.
                var language = TranslateHelper.CurrentLanguage;
                if (string.Compare("Chinese", language, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    defaultReportTemplateInfos =
                        defaultReportTemplateInfos.Where(a => !CommonConst.lstEnglishIds.Contains(a.Id)).ToList();
                }
                else
                {
                    defaultReportTemplateInfos =
                        defaultReportTemplateInfos.Where(a => !CommonConst.lstChineseIds.Contains(a.Id)).ToList();
                }

                result.AddRange(defaultReportTemplateInfos.OfType<T>());

                // The Ids are taken after language filtering. A user template that shares an Id
                // with a hidden default template therefore still appears, as a custom template.
                var defaultTemplateIds = defaultReportTemplateInfos.Select(t => t.Id);

                var allReportTemplatesInUserFolder = reportTemplates.Select(GetReportTemplateInfo<T>)
                    .Where(reportTemplateInfo => reportTemplateInfo != null).ToList();
                // User templates whose Id matches a shown default template are excluded. A default
                // template copied into the user folder therefore appears once, as non-custom.
                var customReportTemplates = allReportTemplatesInUserFolder.Where(t => !defaultTemplateIds.Contains(t.Id)).ToList();
                foreach (var reportTemplateInfo in customReportTemplates)
                {
                    reportTemplateInfo.IsCustom = true;
                }
                result.AddRange(customReportTemplates.OfType<T>());                
            }

            return result;
        }

        public void Delete<T>(T model)
        {
            if (model is ReportTemplateDocument document)
            {
                // Only custom templates are deleted, and always from the user folder, so default
                // template files are never removed here.
                if (document.IsCustom)
                {
                    var path = Path.Combine(_userDefinedFileFolder, document.Name + JsonExtension);
                    FileHelper.DeleteFile(path);
                }
            }
        }

        /// <summary>
        /// Passes each model to Store in order, so items that are not documents are skipped
        /// silently.
        /// </summary>
        public virtual void StoreMany<T>(IList<T> models) where T : class, IStorage
        {
            foreach (var model in models)
            {
                Store(model);
            }
        }

        #endregion

        #region Others

        private FileInfo[] GetFilesByPath(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                var dir = new DirectoryInfo(folderPath);
                return dir.GetFiles();
            }

            return new FileInfo[0];
        }

        private void CreateDeafultFolders()
        {
            // An empty default folder path is skipped rather than passed to CreateDirectory.
            if (!Directory.Exists(_defaultFileFolder) && !string.IsNullOrEmpty(_defaultFileFolder))
            {
                Directory.CreateDirectory(_defaultFileFolder);
            }

            if (!Directory.Exists(_userDefinedFileFolder))
            {
                Directory.CreateDirectory(_userDefinedFileFolder);
            }
        }

        /// <summary>
        /// Deserializes the file at its full path. A null result is filtered out by GetAll.
        /// </summary>
        private IReportTemplateDocument GetReportTemplateInfo<T>(FileInfo fileInfo)
        {
            return _reportTemplateSerializer.DeSerialize(fileInfo.FullName);
        }

        private IReportTemplateDocument GetDefaultReportTemplateInfo<T>(FileInfo fileInfo)
        {
            return _reportTemplateSerializer.DeSerialize(fileInfo.FullName);
        }
        #endregion
    }
}
