/*
 * Holds a Doppler velocity trace clipped to the horizontal span between a start and an end point,
 * along with the cardiac cycles and automatic measurement values that belong to it. A full trace
 * comes in through IDopplerTraceGeometry.Update and is kept in InnerDopplerTrace. UpdateTraceLine
 * is wrapped in a pausable update transaction; it can first snap the span to whole cardiac cycles,
 * and then InnerUpdate copies the points and cycles inside the span into the exposed lists. The
 * same lists are written to XML and read back, and an older format is upgraded on load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class DopplerTraceFeature : GeometryFeature, IDopplerTraceGeometry
    {
        /// <summary>
        /// Span ends in trace coordinates. Only their X values bound the clipping, and their order
        /// does not matter because Min and Max are taken.
        /// </summary>
        private Point _startPoint;

        private Point _endPoint;

        private static readonly string _typeName = "Measure.SemiautoTraceFeature";

        protected override string TypeName
        {
            get { return _typeName; }
        }

        /// <summary>
        /// Clipped copies of the full trace in InnerDopplerTrace. Reset empties all three, and
        /// UpdateTraceLine or Initailize refill them.
        /// </summary>
        private readonly NotificationList<Point> _maxTraceLine;
        private readonly NotificationList<Point> _meanTraceLine;
        private readonly NotificationList<CardiacCycle> _cardiacCycles;

        /// <summary>
        /// Automatic measurement results. UpdateAutoMeasureValues replaces them as a whole, and
        /// Reset does not touch them.
        /// </summary>
        private readonly NamedList<FloatValue> _autoMeasureValues;
        internal INamedList<FloatValue> AutoMeasureValues
        {
            get { return _autoMeasureValues; }
        }

        /// <summary>
        /// Selects which trace line Serialize writes into the Points element: Max uses the max
        /// line, Mean and Min use the mean line, and any other value writes no points.
        /// </summary>
        public ASEType TraceType { get; set; }

        public IReadableList<Point> MaxTraceLine
        {
            get { return _maxTraceLine; }
        }

        public IReadableList<Point> MeanTraceLine
        {
            get { return _meanTraceLine; }
        }

        public IReadableList<CardiacCycle> CardiacCycles
        {
            get { return _cardiacCycles; }
        }

        /// <summary>
        /// Full, unclipped trace, set only by IDopplerTraceGeometry.Update. While it is null,
        /// UpdateTraceLine leaves the clipped lists empty.
        /// </summary>
        internal DopplerTraceGeometry InnerDopplerTrace { get; set; }

        /// <summary>
        /// Changes only while a Creator is attached and the new X differs, so a change in Y alone
        /// is ignored. Unlike StartPoint, it neither clears the lists nor raises OnPointsChanged,
        /// so the clipped data follows only on a later UpdateTraceLine.
        /// </summary>
        internal Point EndPoint
        {
            set
            {
                if (Creator != null)
                {
                    if (_endPoint.X != value.X)
                    {
                        _endPoint = value;
                    }
                    
                }
            }

            get { return _endPoint; }
        }

        /// <summary>
        /// Changes only while a Creator is attached. A new value empties the clipped lists and
        /// raises OnPointsChanged.
        /// </summary>
        internal Point StartPoint
        {
            set
            {
                if (Creator != null)
                {
                    if (_startPoint != value)
                    {
                        _startPoint = value;
                        Reset();
                        OnPointsChanged(this, null);
                    }

                }
            }
            get { return _startPoint; }
        }

        /// <summary>
        /// Number of cycles wanted in ForceToCycleStartEnd mode; after each clip it holds the
        /// number of cycles kept inside the span. Serialize stores it as an attribute.
        /// </summary>
        public int AvgHeartCycle { get; internal set; }

        /// <summary>
        /// Format version. Serialize writes the extended content only when it is 1, and Initailize
        /// reads it from the FeatureVersion attribute and upgrades 0 to 1.
        /// </summary>
        private int _version = 1;

        public DopplerTraceFeature(IMeasureItem refItem, Point startPoint, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            _startPoint = startPoint;
            TraceType = ASEType.None;
            _maxTraceLine = new NotificationList<Point>();
            _meanTraceLine = new NotificationList<Point>();
            _cardiacCycles = new NotificationList<CardiacCycle>();
            _autoMeasureValues = new NamedList<FloatValue>();
            // UpdateTraceLine is the action handed to the pausable transaction.
            _updateTransaction = new TraceLineUpdateTransaction(UpdateTraceLine);
        }

        /// <summary>
        /// Used by ToObject. It sets no reference item or start point, and Initailize fills in the
        /// state.
        /// </summary>
        private DopplerTraceFeature()
        {
            TraceType = ASEType.None;
            _maxTraceLine = new NotificationList<Point>();
            _meanTraceLine = new NotificationList<Point>();
            _cardiacCycles = new NotificationList<CardiacCycle>();
            _autoMeasureValues = new NamedList<FloatValue>();
            _updateTransaction = new TraceLineUpdateTransaction(UpdateTraceLine);
        }

        /// <summary>
        /// Clears only the clipped lists; the span, AvgHeartCycle and the auto measure values keep
        /// their values.
        /// </summary>
        public void Reset()
        {
            _maxTraceLine.Clear();
            _meanTraceLine.Clear();
            _cardiacCycles.Clear();
        }

        /// <summary>
        /// Rebuilds InnerDopplerTrace from raw trace data and systole indexes. It does not touch
        /// the clipped lists, which change only when UpdateTraceLine runs.
        /// </summary>
        void IDopplerTraceGeometry.Update(List<Point> maxTraceLine, List<Point> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex)
        {
            InnerDopplerTrace = new DopplerTraceGeometry();
            InnerDopplerTrace.Update(maxTraceLine, meanTraceLine, systoleStartsIndex, systolePeaksIndex);
        }

        private readonly TraceLineUpdateTransaction _updateTransaction;

        /// <summary>
        /// Rebuilds the clipped lists from InnerDopplerTrace. If the transaction asks for it, it
        /// first moves the span onto cycle borders, then clips through InnerUpdate and raises
        /// OnPointsChanged.
        /// </summary>
        private void UpdateTraceLine()
        {
            if (_updateTransaction.Paused)
            {
                return;
            }
            // Clearing first means the lists end up empty when InnerDopplerTrace is null or the
            // span is unusable.
            Reset();
            if (InnerDopplerTrace != null)
            {
                switch (_updateTransaction.StartEndSycnMethod)
                {
                    // Takes the last AvgHeartCycle cycles. With 5 cycles and AvgHeartCycle 3, the
                    // span runs from the systole start of cycle index 2 to the diastole end of
                    // cycle index 4. With too few cycles or a count of 0, the span stays as it is.
                    case TraceLineStartEndSycnMethods.ForceToCycleStartEnd:
                        if (InnerDopplerTrace.CardiacCycles.Count >= AvgHeartCycle && AvgHeartCycle > 0)
                        {
                            var first = InnerDopplerTrace.CardiacCycles[InnerDopplerTrace.CardiacCycles.Count - AvgHeartCycle];
                            var last = InnerDopplerTrace.CardiacCycles[InnerDopplerTrace.CardiacCycles.Count - 1];
                            // The fields are written directly, so the StartPoint setter's Reset
                            // and event do not fire during the rebuild.
                            _startPoint = first.SystoleStart;
                            _endPoint = last.DiastoleEnd;
                        }
                        break;
                    // Shrinks the span to the cycles lying wholly inside it, from the first
                    // match's systole start to the last match's diastole end. With no match or a
                    // zero-width span, nothing moves.
                    case TraceLineStartEndSycnMethods.TryToCycleStartEnd:
                        if (!_startPoint.IsEmpty() && !_endPoint.IsEmpty() && Math.Abs(_startPoint.X - _endPoint.X) > 0 && InnerDopplerTrace.CardiacCycles.Count > 0)
                        {
                            var xLeft = Math.Min(_startPoint.X, _endPoint.X);
                            var xRight = Math.Max(_startPoint.X, _endPoint.X);
                            var matchedCardiacCycles = new List<CardiacCycle>();
                            foreach (var cardiacCycle in InnerDopplerTrace.CardiacCycles)
                            {
                                // A cycle matches only if both its systole start and its diastole
                                // end lie within the span.
                                if (cardiacCycle.SystoleStart.X.AlmostNotLessThan(xLeft))
                                {
                                    if (cardiacCycle.DiastoleEnd.X.AlmostNotGreaterThan(xRight))
                                    {
                                        matchedCardiacCycles.Add(cardiacCycle);
                                    }
                                }
                            }
                            if (matchedCardiacCycles.Count > 0)
                            {
                                _startPoint = matchedCardiacCycles[0].SystoleStart;
                                _endPoint = matchedCardiacCycles[matchedCardiacCycles.Count - 1].DiastoleEnd;
                            }
                        } break;
                    default:
                        break;
                }
            }
            // Runs even when InnerDopplerTrace is null, in which case InnerUpdate adds nothing.
            InnerUpdate(InnerDopplerTrace);
            OnPointsChanged(this, null);
            // Resetting to NoNeedSync stops later rebuilds from snapping the span again until a
            // new transaction sets a method.
            _updateTransaction.StartEndSycnMethod = TraceLineStartEndSycnMethods.NoNeedSync;
        }

        /// <summary>
        /// Stores the sync method for the next rebuild and returns the pause handle from
        /// PauseProcessing. UpdateTraceLine reads the method and then clears it.
        /// </summary>
        internal IDisposable CreateUpdateTraceLineTransaction(TraceLineStartEndSycnMethods sycnMethod)
        {
            _updateTransaction.StartEndSycnMethod = sycnMethod;
            return _updateTransaction.PauseProcessing();
        }

        /// <summary>
        /// Copies in the trace points whose X lies in [xLeft, xRight] and the cycles lying wholly
        /// inside that range. Both span points must be set and must differ in X; otherwise nothing
        /// is added and AvgHeartCycle keeps its value.
        /// </summary>
        private void InnerUpdate(IDopplerTraceGeometry dopplerTrace)
        {
            if (!_startPoint.IsEmpty() && !_endPoint.IsEmpty() && Math.Abs(_startPoint.X - _endPoint.X) > 0 && dopplerTrace != null)
            {
                double xLeft = Math.Min(_startPoint.X, _endPoint.X);
                double xRight = Math.Max(_startPoint.X, _endPoint.X);
                foreach (Point point in dopplerTrace.MaxTraceLine)
                {
                    if (point.X.AlmostNotLessThan(xLeft) && point.X.AlmostNotGreaterThan(xRight))
                    {
                        _maxTraceLine.Add(point);
                    }
                }
                foreach (Point point in dopplerTrace.MeanTraceLine)
                {
                    if (point.X.AlmostNotLessThan(xLeft) && point.X.AlmostNotGreaterThan(xRight))
                    {
                        _meanTraceLine.Add(point);
                    }
                }
                foreach (var cardiacCycle in dopplerTrace.CardiacCycles)
                {
                    if (cardiacCycle.SystoleStart.X.AlmostNotLessThan(xLeft))
                    {
                        if (cardiacCycle.DiastoleEnd.X.AlmostNotGreaterThan(xRight))
                        {
                            _cardiacCycles.Add(cardiacCycle);
                        }
                    }
                }
                // Becomes the number of cycles kept, so after a ForceToCycleStartEnd snap to 3
                // cycles it stays 3 when all three fit.
                AvgHeartCycle = _cardiacCycles.Count;
            }
        }

        internal void UpdateAutoMeasureValues(IEnumerable<FloatValue> values)
        {
            _autoMeasureValues.Clear();
            _autoMeasureValues.AddRange(values);
        }

        internal void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        internal void ClearPoints()
        {
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        /// <summary>
        /// Removes the last point only while at least two remain. With one point the index is 0,
        /// and with none it is -1, so nothing is removed.
        /// </summary>
        internal void RemoveLastPoint()
        {
            int index = InnerPoints.Count - 1;
            if (index > 0 && index < InnerPoints.Count)
            {
                InnerPoints.RemoveAt(index);
                ActivePointIndex = InnerPoints.Count - 1;
            }
        }

        /// <summary>
        /// Adds the version 1 content to the base element. The Points child is emptied or created
        /// and refilled with the line chosen by TraceType, followed by attributes for the type and
        /// cycle count and one child element per non-empty collection. A null base element is
        /// returned unchanged.
        /// </summary>
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement xmlNode = base.Serialize(xmlDoc);
            if (xmlNode != null)
            {
                if (_version != 0 && _version == 1)
                {
                    xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FeatureVersion", _version));
                    var pointNode = xmlNode.SelectSingleNode("Points");
                    if (pointNode != null)
                    {
                        // Emptying the base's Points content means the stored points are those of
                        // the selected trace line, not InnerPoints.
                        pointNode.RemoveAll();
                    }
                    else
                    {
                        pointNode = xmlDoc.CreateElement("Points");
                        xmlNode.AppendChild(pointNode);
                    }
                    IEnumerable<Point> enumerable = null;
                    switch (TraceType)
                    {
                        case ASEType.Max:
                            enumerable = _maxTraceLine;
                            break;
                        case ASEType.Mean:
                        case ASEType.Min:
                            enumerable = _meanTraceLine;
                            break;
                    }
                    if (enumerable != null)
                    {
                        foreach (var point in enumerable)
                        {
                            pointNode.AppendChild(SerializePoint(xmlDoc, "Point", point));
                        }
                    }
                    xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TraceType", (int)TraceType));
                    xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "AvgHeartCycle", AvgHeartCycle));
                    if (MaxTraceLine.Count > 0)
                    {
                        var element = xmlDoc.CreateElement("MaxTraceLine");
                        foreach (var item in MaxTraceLine)
                        {
                            element.AppendChild(SerializePoint(xmlDoc, "Point", item));
                        }
                        xmlNode.AppendChild(element);
                    }
                    if (MeanTraceLine.Count > 0)
                    {
                        var element = xmlDoc.CreateElement("MeanTraceLine");
                        foreach (var item in MeanTraceLine)
                        {
                            element.AppendChild(SerializePoint(xmlDoc, "Point", item));
                        }
                        xmlNode.AppendChild(element);
                    }
                    if (CardiacCycles.Count > 0)
                    {
                        var element = xmlDoc.CreateElement("CardiacCycles");
                        foreach (var item in CardiacCycles)
                        {
                            var childNode = xmlDoc.CreateElement("CardiacCycle");
                            // Each cycle keeps its index and four points. Initailize drops any
                            // cycle whose index is negative or whose four point elements are not
                            // all present.
                            childNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "index", item.Index));
                            childNode.AppendChild(SerializePoint(xmlDoc, "systoleStart", item.SystoleStart));
                            childNode.AppendChild(SerializePoint(xmlDoc, "diastoleEnd", item.DiastoleEnd));
                            childNode.AppendChild(SerializePoint(xmlDoc, "peakSystolic", item.PeakSystolic));
                            childNode.AppendChild(SerializePoint(xmlDoc, "md", item.MinimumAbsoluteVelocity));
                            element.AppendChild(childNode);
                        }
                        xmlNode.AppendChild(element);
                    }
                    if (AutoMeasureValues.Count > 0)
                    {
                        var childNode = xmlDoc.CreateElement("AutoMeasureValues");
                        foreach (var item in AutoMeasureValues)
                        {
                            // Skips null values and values SerializeHelper does not turn into an
                            // element.
                            if (item != null)
                            {
                                var automeasureNode = SerializeHelper.Serialize(item, xmlDoc);
                                if (automeasureNode != null)
                                {
                                    childNode.AppendChild(automeasureNode);
                                }
                            }
                        }
                        xmlNode.AppendChild(childNode);
                    }
                }
            }
            return xmlNode;
        }

        /// <summary>
        /// Writes a point as an element with x and y attributes. DeserializePoint reads them back
        /// and uses 0.0 for a missing attribute.
        /// </summary>
        private static XmlElement SerializePoint(XmlDocument xmlDoc, string id, Point pt)
        {
            var xmlNode = xmlDoc.CreateElement(id);
            xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", pt.X));
            xmlNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", pt.Y));
            return xmlNode;
        }

        private static Point DeserializePoint(XmlElement pointNode)
        {
            return new Point(
                SerializeHelper.ParseAttributeValue(pointNode, "x", 0.0),
                SerializeHelper.ParseAttributeValue(pointNode, "y", 0.0));
        }

        /// <summary>
        /// Restores state after the base class has loaded. A missing FeatureVersion means version
        /// 0: any InnerPoints move into the max line with TraceType Max, and the version becomes 1,
        /// so a later Serialize writes the newer layout. Version 1 reads back what Serialize wrote.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            _version = SerializeHelper.ParseAttributeValue(xmlElement, "FeatureVersion", 0);
            Reset();
            if (_version == 0)
            {
                if (InnerPoints.Count > 0)
                {
                    _maxTraceLine.AddRange(InnerPoints);
                    InnerPoints.Clear();
                    TraceType = ASEType.Max;
                }
                _version = 1;
            }
            else if (_version == 1)
            {
                try
                {
                    // If parsing or the cast throws, the error is logged and TraceType falls back
                    // to None, so loading continues.
                    TraceType = (ASEType)SerializeHelper.ParseAttributeValue(xmlElement, "TraceType", 0);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed parse TraceType!ex:{0}", ex.Message);
                    TraceType = ASEType.None;
                }
                AvgHeartCycle = SerializeHelper.ParseAttributeValue(xmlElement, "AvgHeartCycle", 0);
                var maxTraceLineNode = xmlElement.SelectSingleNode("MaxTraceLine");
                if (maxTraceLineNode != null)
                {
                    foreach (XmlElement childNode in maxTraceLineNode.ChildNodes)
                    {
                        _maxTraceLine.Add(DeserializePoint(childNode));
                    }
                }
                var meanTraceLineNode = xmlElement.SelectSingleNode("MeanTraceLine");
                if (meanTraceLineNode != null)
                {
                    foreach (XmlElement childNode in meanTraceLineNode.ChildNodes)
                    {
                        _meanTraceLine.Add(DeserializePoint(childNode));
                    }
                }
                var cardiacNode = xmlElement.SelectSingleNode("CardiacCycles");
                if (cardiacNode != null)
                {
                    var pointlist = new List<Point>();
                    var childStringList = new string[] { "systoleStart", "diastoleEnd", "peakSystolic", "md" };
                    foreach (XmlElement childNode in cardiacNode.ChildNodes)
                    {
                        pointlist.Clear();
                        int index = SerializeHelper.ParseAttributeValue(childNode, "index", -1);
                        if (index >= 0)
                        {
                            foreach (var childString in childStringList)
                            {
                                var childEle = childNode.SelectSingleNode(childString) as XmlElement;
                                if (childEle != null)
                                {
                                    pointlist.Add(DeserializePoint(childEle));
                                }
                            }
                            // Requires all four points; they are passed in the order systoleStart,
                            // diastoleEnd, peakSystolic, md, together with the index.
                            if (pointlist.Count == childStringList.Length)
                            {
                                _cardiacCycles.Add(new CardiacCycle(pointlist[0], pointlist[1], pointlist[2], pointlist[3], index));
                            }
                        }
                    }
                }
                var automeausreNode = xmlElement.SelectSingleNode("AutoMeasureValues");
                if (automeausreNode != null)
                {
                    foreach (XmlElement childNode in automeausreNode.ChildNodes)
                    {
                        // Skips entries that do not deserialize to a FloatValue.
                        var temp = SerializeHelper.DeSerialize(this, childNode) as FloatValue;
                        if (temp != null)
                        {
                            _autoMeasureValues.Add(temp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static serialization hook; it returns null for any object that is not a
        /// DopplerTraceFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var so = obj as DopplerTraceFeature;
            if (so != null)
            {
                return so.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// Builds the feature through the private constructor and runs Initailize with a null
        /// context; a null element gives null. Initailize then replaces the version taken from the
        /// Version attribute with the FeatureVersion value.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var version = SerializeHelper.ParseAttributeValue(xmlElement, "Version", 0);
                var so = new DopplerTraceFeature() { _version = version };
                so.Initailize(xmlElement, null);
                return so;
            }
            return null;
        }

        /// <summary>
        /// Pausable process wrapper that also carries the sync method chosen for the next
        /// UpdateTraceLine run.
        /// </summary>
        private class TraceLineUpdateTransaction : ProcessingBreaker
        {
            public TraceLineStartEndSycnMethods StartEndSycnMethod { get; set; }

            public TraceLineUpdateTransaction(Action process)
                : base(process)
            {
            }
        }
    }
}
