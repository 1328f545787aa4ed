/*
 * Abstract base for a measurement annotation. It holds a fresh GUID id, an ordered point list
 * whose first two entries back StartPoint and EndPoint, and the stroke thickness, colour text and
 * dash pattern. InnerPoints and the three stroke members are data contract members, but Id is not,
 * so it is not part of the serialized form. Clone hands off to InClone, which subclasses override
 * to produce their own copy.
 */
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using Alsaren.IUS.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Features
{
    /// <summary>
    /// DICOM测量特征
    /// </summary>

    [DataContract(Name = "DicomAnnotationFeature")]
    public abstract class DicomAnnotationFeature : IDicomItemFeature
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// 起始点
        /// </summary>
        public MeasureDicomPoint StartPoint
        {
            // Both endpoint properties index straight into InnerPoints, so a feature built with
            // the parameterless constructor throws ArgumentOutOfRangeException here until two
            // points are added.
            get => InnerPoints[0];
            set => InnerPoints[0] = value;
        }

        /// <summary>
        /// 结束点
        /// </summary>
        public MeasureDicomPoint EndPoint
        {
            get => InnerPoints[1];
            set => InnerPoints[1] = value;
        }
        /// <summary>
        /// 内部点，对于Polyline，包含多个点
        /// </summary>
        [DataMember]
        public ObservableCollection<MeasureDicomPoint> InnerPoints { get; set; }

        /// <summary>
        /// 描边粗细
        /// </summary>
        [DataMember]
        public double StrokeThickness { get; set; }

        /// <summary>
        /// 描边颜色Hex 
        /// </summary>
        [DataMember]
        public string BorderStroke { get; set; }

        /// <summary>
        /// 虚线边模式
        /// </summary>
        [DataMember]

        //虚线模式可序列化 类属性，前提必须要有值序列化保存
        public List<double> StrokeDashArray { get; set; }
        protected DicomAnnotationFeature()
        {
            // Each construction gets a new GUID string; neither constructor takes an id.
            Id = Guid.NewGuid().ToString();
            InnerPoints = new ObservableCollection<MeasureDicomPoint>();
        }

        protected DicomAnnotationFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint, double borderThickness, string borderStroke)
        {
            Id = Guid.NewGuid().ToString();
            StrokeThickness = borderThickness;
            BorderStroke = borderStroke;
            InnerPoints = new ObservableCollection<MeasureDicomPoint>
            {
                startPoint,
                endPoint
            };
        }
        public IDicomItemFeature Clone()
        {
            // The base InClone returns null, so a subclass that does not override it gets null
            // from Clone.
            return InClone();
        }

        protected virtual IDicomItemFeature InClone()
        {
            return null;
        }
        public virtual void Dispose()
        {
        }
    }
}
