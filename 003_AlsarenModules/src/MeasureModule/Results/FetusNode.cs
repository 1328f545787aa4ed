/*
 * Groups one fetus's measurement folders and keeps an averaged obstetric summary for that fetus in
 * step with them. FetusNode holds FolderNode children. When folders are added or removed,
 * OnChildNodesChanged passes their feature nodes and measured features to the nested
 * FetusObInfoNode. That node builds one AvgValue per obstetric item name. Each AvgValue gathers
 * matching value rows from its feature nodes, averages their results in a common unit and averages
 * their growth ages, then calls back so the fetus-level GA and EFW are recomputed. Serialize and
 * Initailize write and read the folders and the averaged info as XML.
 */
namespace Alsaren.Modules.MeasureModule.Results
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.MeasureModule.OBGraphs;
    using Alsaren.Modules.MeasureModule.Primitives;
    using Alsaren.Modules.MeasureModule.Primitives.EFW;
    using Alsaren.Modules.MeasureModule.WorkSheets;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Results-tree node for one fetus, named by its index as invariant-culture text. Its
    /// FolderNode children feed the averaged obstetric info only when the constructor received a
    /// scan node.
    /// </summary>
    public class FetusNode : ResultsNode<FolderNode>, ISerializableData
    {
        private const string TypeName = "Measure.FetusNode";

        /// <summary>
        /// Index -1 maps to an empty label, so an unset index gives no description. Indices outside
        /// -1 to 3 are absent, and ParseFetusDescription falls back to an empty string for them as
        /// well.
        /// </summary>
        private static readonly Dictionary<int, string> FetusIndexToDescription = new Dictionary<int, string>
        {
            { -1, string.Empty },
            { 0, "A" },
            { 1, "B" },
            { 2, "C" },
            { 3, "D" }
        };

        /// <summary>
        /// Stays null when the constructor gets no scan node. In that case IsEmpty looks only at
        /// folders, AvgUsOBInfo returns null, Serialize writes no FetalAvgUsOBInfo element,
        /// Initailize skips it, and folder changes are not wired into any averages.
        /// </summary>
        private readonly FetusObInfoNode _fetusObInfoNode;

        /// <summary>
        /// The base node name is the index in invariant culture, so index 0 gives "0" and -1 gives
        /// "-1" regardless of the current culture.
        /// </summary>
        public FetusNode(int fetusIndex, IScanNode scanNode,
            CollectionChangedEventHandler<FolderNode> childNodesChangedCallback = null)
            : base(fetusIndex.ToString(CultureInfo.InvariantCulture), childNodesChangedCallback)
        {
            this.FetusIndex = fetusIndex;
            if (scanNode != null)
            {
                this._fetusObInfoNode = new FetusObInfoNode(this.FetusIndex, scanNode.ApplicationName, scanNode.CategoryName);
            }
        }

        #region Implement ISerializableData

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        #endregion

        public int FetusIndex { get; private set; }

        /// <summary>
        /// True only when there are no folders and, if averaged info exists, it also holds no
        /// feature nodes. Feature nodes can be restored straight from XML, so a fetus with zero
        /// folders but two restored feature nodes is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                var isEmpty = this.Count <= 0;
                if (this._fetusObInfoNode != null)
                {
                    isEmpty = isEmpty && !(this._fetusObInfoNode.FeatureNodes.Count > 0);
                }

                return isEmpty;
            }
        }

        public IFetusOBInfoNode AvgUsOBInfo
        {
            get { return this._fetusObInfoNode; }
        }

        /// <summary>
        /// Passed as the column count to every FeatureNode that the averaged info creates for an
        /// obstetric item.
        /// </summary>
        public static int DefaultOBItemMaxColumnsCount
        {
            get { return 5; }
        }

        /// <summary>
        /// Returns null for any object that is not a FetusNode, instead of throwing.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var fetusNode = obj as FetusNode;
            if (fetusNode != null)
            {
                return fetusNode.Serialize(xmlDoc);
            }

            return null;
        }

        /// <summary>
        /// A missing FetusIndex attribute gives -1, which has an empty description. The context is
        /// used only if it is an IScanNode; any other context yields a node without averaged info,
        /// so the saved FetalAvgUsOBInfo element is then ignored.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var fetusIndex = SerializeHelper.ParseAttributeValue(xmlElement, "FetusIndex", -1);
                var fetusNode = new FetusNode(fetusIndex, context as IScanNode);
                fetusNode.Initailize(xmlElement, null);
                return fetusNode;
            }

            return null;
        }

        /// <summary>
        /// Writes a FetusNode element with TypeName and FetusIndex attributes and a Children
        /// element that is present even when empty. Null folders, or folders whose XML is null, are
        /// left out. The FetalAvgUsOBInfo element is appended last, and only when averaged info
        /// exists.
        /// </summary>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var xmlElement = xmlDoc.CreateElement("FetusNode");

            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FetusIndex", this.FetusIndex));

            var childrenXmlElement = xmlDoc.CreateElement("Children");
            foreach (var resultNode in this.ChildNodes)
            {
                if (resultNode != null)
                {
                    var xmlFolderNode = resultNode.Serialize(xmlDoc);
                    if (xmlFolderNode != null)
                    {
                        childrenXmlElement.AppendChild(xmlFolderNode);
                    }
                }
            }
            xmlElement.AppendChild(childrenXmlElement);

            if (this._fetusObInfoNode != null)
            {
                var xmlFetalOBInfoNode = this._fetusObInfoNode.Serialize(xmlDoc);
                if (xmlFetalOBInfoNode != null)
                {
                    xmlElement.AppendChild(xmlFetalOBInfoNode);
                }
            }

            return xmlElement;
        }

        /// <summary>
        /// The averaged info is restored before the folders. Because of this order, measured
        /// features from folders added afterwards join the restored feature nodes with the same
        /// name instead of creating new ones.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context)
        {
            var avgUsOBInfoXmlElement = xmlElement.SelectSingleNode("FetalAvgUsOBInfo") as XmlElement;
            if (avgUsOBInfoXmlElement != null && this._fetusObInfoNode != null)
            {
                this._fetusObInfoNode.Initailize(avgUsOBInfoXmlElement, null);
            }

            var childrenXmlNode = xmlElement.SelectSingleNode("Children");
            if (childrenXmlNode != null)
            {
                foreach (XmlElement folderNodeElement in childrenXmlNode.ChildNodes)
                {
                    // Each folder element is deserialized with this fetus as context. Results that
                    // are not FolderNode are dropped without error.
                    var node = SerializeHelper.DeSerialize(this, folderNodeElement) as FolderNode;
                    if (node != null)
                    {
                        this.ChildNodes.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Passes deactivation to every folder. The averaged info is not touched here.
        /// </summary>
        internal void DeActivate()
        {
            foreach (var obj in this.ChildNodes)
            {
                obj.DeActivate();
            }
        }

        /// <summary>
        /// The base handler runs first. For each removed folder, the handlers are unsubscribed and
        /// then the folder's current feature nodes and measured features are replayed as removals.
        /// Added folders are subscribed and their existing content is replayed as additions, so the
        /// averages cover content that was already inside a folder before it was attached.
        /// </summary>
        protected override void OnChildNodesChanged(CollectionChangedArgs<FolderNode> e)
        {
            base.OnChildNodesChanged(e);

            if (this._fetusObInfoNode != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    item.FeatureNodesChanged -= this._fetusObInfoNode.OnFeatureNodesChanged;
                    item.ChildNodesChanged -= this._fetusObInfoNode.OnMeasuredFeaturesChanged;

                    // The lists are snapshotted with ToList, so the replay does not enumerate the
                    // folder's live collections while the handlers change state.
                    this._fetusObInfoNode.OnFeatureNodesChanged(
                        item,
                        new CollectionChangedArgs<FeatureNode>(item.FeatureNodes.ToList(), null));

                    this._fetusObInfoNode.OnMeasuredFeaturesChanged(
                        item,
                        new CollectionChangedArgs<IMeasuredFeature>(item.ToList(), null));
                }

                foreach (var item in e.AddedItems)
                {
                    item.FeatureNodesChanged += this._fetusObInfoNode.OnFeatureNodesChanged;
                    item.ChildNodesChanged += this._fetusObInfoNode.OnMeasuredFeaturesChanged;

                    this._fetusObInfoNode.OnFeatureNodesChanged(
                        item,
                        new CollectionChangedArgs<FeatureNode>(null, item.FeatureNodes.ToList()));

                    this._fetusObInfoNode.OnMeasuredFeaturesChanged(
                        item,
                        new CollectionChangedArgs<IMeasuredFeature>(null, item.ToList()));
                }
            }
        }

        /// <summary>
        /// Index 1 gives "B". With showFetus it becomes "Fetus B", and needTranslate swaps in the
        /// translated word. With showFetus false the result is just "B". Index -1 or any unmapped
        /// index returns an empty string whatever the flags are.
        /// </summary>
        public static string ParseFetusDescription(int fetusIndex, bool needTranslate = false, bool showFetus = true)
        {
            if (!FetusIndexToDescription.TryGetValue(fetusIndex, out string fetusDes))
            {
                fetusDes = string.Empty;
            }
            if (!string.IsNullOrEmpty(fetusDes) && showFetus)
            {
                fetusDes = string.Format("{0} {1}", needTranslate ? TranslateHelper.Translate("Fetus") : "Fetus", fetusDes);
            }
            return fetusDes;
        }

        /// <summary>
        /// Per-fetus averaged obstetric data. It is named by fetus index and exposes the averaged
        /// item values, the mean gestational age and the estimated fetal weight computed from them.
        /// </summary>
        private class FetusObInfoNode : UpdateObjectBase, IFetusOBInfoNode, INamedObject<int>
        {
            public event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;

            public event EventHandler IsWorkingChanged;

            /// <summary>
            /// Holds at most one AvgValue per item name. An entry is created when the first feature
            /// node with that name arrives and removed once a removal leaves it with no value rows.
            /// </summary>
            private readonly NamedList<AvgValue> _avgValues;
            /// <summary>
            /// Looked up by name in AvailableEFWMethods. An empty or unknown name makes EFWMethod
            /// null, and then EFW is no longer recomputed.
            /// </summary>
            private string _efwMethodName;
            private readonly FloatValue _efw;
            private readonly NamedList<FeatureNode> _featureNodes;
            private readonly int _fetusIndex;
            /// <summary>
            /// Every distinct name from the obstetric-specific items and the EFW dependent items.
            /// Only feature nodes whose names appear here get an AvgValue.
            /// </summary>
            private static readonly List<string> _obItems;
            /// <summary>
            /// Starts invalid and stays invalid until at least one averaged item has a valid growth
            /// age.
            /// </summary>
            private float _gaInDays = PatientUtilities.InvalidGA;
            /// <summary>
            /// Wraps DoAvgTransaction. OnFeatureNodesChanged pauses it for the duration of a batch
            /// of add and remove operations.
            /// </summary>
            private readonly ProcessingBreaker _avgTransaction;
            private bool _isWorking;

            #region INamedObject

            int INamedObject<int>.Name
            {
                get { return this._fetusIndex; }
            }

            #endregion INamedObject

            /// <summary>
            /// TryUpdate runs only when the value actually changes, so assigning the same mean
            /// again is silent.
            /// </summary>
            public float GAInDays
            {
                get { return this._gaInDays; }
                private set
                {
                    if (this._gaInDays != value)
                    {
                        this._gaInDays = value;
                        this.TryUpdate();
                    }
                }
            }

            public FloatValue EFW
            {
                get { return this._efw; }
            }

            /// <summary>
            /// The getter resolves the stored name each time. Setting null stores an empty name. A
            /// real change recomputes EFW and then calls TryUpdate inside a single updating lock.
            /// </summary>
            public IEFWMethod EFWMethod
            {
                get { return this.AvailableEFWMethods.TryGetItem(this._efwMethodName); }
                set
                {
                    if (this.AvailableEFWMethods.TryGetItem(this._efwMethodName) != value)
                    {
                        using (this.LockOnUpdating())
                        {
                            this._efwMethodName = (value == null) ? string.Empty : value.Name;
                            this.UpdateEFW();
                            this.TryUpdate();
                        }
                    }
                }
            }

            private INamedList<IEFWMethod> AvailableEFWMethods
            {
                get { return Primitives.EFW.EFW.AvailableMethods; }
            }

            public bool IsEmpty
            {
                get { return this._featureNodes.Count <= 0; }
            }

            /// <summary>
            /// True as soon as any item average has at least one value row, even if that row's
            /// result is NaN.
            /// </summary>
            public bool HasValideAvgValues
            {
                get { return this._avgValues.Any(x => !x.IsEmpty); }
            }

            public INamedList<FeatureNode> FeatureNodes
            {
                get { return this._featureNodes; }
            }

            public string ApplicationName { get; private set; }

            public string CategoryName { get; private set; }

            /// <summary>
            /// IsWorkingChanged is raised only when the flag flips, not on every recomputation.
            /// </summary>
            public bool IsWorking
            {
                get { return this._isWorking; }
                private set
                {
                    if (this._isWorking != value)
                    {
                        this._isWorking = value;

                        this.OnIsWorkingChanged();
                    }
                }
            }


            /// <summary>
            /// EFW is kept in grams. The default method is the measure service's working method,
            /// and it is used only when the product setting SupportEFW (true if absent) allows it
            /// and the service offers EFW. Otherwise the name starts out empty.
            /// </summary>
            internal FetusObInfoNode(int fetalIndex, string applicationName, string categoryName)
            {
                this._fetusIndex = fetalIndex;
                this.ApplicationName = applicationName;
                this.CategoryName = categoryName;
                this._avgTransaction = new ProcessingBreaker(this.DoAvgTransaction);
                this._avgValues = new NamedList<AvgValue>(this.OnAvgValuesChanged);
                this._featureNodes = new NamedList<FeatureNode>(this.OnOBFeatureNodesChanged);
                this._efw = new FloatValue("EFW") { Unit = Unit.G, TargetUnit = Unit.G };
                this._efw.Updated += this.OnEFWUpdated;

                var methodName = string.Empty;
                var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                if (ResourceManager.GetValue("Product-GeneralSpecification", "SupportEFW", true)
                    && measureService != null
                    && measureService.ObstetricDataProvider.EFW != null)
                {
                    methodName = measureService.ObstetricDataProvider.EFW.WorkingMethod.Id;
                }
                this._efwMethodName = methodName;
            }

            /// <summary>
            /// Change callback of _featureNodes. The averages are updated first, then external
            /// listeners get the same arguments. After that, IsWorkingChanged subscriptions follow
            /// the added and removed nodes, and IsWorking is recomputed over the whole list.
            /// </summary>
            private void OnOBFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                this.OnFeatureNodesChanged(sender, e);

                var handler = this.FeatureNodesChanged;
                if (handler != null)
                {
                    handler(this, e);
                }

                foreach (var node in e.RemovedItems)
                {
                    node.IsWorkingChanged -= this.OnFeturesNodeIsWorkingChanged;
                }

                foreach (var node in e.AddedItems)
                {
                    node.IsWorkingChanged += this.OnFeturesNodeIsWorkingChanged;
                }

                this.OnFeturesNodeIsWorkingChanged(this, EventArgs.Empty);
            }

            /// <summary>
            /// Recomputed from all nodes rather than from the sender. For example, when the last
            /// working node is removed, the flag drops to false and the event fires.
            /// </summary>
            private void OnFeturesNodeIsWorkingChanged(object sender, EventArgs e)
            {
                this.IsWorking = FeatureNodes.Any(x => x != null && x.IsWorking);
            }

            private void OnIsWorkingChanged()
            {
                var handler = this.IsWorkingChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Subscribed to each folder's ChildNodesChanged. A removed feature leaves its
            /// same-named feature node, and that node stays even if it becomes empty. Added
            /// features are kept only when their name is in ObstetricDataProvider.ObSpecificItems.
            /// A feature node is created the first time a name appears, and the Contains check
            /// stops the same feature from being added twice.
            /// </summary>
            internal void OnMeasuredFeaturesChanged(object sender, CollectionChangedArgs<IMeasuredFeature> e)
            {
                using (this._featureNodes.LockOnCollectionChanged())
                {
                    foreach (var obFeature in e.RemovedItems)
                    {
                        var featureNode = this._featureNodes.TryGetItem(obFeature.Name);
                        if (featureNode != null)
                        {
                            featureNode.Remove(obFeature);
                        }
                    }

                    foreach (var obFeature in e.AddedItems)
                    {
                        if (ObstetricDataProvider.ObSpecificItems.ContainsKey(obFeature.Name))
                        {
                            var featureNode = this._featureNodes.TryGetItem(obFeature.Name);
                            if (featureNode == null)
                            {
                                featureNode = new FeatureNode(obFeature.Name, DefaultOBItemMaxColumnsCount);
                                this._featureNodes.Add(featureNode);
                            }

                            if (!featureNode.Contains(obFeature))
                            {
                                featureNode.Add(obFeature);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Fills _obItems once for the type. Obstetric item names come first, skipping null
            /// entries, empty names and duplicates. EFW dependent item names not already present
            /// follow.
            /// </summary>
            static FetusObInfoNode()
            {
                _obItems = new List<string>();
                foreach (var obt in ObstetricDataProvider.ObSpecificItems)
                {
                    if (obt != null
                        && !string.IsNullOrEmpty(obt.Name)
                        && !_obItems.Contains(obt.Name))
                    {
                        _obItems.Add(obt.Name);
                    }
                }
                foreach (var obt in Primitives.EFW.EFW.DependentItems)
                {
                    if (!_obItems.Contains(obt))
                    {
                        _obItems.Add(obt);
                    }
                }
            }
            /// <summary>
            /// Called both for this node's own feature list and for each folder's feature nodes, so
            /// same-named nodes from both sources share one AvgValue. AddFeatureNode ignores a node
            /// it already holds. All of this runs under the updating lock with the average
            /// transaction paused.
            /// </summary>
            internal void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                using (this.LockOnUpdating())
                {
                    using (this._avgTransaction.PauseProcessing())
                    {
                        foreach (var node in e.RemovedItems)
                        {
                            if (node != null)
                            {
                                var avgValue = this._avgValues.TryGetItem(node.Name);
                                if (avgValue != null)
                                {
                                    avgValue.RemoveFeatureNode(node);
                                    // Only IsEmpty, meaning no remaining value rows, drops the
                                    // average. An average whose nodes are all gone but which still
                                    // has rows is kept.
                                    if (avgValue.IsEmpty)
                                    {
                                        this._avgValues.Remove(avgValue);
                                    }
                                }
                            }
                        }

                        foreach (var node in e.AddedItems)
                        {
                            if (node != null && _obItems.Contains(node.Name))
                            {
                                var avgValue = this._avgValues.TryGetItem(node.Name);
                                if (avgValue == null)
                                {
                                    avgValue = new AvgValue(node.Name, this.OnOBItemValueChanged);
                                    this._avgValues.Add(avgValue);
                                }

                                avgValue.AddFeatureNode(node);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// GA is recomputed before EFW, inside one updating lock.
            /// </summary>
            private void DoAvgTransaction()
            {
                using (this.LockOnUpdating())
                {
                    this.UpdateGA();
                    this.UpdateEFW();
                }
            }

            /// <summary>
            /// "EFW" is matched with an ordinal, case-sensitive comparison and returns a clone of
            /// EFW, even when its value is NaN. Any other name returns a clone of that item's
            /// average, and false when the item has no average or no computed value.
            /// </summary>
            public bool TryGetAvgUsValue(string featureName, out FloatValue value)
            {
                value = null;
                if (string.Equals(featureName, "EFW"))
                {
                    value = this.EFW.Clone() as FloatValue;
                }
                else
                {
                    var avgValue = this._avgValues.TryGetItem(featureName);
                    if (avgValue != null && avgValue.Value != null)
                    {
                        value = avgValue.Value.Clone() as FloatValue;
                    }
                }
                return value != null;
            }

            /// <summary>
            /// Any change to EFW, including one made through SetEFW, leads to TryUpdate.
            /// </summary>
            private void OnEFWUpdated(object sender, EventArgs e)
            {
                this.TryUpdate();
            }

            private void OnAvgValuesChanged(object sender, CollectionChangedArgs<AvgValue> e)
            {
            }

            /// <summary>
            /// AvgValue reports "GA" for growth-age changes and its own name for value changes. GA
            /// recomputes the fetus mean, a name that the current EFW method depends on recomputes
            /// EFW, and all other names are ignored.
            /// </summary>
            private void OnOBItemValueChanged(string key)
            {
                using (this.LockOnUpdating())
                {
                    if (string.Equals(key, "GA"))
                    {
                        this.UpdateGA();
                    }
                    else if (this.EFWMethod != null && this.EFWMethod.DependentItems.Contains(key))
                    {
                        this.UpdateEFW();
                    }
                }
            }

            /// <summary>
            /// Dependent items are visited in the method's own order. Items with no average, a null
            /// value or a NaN value are skipped, so the method may get fewer values than it depends
            /// on and decides the result itself. With no method, EFW keeps its last value.
            /// </summary>
            private void UpdateEFW()
            {
                if (this.EFWMethod != null)
                {
                    var valueList = new List<FloatValue>();
                    foreach (var itemName in this.EFWMethod.DependentItems)
                    {
                        var avgValue = this._avgValues.TryGetItem(itemName);
                        if (avgValue != null && avgValue.Value != null && !avgValue.Value.IsNaN)
                        {
                            valueList.Add(avgValue.Value);
                        }
                    }
                    SetEFW(this.EFWMethod.EstimateFetalWeight(valueList));
                }
            }

            /// <summary>
            /// Takes the value and units of <paramref name="efw"/> as one update.
            /// </summary>
            private void SetEFW(FloatValue efw)
            {
                using (this._efw.LockOnUpdate())
                {
                    this._efw.Value = efw.Value;
                    this._efw.Unit = efw.Unit;
                    this._efw.TargetUnit = efw.TargetUnit;
                }
            }

            /// <summary>
            /// Mean of the items' valid growth ages. For example, items at 140 and 150 days plus
            /// one invalid item give 145. When no item is valid, the result is InvalidGA.
            /// </summary>
            private void UpdateGA()
            {
                var gaList = new List<float>();

                foreach (var avgValue in this._avgValues)
                {
                    if (PatientUtilities.IsValidGA(avgValue.GAInDays))
                    {
                        gaList.Add(avgValue.GAInDays);
                    }
                }

                this.GAInDays = gaList.Count > 0 ? gaList.Average() : PatientUtilities.InvalidGA;
            }

            /// <summary>
            /// The saved method name replaces the constructor's default, and a missing attribute
            /// empties it. The saved EFW is applied only if it parses and is not NaN. A parse
            /// exception is swallowed, leaving EFW as it was. Restored feature nodes are
            /// deserialized with this node as context.
            /// </summary>
            internal void Initailize(XmlElement xmlElement, object context)
            {
                this._efwMethodName = SerializeHelper.ParseAttributeValue(xmlElement, "EFWMethod", string.Empty);

                var efwXmlNode = xmlElement.SelectSingleNode("MeasuredValue") as XmlElement;
                if (efwXmlNode != null)
                {
                    FloatValue fv = null;
                    try
                    {
                        fv = FloatValue.ToObject(null, efwXmlNode) as FloatValue;
                    }
                    catch (Exception)
                    {
                        fv = null;
                    }
                    if (fv != null && !fv.IsNaN)
                    {
                        SetEFW(fv);
                    }
                }

                using (this._featureNodes.LockOnCollectionChanged())
                {
                    var obNode = xmlElement.SelectSingleNode("ObFeatureNodes");
                    if (obNode != null)
                    {
                        foreach (XmlElement featureNodeXmlNode in obNode.ChildNodes)
                        {
                            var featureNode = SerializeHelper.DeSerialize(this, featureNodeXmlNode) as FeatureNode;
                            if (featureNode != null)
                            {
                                this._featureNodes.Add(featureNode);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The method name attribute is written only when it is non-empty. EFW is written only
            /// when it is not NaN, and its element name comes from FloatValue's own serializer. The
            /// feature-node list is written only when it is non-empty. Averages and GA are not
            /// written; they are derived state that the change handlers compute from feature-node
            /// rows.
            /// </summary>
            internal XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement xmlElement = xmlDoc.CreateElement("FetalAvgUsOBInfo");
                if (!string.IsNullOrEmpty(this._efwMethodName))
                {
                    xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "EFWMethod", this._efwMethodName));
                }
                if (this.EFW != null && !this.EFW.IsNaN)
                {
                    var efwXmlElement = this.EFW.Serialize(xmlDoc);
                    if (efwXmlElement != null)
                    {
                        xmlElement.AppendChild(efwXmlElement);
                    }
                }

                if (this.FeatureNodes != null && this.FeatureNodes.Count > 0)
                {
                    var featureNodesXElement = xmlDoc.CreateElement("ObFeatureNodes");
                    foreach (var node in this.FeatureNodes.Where(x => x != null))
                    {
                        var featureNodeXElement = SerializeHelper.Serialize(node, xmlDoc);
                        if (featureNodeXElement != null)
                        {
                            featureNodesXElement.AppendChild(featureNodeXElement);
                        }
                    }
                    xmlElement.AppendChild(featureNodesXElement);
                }

                return xmlElement;
            }
        }

        /// <summary>
        /// Average of one obstetric item across all its feature nodes. For an item named X, rows
        /// named "X,X" supply measured values and rows named "X,GA" supply growth ages.
        /// </summary>
        private class AvgValue : INamedObject<string>
        {
            private readonly Action<string> _valueChangedAction;
            private readonly NotificationList<FeatureNode> _featureNodes;
            private readonly NotificationList<ValueRow> _valueRows;
            private readonly string _valueRowKey;
            private readonly string _gaRowKey;
            private FloatValue _value;
            private Unit _unit;
            private float _gaInDays;

            public string Name { get; private set; }

            /// <summary>
            /// The comparison is by reference, and every recompute with data builds a new
            /// FloatValue, so the callback fires on each such recompute. Only null being replaced
            /// by null stays silent.
            /// </summary>
            public FloatValue Value
            {
                get { return this._value; }
                private set
                {
                    if (this._value != value)
                    {
                        this._value = value;
                        this._valueChangedAction(this.Name);
                    }
                }
            }

            /// <summary>
            /// Starts at float.MinValue rather than InvalidGA, so the first computation notifies
            /// with "GA" unless InvalidGA equals float.MinValue.
            /// </summary>
            public float GAInDays
            {
                get { return this._gaInDays; }
                private set
                {
                    if (this._gaInDays != value)
                    {
                        this._gaInDays = value;
                        this._valueChangedAction("GA");
                    }
                }
            }

            /// <summary>
            /// Counts rows of both keys, so a single GA row is enough to make the average
            /// non-empty.
            /// </summary>
            public bool IsEmpty
            {
                get { return this._valueRows.Count <= 0; }
            }

            internal AvgValue(string name, Action<string> valueChangedAction, bool needAvgGA = true)
            {
                this._valueChangedAction = valueChangedAction;
                this.Name = name;

                this._valueRows = new NotificationList<ValueRow>(this.OnValueRowsChanged);
                this._valueRowKey = string.Format("{0},{0}", this.Name);
                this._gaRowKey = string.Format("{0},{1}", this.Name, "GA");

                this._featureNodes = new NotificationList<FeatureNode>(this.OnFeatureNodesChanged);
                this._value = null;
                this._unit = Unit.Undefined;
                this._gaInDays = float.MinValue;
            }

            /// <summary>
            /// A node with a different name, or one that is already held, is ignored.
            /// </summary>
            public void AddFeatureNode(FeatureNode featureNode)
            {
                if (featureNode != null
                    && featureNode.Name == this.Name
                    && !this._featureNodes.Contains(featureNode))
                {
                    this._featureNodes.Add(featureNode);
                }
            }

            public void RemoveFeatureNode(FeatureNode featureNode)
            {
                if (featureNode != null
                    && this._featureNodes.Contains(featureNode))
                {
                    this._featureNodes.Remove(featureNode);
                }
            }

            /// <summary>
            /// Same replay pattern as the fetus level: unsubscribe and remove a node's current
            /// rows, or subscribe and add them, using a snapshot of the rows.
            /// </summary>
            private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                using (this._valueRows.LockOnCollectionChanged())
                {
                    foreach (var node in e.RemovedItems)
                    {
                        node.RowsChanged -= this.OnFeatureNodeRowsChanged;
                        this.OnFeatureNodeRowsChanged(node, new CollectionChangedArgs<WorkSheetRow>(node.Rows.ToList(), null));
                    }

                    foreach (var node in e.AddedItems)
                    {
                        node.RowsChanged += this.OnFeatureNodeRowsChanged;
                        this.OnFeatureNodeRowsChanged(node, new CollectionChangedArgs<WorkSheetRow>(null, node.Rows.ToList()));
                    }
                }
            }

            /// <summary>
            /// Any row being removed is dropped if it is held. Added rows are kept only when they
            /// are ValueRows whose name equals one of the two keys, and the Contains check avoids
            /// duplicates.
            /// </summary>
            private void OnFeatureNodeRowsChanged(object sender, CollectionChangedArgs<WorkSheetRow> e)
            {
                using (this._valueRows.LockOnCollectionChanged())
                {
                    foreach (var row in e.RemovedItems)
                    {
                        var valueRow = row as ValueRow;
                        if (this._valueRows.Contains(valueRow))
                        {
                            this._valueRows.Remove(valueRow);
                        }
                    }

                    foreach (var row in e.AddedItems)
                    {
                        var valueRow = row as ValueRow;
                        if (valueRow != null)
                        {
                            if (string.Equals(valueRow.Name, this._valueRowKey)
                                || string.Equals(valueRow.Name, this._gaRowKey))
                            {
                                if (!this._valueRows.Contains(valueRow))
                                {
                                    this._valueRows.Add(valueRow);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Row result subscriptions follow the list, and the averages are recomputed after
            /// every list change, including when rows are only removed.
            /// </summary>
            private void OnValueRowsChanged(object sender, CollectionChangedArgs<ValueRow> e)
            {
                foreach (var row in e.RemovedItems)
                {
                    row.ResultValueChanged -= this.OnValueResultChanged;
                }

                foreach (var row in e.AddedItems)
                {
                    row.ResultValueChanged += this.OnValueResultChanged;
                }

                this.OnValueResultChanged(this, EventArgs.Empty);
            }

            /// <summary>
            /// Value rows contribute non-NaN FloatValue results and, when present, a valid growth
            /// age from their growth index. GA rows contribute only results flagged
            /// WorksheetAffinity that are not NaN, convert to Unit.WeekPlusDay and form a valid GA.
            /// </summary>
            private void OnValueResultChanged(object sender, EventArgs e)
            {
                var valuesList = new List<FloatValue>();
                var gaList = new List<float>();

                foreach (var row in this._valueRows)
                {
                    if (string.Equals(row.Name, this._valueRowKey))
                    {
                        var fLv = row.Result as FloatValue;
                        if (fLv != null && !fLv.IsNaN)
                        {
                            valuesList.Add(fLv);

                            if (fLv.FetalGrowthIndex != null
                                && PatientUtilities.IsValidGA(fLv.FetalGrowthIndex.GrowthAge.Days))
                            {
                                gaList.Add(fLv.FetalGrowthIndex.GrowthAge.Days);
                            }
                        }
                    }
                    else if (string.Equals(row.Name, this._gaRowKey))
                    {
                        var fLv = row.Result as FloatValue;
                        float resultValue;
                        if (fLv != null &&
                            fLv.WorksheetAffinity &&
                            !fLv.IsNaN &&
                            UnitExtension.TryConvertUnit(fLv.Value, fLv.Unit, Unit.WeekPlusDay, out resultValue) &&
                            PatientUtilities.IsValidGA(resultValue))
                        {
                            gaList.Add(resultValue);
                        }
                    }
                }

                // The first value's unit becomes the common unit, and values that cannot convert
                // to it are dropped. For example, 2.0 in that unit plus a value that converts to
                // 2.5 gives an average of 2.25 in the first unit.
                var commonValuesList = new List<float>();
                if (valuesList.Count > 0)
                {
                    this._unit = valuesList[0].Unit;
                    foreach (var fLv in valuesList)
                    {
                        float resultValue;
                        if (UnitExtension.TryConvertUnit(fLv.Value, fLv.Unit, this._unit, out resultValue))
                        {
                            commonValuesList.Add(resultValue);
                        }

                    }
                }

                if (commonValuesList.Count > 0)
                {
                    var avgValue = commonValuesList.Average(x => x);
                    this.Value = new FloatValue(this.Name) { Value = avgValue, Unit = this._unit };
                }
                else
                {
                    // With no convertible values, the unit resets to Undefined and Value becomes
                    // null. This notifies only if a value existed before.
                    this._unit = Unit.Undefined;
                    this.Value = null;
                }

                // Averages growth ages from both row kinds together. For example, 140 and 146 days
                // give 143. With none, the result is InvalidGA.
                this.GAInDays = gaList.Count > 0 ? gaList.Average() : PatientUtilities.InvalidGA;
            }
        }
    }
}
