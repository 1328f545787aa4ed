using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.AudioInput
{
    /// <summary>
    /// Dictates a text by voice and hands it back.
    /// </summary>
    public class AudioInputDialogViewModel : ModalPageViewModel, IAudioInputDialogViewModel
    {
        /// <summary>Creates the dialog over the current text.</summary>
        public AudioInputDialogViewModel(string title, string text, AudioToTextMode mode, Action<string> textChanged)
        {
            Description = title;
            Text = text;
            Mode = mode;
            _textChanged = textChanged;
        }

        private readonly Action<string> _textChanged;

        /// <summary>The text.</summary>
        public string Text { get; private set; }

        /// <summary>How speech becomes text.</summary>
        public AudioToTextMode Mode { get; }

        /// <summary>Sets the text and hands it back.</summary>
        public void SetText(string text)
        {
            Text = text;
            _textChanged?.Invoke(text);
        }
    }
}
