/*
 * A tree node for one section of a measurement definition. It has a name, a section type and
 * string attributes, and it holds its child sections through the List it inherits. The
 * constructors copy attributes from key-value pairs or from a dictionary. Clone recurses through
 * the whole subtree, so the copy shares no attribute dictionary or child node with the source.
 * MeasureAppSections maps string keys to such sections.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Modules.MeasureModule.ItemMetas {
    internal class MeasureMetaSection : List<MeasureMetaSection>, ICloneable {
        public string Name { get; private set; }
        public MeasureSectionType SectionType { get; private set; }
        public Dictionary<string, string> Attributes { get; private set; }

        public bool HasAttributes {
            get { return Attributes.Count > 0; }
        }

        public MeasureMetaSection(string name, MeasureSectionType sectionType) {

            Attributes = new Dictionary<string, string>();
            SectionType = sectionType;
            Name = name;
        }

        internal MeasureMetaSection(string name, MeasureSectionType sectionType,params KeyValuePair<string, string>[] attributes)
            : this(name, sectionType) {
            
            foreach (var attribute in attributes) {
                // Uses the indexer, so a repeated key overwrites the earlier value instead of
                // throwing.
                Attributes[attribute.Key] = attribute.Value;
            }
        }

        internal MeasureMetaSection(string name, MeasureSectionType sectionType, Dictionary<string, string> attributes) : this(name, sectionType) {
            foreach (var attribute in attributes) {
                Attributes[attribute.Key] = attribute.Value;
            }
        }

        #region ICloneable Members

        object ICloneable.Clone() {
            return Clone();
        }

        #endregion

        public MeasureMetaSection Clone() {
            var copy = new MeasureMetaSection(Name, SectionType);

            if (this.HasAttributes) {
                foreach (var attribute in this.Attributes) {
                    // Add cannot meet a duplicate, since the copy starts empty and the source
                    // dictionary keys are unique.
                    copy.Attributes.Add(attribute.Key, attribute.Value);
                }
            }

            foreach (var subsection in this) {
                // Each child is cloned recursively, so changing the copy's tree never changes the
                // source tree.
                copy.Add(subsection.Clone());
            }

            return copy;
        }

        public static readonly string AppCategoryKey = "Category";
        public static readonly string AppProbeKey = "Probe";
        public static readonly string AppRefIdKey = "RefId";
    }

    /// <summary>
    /// Name-keyed lookup of top-level sections, with no behaviour of its own.
    /// </summary>
    internal class MeasureAppSections : Dictionary<string, MeasureMetaSection> { }

   
}
