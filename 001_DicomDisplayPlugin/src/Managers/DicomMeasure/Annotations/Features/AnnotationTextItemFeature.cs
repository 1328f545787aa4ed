/*
 * A text annotation. The base class holds its box points and stroke, while this type adds the Text
 * string and an IsEditing flag that raises IsEditingChanged whenever it is set; the text tool
 * listens to that event to finish a box.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features
{
    [DataContract]
    public class AnnotationTextItemFeature : DicomAnnotationFeature
    {
        public event EventHandler IsEditingChanged;


        [DataMember]
        public string Text { get; set; }

        /// <summary>
        /// New text features start in editing mode.
        /// </summary>
        private bool _isEditing = true;
        /// <summary>
        /// The event fires on every assignment, even when the value does not change.
        /// </summary>
        public bool IsEditing { get => _isEditing; set { _isEditing = value; OnIsEditingChanged(); } }

        public AnnotationTextItemFeature() : base()
        {
        }

        public AnnotationTextItemFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint, double borderThickness, string borderStroke) : base(startPoint, endPoint, borderThickness, borderStroke)
        {
        }

        protected override IDicomItemFeature InClone()
        {
            // Copies Id, BorderStroke, Text and IsEditing and puts the points into a new
            // collection; setting IsEditing in the initializer raises the clone's event before
            // anyone can subscribe to it.
            var cloneFeature = new AnnotationTextItemFeature()
            {
                Id = this.Id,
                BorderStroke = this.BorderStroke,
                Text = Text,
                IsEditing = IsEditing,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
            };
            return cloneFeature;
        }

        protected virtual void OnIsEditingChanged()
        {
            IsEditingChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
