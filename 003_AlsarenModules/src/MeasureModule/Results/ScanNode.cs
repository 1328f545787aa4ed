/*
 * Keeps the results of one exam and application as a tree of fetus nodes, folder nodes and
 * measured features. Features are filed by fetus index and by a folder key built from application,
 * mode and folder name. Empty folders and fetuses are pruned on removal. When gestational age
 * changes or the node becomes active, growth-percentile indices are recomputed on every
 * non-replayed feature. The node writes itself to XML, stamping the current serializer version,
 * and rebuilds itself from XML using a ScanNodeContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class ScanNode : ResultsNode<FetusNode>, IScanNode,
        ISerializableData, INamedObject<string>
    {
        private static readonly string TypeName = "Measure.ScanNode";

        /// <summary>
        /// A public delegate field, not an event, so any holder can replace or invoke it.
        /// </summary>
        public EventHandler ShowFetalCompare;

        /// <summary>
        /// Exam whose gestational age and date this node exposes.
        /// </summary>
        private readonly ExamInfo _exam;

        /// <summary>
        /// Changed only through IScanNode.IsActive, which reacts in OnIsActiveChanged.
        /// </summary>
        private bool _isActive;

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        /// True when the node holds no fetus nodes.
        /// </summary>
        public bool IsEmpty
        {
            get { return Count <= 0; }
        }

        /// <summary>
        /// Gestational age read live from the exam's OB info; the recomputation code treats it as
        /// days and uses -1 when it is null.
        /// </summary>
        public int? GestationalAge
        {
            get { return _exam.OBInfo.GestationalAge; }
        }

        public DateTime ExamDate
        {
            get { return _exam.ExamDate; }
        }

        public string ApplicationName
        {
            get { return _application.Name; }
        }

        public string CategoryName
        {
            get { return _application.CategoryName; }
        }

        bool IScanNode.IsActive
        {
            get { return _isActive; }
            // Only a real change runs OnIsActiveChanged, so setting the same value twice does no
            // extra work.
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        /// <summary>
        /// Holds an application info
        /// </summary>
        private readonly ApplicationInfo _application;

        /// <summary>
        /// Constructor with a name generated from the exam and the application
        /// </summary>
        /// <param name="exam"> exam info </param>
        /// <param name="application"> applicationInfo </param>
        internal ScanNode(ExamInfo exam, ApplicationInfo application)
            : this(ScanNodeContext.GenerateScanNodeId(exam, application), exam, application)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"> node name </param>
        /// <param name="exam"> exam info </param>
        /// <param name="application"> applicationInfo </param>
        private ScanNode(string name, ExamInfo exam, ApplicationInfo application)
            : base(name)
        {
            _exam = exam;
            // Copies the five fields into a new instance, so later changes to the caller's
            // ApplicationInfo do not reach this node.
            _application = new ApplicationInfo
            {
                Id = application.Id,
                OriginalId = application.OriginalId,
                Name = application.Name,
                CategoryName = application.CategoryName,
                IsUserDefined = application.IsUserDefined
            };
        }

        /// <summary>
        /// Walks fetus, then folder, then feature levels, and detaches creators on every
        /// MeasuredFeature; each one detaches its own child features recursively.
        /// </summary>
        public void DetachMeasureItem()
        {
            foreach (var fetusNode in ChildNodes)
            {
                foreach (var folderNode in fetusNode)
                {
                    foreach (var measuredFeature in folderNode)
                    {
                        var mf = measuredFeature as MeasuredFeature;
                        if (mf != null)
                        {
                            mf.DetachCreator();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a GestationalAge change is handled. The exam's worksheet XML is invalidated first,
        /// then percentiles are recomputed with the new age.
        /// </summary>
        void IScanNode.OnExamInfoPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "GestationalAge":
                    _exam.InvalidateWorksheetXml();
                    UpdateUpdateGrowthPercentile();
                    break;
                default:
                    break;
            }
        }

        private void UpdateUpdateGrowthPercentile()
        {
            // A missing gestational age is passed on as -1 days.
            var gaInDays = GestationalAge.HasValue ? GestationalAge.GetValueOrDefault() : -1;
            UpdateGrowthPercentile(ChildNodes, gaInDays);
        }

        internal static void UpdateGrowthPercentile(IEnumerable<FetusNode> fetusNodes, int gaInDays)
        {
            foreach (var fetusNode in fetusNodes)
            {
                foreach (var folderNode in fetusNode)
                {
                    foreach (var measuredFeature in folderNode)
                    {
                        UpdatePercentileValue(measuredFeature, gaInDays);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every FloatValue on the feature, then recurses into its children. A replayed
        /// feature, or one that is not a MeasuredFeature, is skipped together with its whole
        /// subtree.
        /// </summary>
        private static void UpdatePercentileValue(IMeasuredFeature feature, int gaInDays)
        {
            var mf = feature as MeasuredFeature;
            if (mf != null && !mf.IsReplayed)
            {

                foreach (var kvp in feature.Values)
                {
                    var value = kvp.Value as FloatValue;
                    if (value != null)
                    {
                        value.UpdateFetalGrowthIndex(gaInDays);
                    }
                }

                foreach (var kvp in feature.ChildFeatures)
                {
                    UpdatePercentileValue(kvp.Value, gaInDays);
                }
            }
        }

        #region IScanNode Members

        #region ISerializable Members

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var result = obj as ScanNode;
            return result == null ? null : result.Serialize(xmlDoc);
        }

        /// <summary>
        /// The version is written as four components, e.g. a version 2.0.0.0. A Children element is
        /// always written, even when there are no fetus nodes.
        /// </summary>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var xmlResultSet = xmlDoc.CreateElement("ScanNode");
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, SerializeHelper.VersionKey, SerializeHelper.CurrentVersion.ToString(4)));

            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationOriginalId", _application.OriginalId));
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationId", _application.Id));
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationName", _application.Name));
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationCategoryName", _application.CategoryName));
            xmlResultSet.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsUserDefined", _application.IsUserDefined));

            var xmlChildren = xmlDoc.CreateElement("Children");
            foreach (var childNode in ChildNodes)
            {
                if (childNode != null)
                {
                    var childNodeNode = childNode.Serialize(xmlDoc);
                    if (childNodeNode != null)
                    {
                        xmlChildren.AppendChild(childNodeNode);
                    }
                }
            }
            xmlResultSet.AppendChild(xmlChildren);

            return xmlResultSet;
        }

        /// <summary>
        /// Needs a ScanNodeContext with an ExamInfo and a non-null element; otherwise it returns
        /// null. When the context has scan info, the application comes from it; otherwise it is
        /// rebuilt from the saved attributes, with missing strings as null and IsUserDefined as
        /// false. Any exception while building is logged and also yields null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            var exampleContext = context as ScanNodeContext;
            var xmlScanInfo = xmlElement;
            if (exampleContext != null && exampleContext.ExamInfo != null && xmlScanInfo != null)
            {
                try
                {
                    if (exampleContext.ScanInfo != null)
                    {
                        var scanResult = new ScanNode(ScanNodeContext.GenerateScanNodeId(exampleContext.ExamInfo, exampleContext.ScanInfo),
                            exampleContext.ExamInfo, exampleContext.ScanInfo.ApplicationInfo);
                        scanResult.Initailize(xmlElement, null);
                        return scanResult;
                    }

                    var originalId = SerializeHelper.ParseAttributeValue(xmlScanInfo, "ApplicationOriginalId", (string)null);
                    var name = SerializeHelper.ParseAttributeValue(xmlScanInfo, "ApplicationName", (string)null);
                    var id = SerializeHelper.ParseAttributeValue(xmlScanInfo, "ApplicationId", (string)null);
                    var categoryName = SerializeHelper.ParseAttributeValue(xmlScanInfo, "ApplicationCategoryName", (string)null);
                    var isUserDefined = SerializeHelper.ParseAttributeValue(xmlScanInfo, "IsUserDefined", false);
                    var application = new ApplicationInfo
                    {
                        Id = id,
                        OriginalId = originalId,
                        Name = name,
                        CategoryName = categoryName,
                        IsUserDefined = isUserDefined
                    };
                    var result = new ScanNode(exampleContext.ExamInfo, application);
                    result.Initailize(xmlElement, null);
                    return result;
                }
                catch (System.Exception ex)
                {
                    Logger.WriteLineError("Failed DeSerialize ScanNode!ex:{0}", ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Only the Children element is read; application details are already set by the
        /// constructor. Entries that do not deserialize to a FetusNode are dropped.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context)
        {
            var xmlChildren = xmlElement.SelectSingleNode("Children");
            if (xmlChildren != null)
            {
                foreach (XmlElement xmlChild in xmlChildren.ChildNodes)
                {
                    var child = SerializeHelper.DeSerialize(this, xmlChild) as FetusNode;
                    if (child != null)
                    {
                        ChildNodes.Add(child);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The fetus node is keyed by the invariant-culture text of the index, e.g. fetus 1 becomes
        /// key "1". Missing fetus and folder nodes are created on demand. The scan node lock is
        /// taken before the fetus node lock.
        /// </summary>
        public void AddMeasuredFeature(int fetusIndex, string applicationId, string applicationName, string modeName, string folderName, MeasuredFeature feature)
        {
            var fetusIndexString = fetusIndex.ToString(CultureInfo.InvariantCulture);
            using (LockOnCollectionChanged())
            {
                var fetusNode = TryGetItem(fetusIndexString);
                if (fetusNode == null)
                {
                    fetusNode = new FetusNode(fetusIndex, this);
                    Add(fetusNode);
                }

                using (fetusNode.LockOnCollectionChanged())
                {
                    // The folder key combines application id, mode and folder name, so the same
                    // folder name under different modes gives separate folders.
                    var folderName_ = FolderNode.FormateName(applicationId, modeName, folderName);
                    var folderNode = fetusNode.TryGetItem(folderName_);
                    if (folderNode == null)
                    {
                        folderNode = new FolderNode(applicationId, applicationName, modeName, folderName);
                        fetusNode.Add(folderNode);
                    }

                    // FetusIndex is recorded only when the folder accepts the feature.
                    if (folderNode.Add(feature))
                    {
                        feature.FetusIndex = fetusIndex;
                    }
                }
            }
        }

        /// <summary>
        /// folderNodeKey must be the formatted folder key used by AddMeasuredFeature. A null
        /// feature, or an unknown fetus or folder, returns without change.
        /// </summary>
        internal void RemoveFeature(int fetusIndex, string folderNodeKey, MeasuredFeature feature)
        {
            if (feature == null) return;

            var fetusIndexString = fetusIndex.ToString(CultureInfo.InvariantCulture);
            var fetusNode = TryGetItem(fetusIndexString);
            if (fetusNode == null)
            {
                return;
            }

            var folderNode = fetusNode.TryGetItem(folderNodeKey);
            if (folderNode == null)
            {
                return;
            }

            // Pruning happens only after a successful removal: an emptied folder is removed, then
            // its fetus node if that leaves it empty.
            if (folderNode.Remove(feature))
            {
                if (folderNode.Count == 0)
                {
                    fetusNode.Remove(folderNode);

                    if (fetusNode.Count == 0)
                    {
                        Remove(fetusNode);
                    }
                }
            }
        }

        /// <summary>
        /// Activation recomputes growth percentiles for the current gestational age; deactivation
        /// calls DeActivate on each fetus node instead.
        /// </summary>
        private void OnIsActiveChanged()
        {
            if (_isActive)
            {
                UpdateUpdateGrowthPercentile();
                return;
            }

            foreach (var fetusNode in ChildNodes)
            {
                fetusNode.DeActivate();
            }
        }

        #endregion
    }
}
