/*
 * Holds velocity sequences along profile lines, with at most one ProfileLine per host measured
 * feature. The lines sit in a notification list whose changes are re-raised through
 * ProfileLinesChanged. UpdateProfileLine replaces the entry for a feature or appends a new one,
 * and RemoveProfileLine drops the first match. Serialize writes the unit, then each line's feature
 * Guid and its velocities joined by semicolons. Initailize reads them back and relinks each Guid
 * to a StraightLineFeature found in the MeasuredResults passed as context. The static ToObject and
 * ToXml pair with the Id returned by TypeName for generic persistence.
 */
namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Modules.MeasureModule.Results;

    #endregion

    /// <summary>
    ///     表示流速剖面线上的流速序列。
    /// </summary>
    public class FlowVelocityProfile : ISerializableData
    {
        #region Static Fields

        /// <summary>
        /// Written as the TypeName attribute and returned by TypeName, so it links stored XML back
        /// to this type.
        /// </summary>
        public const string Id = "Measure.FlowVelocityProfile";

        #endregion

        #region Fields

        /// <summary>
        /// The constructor hands the list a callback, so each change it reports is forwarded to
        /// ProfileLinesChanged.
        /// </summary>
        private readonly NotificationList<ProfileLine> _profileLines;

        #endregion

        #region Public Events

        public event CollectionChangedEventHandler<ProfileLine> ProfileLinesChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Changed only by the constructor, CopyFrom and Initailize.
        /// </summary>
        public Unit VelocityUnit { get; private set; }

        public IReadableList<ProfileLine> ProfileLines
        {
            get
            {
                return _profileLines;
            }
        }

        #endregion

        public FlowVelocityProfile()
        {
            VelocityUnit = Unit.Velocity;

            _profileLines = new NotificationList<ProfileLine>(OnProfileLinesChanged);
        }

        #region Methods

        /// <summary>
        /// 对ProfileLine集合变化的处理回调。
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnProfileLinesChanged(CollectionChangedArgs<ProfileLine> e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler being invoked.
            var handler = ProfileLinesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Adapts the list's (sender, args) callback signature to the virtual single-argument
        /// overload.
        /// </summary>
        private void OnProfileLinesChanged(object sender, CollectionChangedArgs<ProfileLine> e)
        {
            OnProfileLinesChanged(e);
        }

        /// <summary>
        /// 更新流速数据
        /// </summary>
        /// <param name="hostFeature">图元</param>
        /// <param name="velocities">流速值数组</param>
        public void UpdateProfileLine(MeasuredFeature hostFeature, double[] velocities)
        {
            bool isAdd = true;
            // Linear search that compares HostFeature with ==. Because ProfileLine is a struct, a
            // match must be replaced by index, since changing a copy would not touch the stored
            // entry.
            for (int i = 0; i < _profileLines.Count; i++)
            {
                var profile = _profileLines[i];
                if (profile.HostFeature == hostFeature)
                {
                    isAdd = false;
                    _profileLines[i] = new ProfileLine { HostFeature = hostFeature, Velocities = velocities };
                    break;
                }
            }
            if (isAdd)
            {
                _profileLines.Add(new ProfileLine { HostFeature = hostFeature, Velocities = velocities });
            }
        }

        internal void CopyFrom(FlowVelocityProfile newInstance)
        {
            VelocityUnit = newInstance.VelocityUnit;
            // Clear and refill both run inside the scope returned by LockOnCollectionChanged,
            // which is disposed at the end of the block. The copied structs still share their
            // Velocities arrays with the source.
            using (_profileLines.LockOnCollectionChanged())
            {
                _profileLines.Clear();
                _profileLines.AddRange(newInstance.ProfileLines);
            }
        }

        /// <summary>
        /// 移除指定Feature对应的流速数据
        /// </summary>
        /// <param name="hostFeature">指定Feature</param>
        public void RemoveProfileLine(IMeasuredFeature hostFeature)
        {
            // Only the first entry whose HostFeature matches is removed.
            for (int i = 0; i < _profileLines.Count; i++)
            {
                if (_profileLines[i].HostFeature == hostFeature)
                {
                    _profileLines.RemoveAt(i);
                    break;
                }
            }
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            // A null element yields null rather than an empty profile.
            if (xmlElement != null)
            {
                var flowVelocityProfile = new FlowVelocityProfile();
                flowVelocityProfile.Initailize(xmlElement, context);
                return flowVelocityProfile;
            }

            return null;
        }

        public string TypeName
        {
            get
            {
                return Id;
            }
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            // Any object that is not a FlowVelocityProfile yields null instead of an element.
            var record = obj as FlowVelocityProfile;
            if (record != null)
            {
                return record.Serialize(xmlDoc);
            }

            return null;
        }
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var result = xmlDoc.CreateElement("FlowVelocityProfile");

            result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", VelocityUnit));
            foreach (var profileLine in _profileLines)
            {
                var child = xmlDoc.CreateElement("Profile");

                child.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FeatureId", profileLine.HostFeature.Guid));
                var velocities = new StringBuilder();
                foreach (var velocity in profileLine.Velocities)
                {
                    // Uses the invariant culture and leaves a trailing separator, so {1.5, -2} is
                    // written as "1.5;-2;".
                    velocities.Append(velocity.ToString(CultureInfo.InvariantCulture)).Append(";");
                }
                child.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Velocities", velocities.ToString()));

                result.AppendChild(child);
            }

            return result;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // Falls back to (Unit)0 when the Unit attribute is absent.
            VelocityUnit = SerializeHelper.ParseAttributeValue(xmlElement, "Unit", (Unit)0);

            // The old lines are cleared first, so a context that is not MeasuredResults leaves the
            // profile empty.
            _profileLines.Clear();
            var results = context as MeasureServiceImpl.MeasuredResults;
            if (results != null)
            {
                // Collects every StraightLineFeature across all fetus and folder nodes as
                // candidates for Guid matching.
                var features = new List<MeasuredFeature>();
                foreach (FetusNode fetusNode in results)
                {
                    foreach (FolderNode folderNode in fetusNode)
                    {
                        foreach (var element in folderNode.OfType<StraightLineFeature>())
                        {
                            features.Add(element);
                        }
                    }
                }

                foreach (var node in xmlElement.ChildNodes.OfType<XmlElement>())
                {
                    if (node.Name == "Profile")
                    {
                        ParseLineNode(node, features);
                    }
                }
            }
        }

        private void ParseLineNode(XmlElement lineNode, List<MeasuredFeature> features)
        {
            // A missing or empty FeatureId is skipped, and so is a Guid that matches no candidate
            // feature.
            var id = SerializeHelper.ParseAttributeValue(lineNode, "FeatureId", Guid.Empty);
            if (id != Guid.Empty)
            {
                var index = features.FindIndex(x => x.Guid == id);
                if (index != -1)
                {
                    var velocityStr = SerializeHelper.ParseAttributeValue(lineNode, "Velocities", string.Empty);
                    var velocities = new List<double>();
                    // The trailing separator gives an empty last piece that TryParse rejects, so
                    // "1.5;-2;" becomes [1.5, -2]. Any other unparsable piece is also dropped
                    // without error.
                    foreach (var v in velocityStr.Split(';'))
                    {
                        double value;
                        if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        {
                            velocities.Add(value);
                        }
                    }
                    _profileLines.Add(new ProfileLine { HostFeature = features[index], Velocities = velocities.ToArray() });
                    // Removing the matched feature means a second Profile element with the same
                    // Guid finds nothing, which keeps one line per feature.
                    features.RemoveAt(index);
                }
            }
        }

        #endregion

        #region Nested type: ProfileLine

        /// <summary>
        /// ProfileLine是与Feature关联的自描述的流速序列数据结构。
        /// </summary>
        public struct ProfileLine
        {
            public MeasuredFeature HostFeature { get; set; }

            public double[] Velocities { get; set; }
        }

        #endregion
    }
}
