/*
 * Backs a page that shows one user document by link. Setting DocumentType to a new value other
 * than None rebuilds Link and Title; setting the same type or None changes nothing. The link root
 * depends on the configured default server address. The page name joins the enum name with a
 * language, and Title is the translation of a key built from the same enum name.
 */
using System;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Enums;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Helpers;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class UserDocumentPageViewModel : IUS.Common.Client.ViewModels.BasePageViewModel, IUserDocumentPageViewModel
    {
        /// <summary>
        /// Initial root only; every type change chooses the root again.
        /// </summary>
        private string _documentLinkRoot = "http://www.docs-primary.example/doc/";

        private string _link;
        public string Link
        {
            get { return _link; }
            private set
            {
                if (value != _link)
                {
                    _link = value;
                    OnPropertyChanged(() => Link);
                }
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        private IClientServerConfigManager _clientServerConfigManager;
        private UserDocumentTypeEnum _documentType;
        public UserDocumentTypeEnum DocumentType
        {
            get => _documentType;
            set
            {
                // None is ignored, so once a type is set it can't be cleared.
                if(value != _documentType && value != UserDocumentTypeEnum.None)
                {
                    _documentType = value;
                    OnPropertyChanged(() => DocumentType);
                    HandleTypeChanged();
                }
            }
        }


        public UserDocumentPageViewModel() : base()
        {

        }

        private void HandleTypeChanged()
        {
            // The enum member's name is used directly as the document name in both the link and
            // the title key.
            var typeName = Enum.GetName(typeof(UserDocumentTypeEnum), DocumentType);
            _clientServerConfigManager = AppManager.Instance.GetManager<IClientServerConfigManager>();

            if (_clientServerConfigManager.ServerConfig.DedaultServerUrl.ServerAddress.Contains("docs-primary.example"))
            {
                _documentLinkRoot = "http://www.docs-primary.example/doc/";
            }
            else
            {
                _documentLinkRoot = "http://www.docs-secondary.example/doc/";
            }

            // Any current language other than "Chinese" maps to the English document.
            var language = TranslateHelper.CurrentLanguage == "Chinese" ? "Chinese" : "English";

            // For PrivacyPolicy in Chinese this gives "{root}PrivacyPolicy-Chinese.html?v=" plus
            // the current Unix timestamp, so each rebuilt link differs from the last.
            Link = $@"{_documentLinkRoot}{typeName}-{language}.html?v={DateTimeHelper.GetUnixTimeStamp()}";
            // For example, the key for PrivacyPolicy is "DocTitleOfPrivacyPolicy".
            Title = TranslateHelper.Translate("DocTitleOf" + typeName);

        }
    }
}
