/*
 * Groups measured features under a name built from application id, mode and folder. It also keeps
 * a named list of FeatureNode objects that buckets its children by feature name. When children
 * change, OnChildNodesChanged forwards the change to HandleChildNodesChanged, unless the folder
 * was built with isCreateWorkSheet false. That handler adds or removes each feature in the
 * FeatureNode of the same name and skips names listed in ObstetricDataProvider.ObSpecificItems.
 * Any change to the feature node list raises FeatureNodesChanged, moves the IsWorkingChanged
 * subscriptions and recomputes IsWorking. Serialize writes the attributes plus Children and
 * FeatureNodes elements. Initailize reads FeatureNodes first and then Children, each inside a
 * change lock.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FolderNode : ResultsNode<IMeasuredFeature>, ISerializableData
    {
        private const string TypeName = "Measure.FolderNode";

        /// <summary>
        /// Feature nodes are keyed by their Name. The same name is used to find the bucket for each
        /// child feature.
        /// </summary>
        private readonly NamedList<string, FeatureNode> _featureNodes;
        /// <summary>
        /// Set once in the constructor to either HandleChildNodesChanged or DoNothing, so feature
        /// nodes are kept in sync only when a worksheet is created.
        /// </summary>
        private Action<CollectionChangedArgs<IMeasuredFeature>> _childFeaturesChangedAction;

        public event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;

        public string FolderName { get; private set; }

        public string ModeName { get; private set; }

        public string ApplicationId { get; private set; }

        public string Application { get; private set; }

        string ISerializableData.TypeName => TypeName;

        /// <summary>
        /// 当前文件夹中的特性的开始序号
        /// </summary>
        internal int StartIndex { get; private set; }

        public INamedList<string, FeatureNode> FeatureNodes { get { return _featureNodes; } }

        /// <summary>
        /// The base name comes from FormateName. For example, ("App", "B", "Liver") gives
        /// "App_B_Liver".
        /// </summary>
        public FolderNode(string applicationId, string applicationName, string modeName, string folderName, CollectionChangedEventHandler<IMeasuredFeature> childNodesChangedCallback = null, bool isCreateWorkSheet = true)
            : base(FormateName(applicationId, modeName, folderName), childNodesChangedCallback)
        {
            FolderName = folderName;
            ApplicationId = applicationId;
            Application = applicationName;
            ModeName = modeName;
            // Binding OnFeatureNodesChanged means every add or remove on this list raises
            // FeatureNodesChanged and refreshes IsWorking.
            _featureNodes = new NamedList<FeatureNode>(OnFeatureNodesChanged);
            if (isCreateWorkSheet)
            {
                _childFeaturesChangedAction = HandleChildNodesChanged;
            }
            else
            {
                _childFeaturesChangedAction = DoNothing;
            }
        }

        internal static string FormateName(string applicationId, string mode, string folder)
        {
            // Joins the three parts with underscores, in the order application, mode, folder.
            return string.Format("{0}_{1}_{2}", applicationId, mode, folder);
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var folder = obj as FolderNode;
            return folder?.Serialize(xmlDoc);
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = xmlDoc.CreateElement("FloderNode");
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FolderName", FolderName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ModeName", ModeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationId", ApplicationId));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Application", Application));

            // Children is written only when the list is non-empty. Null children, and children
            // that serialize to null, are skipped.
            if (ChildNodes != null && ChildNodes.Count > 0)
            {
                var childrenElement = xmlDoc.CreateElement("Children");
                foreach (var node in ChildNodes)
                {
                    if (node != null)
                    {
                        var nodeElement = SerializeHelper.Serialize(node, xmlDoc);
                        if (nodeElement != null)
                        {
                            childrenElement.AppendChild(nodeElement);
                        }
                    }
                }

                element.AppendChild(childrenElement);
            }

            // FeatureNodes follows the same rule: it is written only when non-empty, and null or
            // unserializable entries are left out.
            if (_featureNodes != null && _featureNodes.Count > 0)
            {
                var featuresElement = xmlDoc.CreateElement("FeatureNodes");
                foreach (var node in _featureNodes.Where(x => x != null))
                {
                    var nodeElement = SerializeHelper.Serialize(node, xmlDoc);
                    if (nodeElement != null)
                    {
                        featuresElement.AppendChild(nodeElement);
                    }
                }

                element.AppendChild(featuresElement);
            }

            return element;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var folderName = xmlElement.ParseAttributeValue("FolderName");
                var modeName = xmlElement.ParseAttributeValue("ModeName");
                var appId = xmlElement.ParseAttributeValue("ApplicationId");
                var appName = xmlElement.ParseAttributeValue("Application");
                // The folder is built with the default isCreateWorkSheet true, so children loaded
                // later also fill the feature nodes through HandleChildNodesChanged.
                var node = new FolderNode(appId, appName, modeName, folderName);
                node.Initailize(xmlElement, null);
                return node;
            }

            return null;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // Both lists are filled inside LockOnCollectionChanged scopes. Feature nodes are
            // loaded before children, and this folder is passed as the deserialization context.
            using (_featureNodes.LockOnCollectionChanged())
            {
                var featuresNode = xmlElement.SelectSingleNode("FeatureNodes");
                if (featuresNode != null)
                {
                    //feature nodes 
                    foreach (XmlElement element in featuresNode.ChildNodes)
                    {
                        var featureNode = SerializeHelper.DeSerialize(this, element) as FeatureNode;
                        // Feature nodes whose name is a key in ObSpecificItems are dropped. This
                        // is the same filter that HandleChildNodesChanged applies to added
                        // features.
                        if (featureNode != null && !ObstetricDataProvider.ObSpecificItems.ContainsKey(featureNode.Name))
                        {
                            _featureNodes.Add(featureNode);
                        }
                    }
                }

                using (ChildNodes.LockOnCollectionChanged())
                {
                    var childrenElement = xmlElement.SelectSingleNode("Children");
                    if (childrenElement != null)
                    {
                        foreach (XmlElement element in childrenElement.ChildNodes)
                        {
                            var child = SerializeHelper.DeSerialize(this, element) as IMeasuredFeature;
                            if (child != null)
                            {
                                ChildNodes.Add(child);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            // The base class handles the change first, then the chosen action updates the feature
            // nodes.
            base.OnChildNodesChanged(e);

            _childFeaturesChangedAction(e);
        }

        private void HandleChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            // Removals run before additions. A feature that appears in both lists of one change
            // therefore ends up back in its FeatureNode. A removed feature whose name has no
            // FeatureNode is ignored.
            using (_featureNodes.LockOnCollectionChanged())
            {
                foreach (var node in e.RemovedItems)
                {
                    var featureNode = _featureNodes.TryGetItem(node.Name);
                    if (featureNode != null)
                    {
                        featureNode.Remove(node);
                    }
                }

                foreach (var node in e.AddedItems)
                {
                    if (!ObstetricDataProvider.ObSpecificItems.ContainsKey(node.Name))
                    {
                        var featureNode = _featureNodes.TryGetItem(node.Name);
                        // A FeatureNode is created the first time a feature name appears. The
                        // Contains check keeps the same feature from being added twice when it
                        // arrives again.
                        if (featureNode == null)
                        {
                            featureNode = new FeatureNode(node.Name);
                            _featureNodes.Add(featureNode);
                        }

                        if (!featureNode.Contains(node))
                        {
                            featureNode.Add(node);
                        }
                    }
                }
            }
        }

        private void DoNothing(CollectionChangedArgs<IMeasuredFeature> e)
        {
        }

        private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
        {
            // The event is copied to a local variable before the null check, so a handler removed
            // concurrently cannot cause a null call.
            var featureNodesChanged = FeatureNodesChanged;
            if (featureNodesChanged != null)
            {
                featureNodesChanged(this, e);
            }

            // Removed nodes are unsubscribed and added ones subscribed, so only nodes in the list
            // can change this folder's IsWorking.
            foreach (var node in e.RemovedItems)
            {
                node.IsWorkingChanged -= OnFeturesNodeIsWorkingChanged;
            }

            foreach (var node in e.AddedItems)
            {
                node.IsWorkingChanged += OnFeturesNodeIsWorkingChanged;
            }

            // IsWorking is recomputed after every list change, even when no node's working flag
            // changed.
            OnFeturesNodeIsWorkingChanged(this, EventArgs.Empty);
        }

        private void OnFeturesNodeIsWorkingChanged(object sender, EventArgs e)
        {
            // True when any non-null feature node is working. An empty list gives false.
            IsWorking = FeatureNodes.Any(x => x != null && x.IsWorking);
        }

        internal bool UpdateIndex(ref int startIndex)
        {
            // end is the previous end position, computed before StartIndex is overwritten.
            var end = StartIndex + this.Count;

            StartIndex = startIndex;

            // Features are numbered consecutively from startIndex, and the caller's counter
            // advances past this folder.
            foreach (var node in this)
            {
                node.IndexInResults = startIndex++;
            }

            // The result is true only when the folder starts where it did before. Example: with
            // StartIndex 3 and Count 4, a call with 5 gives end 7, indices 5 to 8 and a counter of
            // 9, so it returns false. A call with 3 returns true.
            return end == startIndex;
        }

        internal void DeActivate()
        {
            // Deactivation is passed on to every feature node. The folder holds no other state
            // that changes here.
            foreach (var featureNode in FeatureNodes)
            {
                featureNode.DeActivate();
            }
        }

        public static string ParseFolderDescription(FolderNode folder, bool needTranslate = false)
        {
            if (folder == null)
            {
                return string.Empty;
            }

            // Only the application name is translated. The mode and folder names are used as
            // stored.
            var appliction = needTranslate ? Alsaren.Infrastructure.Utilities.TranslateHelper.Translate(folder.Application, true) : folder.Application;
            // For the general folder the description is "<application> <mode>". Any other folder
            // gives "<application> <mode> <folder>".
            if (string.Equals(folder.FolderName, MeasureAppMetas.GeneralFolderKey))
            {
                return string.Format("{0} {1}", appliction, folder.ModeName);
            }
            return string.Format("{0} {1} {2}", appliction, folder.ModeName, folder.FolderName);
        }

        public static bool TryParseFolderDescriptions(FolderNode folder, out string application, out string folderName, out string modeName)
        {
            // All three outputs start empty, so a null folder returns false with empty strings.
            application = string.Empty;
            folderName = string.Empty;
            modeName = string.Empty;
            if (folder != null)
            {
                application = folder.Application;
                // The general folder is reported with an empty folder name, matching
                // ParseFolderDescription.
                folderName = string.Equals(folder.FolderName, MeasureAppMetas.GeneralFolderKey) ? string.Empty : folder.FolderName;
                modeName = folder.ModeName;

                return true;
            }

            return false;
        }
    }
}
