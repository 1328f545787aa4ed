/*
 * Wraps a visual for display. When the visual is a ThirdDicomReplayVisual, it exposes that
 * visual's region and current image and follows its ImageChanged event; for any other visual,
 * Region and ReplayImage stay at their defaults. DoDispose detaches the handler and disposes the
 * replay visual, so this view model owns it.
 */
using System;
using DicomDisplayPlugin.Common.Interfaces;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Client.ViewModels;
using System.Linq.Expressions;
using DicomDisplayPlugin.Common.Models;

namespace DicomDisplayPlugin.ViewModels
{
    public class ThirdDicomVisualViewModel : ViewModel
    {
        public IVisual Visual { get; }
        public DicomRect Region { get; }

        BitmapSource _replayImage;
        public BitmapSource ReplayImage
        {
            get
            {
                return _replayImage;
            }
            set
            {
                _replayImage = value;
                this.OnPropertyChanged(() => ReplayImage);
            }
        }

        public ThirdDicomVisualViewModel(IVisual visual)
        {
            Visual = visual;
            var replay = Visual as ThirdDicomReplayVisual;
            if (replay!=null)
            {
                Region = replay.Region;
                ReplayImage = replay.Image;
                replay.ImageChanged += OnImageChanged;
            }
        }

        private void OnImageChanged(object sender, EventArgs e)
        {
            // Reads the image from the sender and ignores senders of any other type.
            var replay = sender as ThirdDicomReplayVisual;
            if (replay  != null)
            {
                ReplayImage = replay.Image;
            }
        }
        protected override void DoDispose()
        {
            var d = Visual as ThirdDicomReplayVisual;
            if (d != null)
            {
                d.ImageChanged -= OnImageChanged;
                d.Dispose();
            }
            // Drops the image reference and notifies bindings once the visual is disposed.
            ReplayImage = null;
            base.DoDispose();
        }
    }
}
