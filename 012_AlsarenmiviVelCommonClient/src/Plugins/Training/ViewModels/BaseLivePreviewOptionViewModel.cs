using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Training;
using Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    /// <summary>
    /// A live source option with its preview.
    /// </summary>
    public abstract class BaseLivePreviewOptionViewModel : ViewModel
    {
        /// <summary>Creates the option over its setting and previewer.</summary>
        protected BaseLivePreviewOptionViewModel(StringParameter parameter, IVideoPreviewer videoPreviewer, bool isSmallClass)
        {
            Parameter = parameter;
            _videoPreviewer = videoPreviewer;
            IsSmallClass = isSmallClass;
            ChangeCommand = new ButtonCommand(o => EnablePreview(), "Change");
        }

        protected readonly IVideoPreviewer _videoPreviewer;

        /// <summary>The setting naming the source.</summary>
        public StringParameter Parameter { get; }

        /// <summary>Is small class.</summary>
        public bool IsSmallClass { get; }

        /// <summary>Whether the option is working.</summary>
        public bool IsBusy { get; set; }

        /// <summary>Changes the source.</summary>
        public ButtonCommand ChangeCommand { get; }

        /// <summary>Starts the preview.</summary>
        public virtual void EnablePreview()
        {
            _videoPreviewer.IsActive = true;
        }
    }
}
