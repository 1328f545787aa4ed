namespace Alsaren.Modules.MeasureModule.Results
{
    using System;
    using System.Xml;

    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Modules.MeasureModule.OBGraphs;

    /// <summary>
    /// Growth age
    /// </summary>
    public class GrowthAge
    {
        /// <summary>
        /// OB table category.
        /// </summary>
        private readonly OBTableCategory _category;

        /// <summary>
        /// Author.
        /// </summary>
        private readonly string _author;

        /// <summary>
        /// MeasureItem's nomenclature.
        /// </summary>
        private readonly string _measureNomenclature;

        /// <summary>
        /// FloatValue measure value whose percentile or growth age to calculated
        /// </summary>
        private readonly FloatValue _measureValue;

        /// <summary>
        /// Gets the growth age
        /// </summary>
        public float Days { get; private set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public GrowthIndexValueStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthAge"/> class.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="author">The author</param>
        /// <param name="measureValue">The measure value.</param>
        /// <param name="measureNomenclature">The measure Nomenclature.</param>
        public GrowthAge(OBTableCategory category, string author, FloatValue measureValue, string measureNomenclature)
            : this(measureValue)
        {
            this._category = category;
            this._author = author;
            this._measureNomenclature = measureNomenclature;

            float growthAge;
            // The lookup sets growthAge to NaN before any work, so a failed lookup leaves Days as
            // NaN.
            this.Status = this.GetGestationalAgeInDays(category, author, measureNomenclature, measureValue, out growthAge);
            this.Days = growthAge;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthAge"/> class.
        /// </summary>
        /// <param name="measureValue">The measure value.</param>
        /// <param name="serializedElement">The serialized element.</param>
        internal GrowthAge(FloatValue measureValue, XmlElement serializedElement)
            : this(measureValue)
        {
            try
            {
                // Each attribute falls back to a default when it is missing. Only an exception
                // here triggers Reset; a missing attribute does not.
                this._category = (OBTableCategory)SerializeHelper.ParseAttributeValue(serializedElement, "OBTableCategory", -1);
                this._author = SerializeHelper.ParseAttributeValue(serializedElement, "TableAuthor", string.Empty);
                this._measureNomenclature = SerializeHelper.ParseAttributeValue(serializedElement, "MeasureItem", string.Empty);
                this.Status = (GrowthIndexValueStatus)SerializeHelper.ParseAttributeValue(serializedElement, "Status", 1);
                // Days is restored from XML and not recomputed, so a later change to a reference
                // table does not alter saved results.
                this.Days = SerializeHelper.ParseAttributeValue(serializedElement, "Days", float.NaN);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to create GrowthAge instance from xml. error:{0}.", ex);
                // Reset does not clear category, author or nomenclature, so a partly parsed
                // element keeps whatever fields were read before the failure.
                this.Reset();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthAge" /> class.
        /// </summary>
        /// <param name="measureValue">The measure value.</param>
        /// <exception cref="System.ArgumentNullException"><parameter>measureValue</parameter> is Null.</exception>
        private GrowthAge(FloatValue measureValue)
        {
            if (measureValue == null)
            {
                // Both public constructors chain here, so no instance exists without a measure
                // value.
                throw new ArgumentNullException("measureValue");
            }

            this._measureValue = measureValue;
        }

        /// <summary>
        /// Clones the specified <see cref="GrowthAge" />.
        /// </summary>
        /// <param name="floatValue">The Float Value.</param>
        /// <returns>GrowthAge.</returns>
        internal GrowthAge Clone(FloatValue floatValue)
        {
            // The clone recomputes the age from the new value and does not copy Days or Status.
            return new GrowthAge(this._category, this._author, floatValue, this._measureNomenclature);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            this.Status = GrowthIndexValueStatus.Failed;
            this.Days = float.NaN;
        }

        /// <summary>
        /// Exports the Serialized Element.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns>Serialized Element.</returns>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("GrowthAge");
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "OBTableCategory", (int)this._category));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableAuthor", this._author));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MeasureItem", this._measureNomenclature));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Days", this.Days));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Status", (int)this.Status));
            return xmlElement;
        }

        /// <summary>
        /// Gets the gestational age in days.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="author">The author.</param>
        /// <param name="measureNomenclature">The measure Nomenclature</param>
        /// <param name="measuredValue">The measured value.</param>
        /// <param name="growthAge">The growth age.</param>
        /// <returns>Whether calculation is successful.</returns>
        /// <exception cref="System.NotSupportedException">For FG category .</exception>
        private GrowthIndexValueStatus GetGestationalAgeInDays(OBTableCategory category, string author, string measureNomenclature, FloatValue measuredValue, out float growthAge)
        {
            growthAge = float.NaN;
            // The FG category throws instead of returning Failed; callers must not ask for a
            // growth age from FG tables.
            if (category == OBTableCategory.FG)
            {
                throw new NotSupportedException();
            }

            if (category == OBTableCategory.EFW)
            {
                OBTable oBTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (oBTable != null)
                {
                    return FetalGrowthIndex.ObstetricDataProvider.TryLookupGestationalAgeFromTable(oBTable, measuredValue.Value, measuredValue.Unit, out growthAge);
                }
            }
            else
            {
                OBTable oBTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (oBTable != null)
                {
                    return FetalGrowthIndex.ObstetricDataProvider.TryLookupGestationalAgeFromTable(oBTable, measuredValue.Value, measuredValue.Unit, out growthAge);
                }
            }

            // This is reached when no table exists for the category, author and nomenclature.
            return GrowthIndexValueStatus.Failed;
        }
    }
}
