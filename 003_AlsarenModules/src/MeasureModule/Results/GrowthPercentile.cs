namespace Alsaren.Modules.MeasureModule.Results
{
    using System;
    using System.Linq;
    using System.Xml;

    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Modules.MeasureModule.OBGraphs;

    /// <summary>
    /// Growth percentile consists of the calculation method of growth percentile
    /// </summary>
    public sealed class GrowthPercentile
    {
        /// <summary>
        /// FloatValue measure value whose percentile or growth age to calculated
        /// </summary>
        private readonly FloatValue _measureValue;

        /// <summary>
        /// MeasureItem's nomenclature.
        /// </summary>
        private readonly string _measureNomenclature;

        /// <summary>
        /// OB table category.
        /// </summary>
        private readonly OBTableCategory _category;

        /// <summary>
        /// Author.
        /// </summary>
        private readonly string _author;

        /// <summary>
        /// Value of the gestational age.
        /// </summary>
        private float _gaInDays;

        /// <summary>
        /// Percentile data limitation.
        /// </summary>
        private float _limitation;

        /// <summary>
        /// Gets the value of the percentile
        /// </summary>
        public float Percentage { get; private set; }

        /// <summary>
        /// Gets the status of the table.
        /// </summary>
        public GrowthIndexValueStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthPercentile" /> class.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="author">The author</param>
        /// <param name="measureValue">The measure Value.</param>
        /// <param name="measureNomenclature">The measure Nomenclature</param>
        public GrowthPercentile(OBTableCategory category, string author, FloatValue measureValue, string measureNomenclature)
            : this(measureValue)
        {
            this._measureValue = measureValue;
            this._category = category;
            this._author = author;
            this._measureNomenclature = measureNomenclature;
            // A stored age of -1 means no age has been applied yet; a real age differs from it, so
            // the first Update always computes.
            this._gaInDays = -1;
            // The percentile starts out Failed with NaN values until Update supplies an age.
            this.Reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthPercentile"/> class.
        /// </summary>
        /// <param name="measureValue">The measure value.</param>
        /// <param name="serializedElement">The serialized element.</param>
        internal GrowthPercentile(FloatValue measureValue, XmlElement serializedElement)
            : this(measureValue)
        {
            try
            {
                this._category = (OBTableCategory)SerializeHelper.ParseAttributeValue(serializedElement, "OBTableCategory", -1);
                this._author = SerializeHelper.ParseAttributeValue(serializedElement, "TableAuthor", string.Empty);
                this._measureNomenclature = SerializeHelper.ParseAttributeValue(serializedElement, "MeasureItem", string.Empty);
                // A missing GAinDays attribute restores -1, so the next Update recomputes for any
                // positive age.
                this._gaInDays = SerializeHelper.ParseAttributeValue(serializedElement, "GAinDays", -1);
                this.Status = (GrowthIndexValueStatus)SerializeHelper.ParseAttributeValue(serializedElement, "Status", 1);
                this.Percentage = SerializeHelper.ParseAttributeValue(serializedElement, "Value", float.NaN);
                this._limitation = SerializeHelper.ParseAttributeValue(serializedElement, "TableDataLimitation", float.NaN);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to create GrowthPercentile instance from xml. error:{0}.", ex);
                this.Reset();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrowthPercentile"/> class.
        /// </summary>
        /// <param name="measureValue">The measure value.</param>
        /// <exception cref="System.ArgumentNullException"><parameter>measureValue</parameter> is Null.</exception>
        private GrowthPercentile(FloatValue measureValue)
        {
            if (measureValue == null)
            {
                throw new ArgumentNullException("measureValue");
            }

            this._measureValue = measureValue;
        }

        /// <summary>
        /// Clones the specified <see cref="GrowthPercentile" />.
        /// </summary>
        /// <param name="floatValue">The Float Value.</param>
        /// <returns>GrowthPercentile.</returns>
        internal GrowthPercentile Clone(FloatValue floatValue)
        {
            // Copying Status, Percentage and limitation keeps the source's result in case Update
            // takes no new value; Update recomputes, keeps or resets the result.
            GrowthPercentile growthPercentile = new GrowthPercentile(this._category, this._author, floatValue, this._measureNomenclature)
            {
                _limitation = this._limitation,
                Status = this.Status,
                Percentage = this.Percentage
            };
            // Update is given the source's age, which differs from the constructor's -1, so it
            // recomputes against the new value when the percentile is allowed and the age is
            // positive.
            growthPercentile.Update(this._gaInDays);
            return growthPercentile;
        }

        /// <summary>
        /// Updates the specified ga in days.
        /// </summary>
        /// <param name="gaInDays">The ga in days.</param>
        public void Update(float gaInDays)
        {
            // Passing the same age again keeps the result; an age when percentiles are not allowed
            // lands in the Reset branch and clears the result.
            if (!NumericTools.AlmostEquals(this._gaInDays, gaInDays) && this.AllowUpdate())
            {
                this._gaInDays = gaInDays;
                // Ages of zero or below count as unknown and clear the result.
                if (this._gaInDays > 0)
                {
                    float percentage;
                    this.Status = this.GetGrowthPercentile(this._gaInDays, this._category, this._author, this._measureNomenclature, this._measureValue, out percentage, out this._limitation);
                    this.Percentage = percentage;
                }
                else
                {
                    this.Reset();
                }
            }
            else if (!this.AllowUpdate())
            {
                this.Reset();
            }
        }

        /// <summary>
        /// Gets whether allow update the percentile.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if allowed; otherwise, <c>false</c>.
        /// </returns>
        private bool AllowUpdate()
        {
            if (ServiceManager.Instance.GetService<IMeasureService>().Settings.ShowPercentile)
            {
                // A null allow list admits every author. An author name ending in an asterisk is
                // admitted even if it is not on the list.
                if (FetalGrowthIndex.AllowedPercentileTables == null || FetalGrowthIndex.AllowedPercentileTables.Contains(this._author) || this._author.EndsWith("*"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            this.Status = GrowthIndexValueStatus.Failed;
            this.Percentage = float.NaN;
            this._limitation = float.NaN;
        }

        /// <summary>
        /// Exports the Serialized Element.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns>Serialized Element.</returns>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("GrowthPercentile");
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "OBTableCategory", (int)this._category));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableAuthor", this._author));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MeasureItem", this._measureNomenclature));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "GAinDays", this._gaInDays));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Status", (int)this.Status));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", this.Percentage));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableDataLimitation", this._limitation));
            return xmlElement;
        }

        /// <summary>
        /// Gets the growth percentile.
        /// </summary>
        /// <param name="gaInDays">The gestational age in days.</param>
        /// <param name="category">The category.</param>
        /// <param name="author">The author.</param>
        /// <param name="measureNomenclature">The measure Nomenclature</param>
        /// <param name="measureValue">FloatValue measure value whose percentile or growth age to calculated</param>
        /// <param name="percentile">The growth percentile.</param>
        /// <param name="limitation">The table data limitation.</param>
        /// <returns>Whether calculation is successful.</returns>
        private GrowthIndexValueStatus GetGrowthPercentile(float gaInDays, OBTableCategory category, string author, string measureNomenclature, FloatValue measureValue, out float percentile, out float limitation)
        {
            percentile = float.NaN;
            limitation = float.NaN;
            GrowthIndexValueStatus status = GrowthIndexValueStatus.Failed;

            if (category == OBTableCategory.EFW)
            {
                OBTable oBTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (oBTable != null)
                {
                    status = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(oBTable, measureValue.Value, measureValue.Unit, gaInDays, out percentile, out limitation);
                }
            }
            else
            {
                // Only the part of the author before the first dot is used to look up the FG
                // table; for example, an author written as "Name.v2" looks up "Name".
                string authorCompatibly = author;
                int posOfDot = authorCompatibly.IndexOf(".", StringComparison.Ordinal);
                if (posOfDot != -1)
                {
                    authorCompatibly = author.Substring(0, posOfDot);
                }

                OBTable oBTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(OBTableCategory.FG, authorCompatibly, measureNomenclature);
                if (oBTable != null)
                {
                    status = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(oBTable, measureValue.Value, measureValue.Unit, gaInDays, out percentile, out limitation);
                }
                else
                {
                    // The GA fallback uses the full author string, not the part trimmed at the
                    // dot.
                    oBTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(OBTableCategory.GA, author, measureNomenclature);
                    if (oBTable != null)
                    {
                        status = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(oBTable, measureValue.Value, measureValue.Unit, gaInDays, out percentile, out limitation);
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Outputs the Formatted percentage.
        /// </summary>
        /// <returns>Formatted percentage</returns>
        public override string ToString()
        {
            if (this.Status == GrowthIndexValueStatus.Normal)
            {
                // The "%" format multiplies by 100, so a Percentage of 0.5 shows as "50.0%".
                return this.Percentage.ToString("##.0%");
            }

            if (this.Status == GrowthIndexValueStatus.OutOfTableRange)
            {
                // Out of range, the table limit is shown with a direction marker in place of the
                // value. For example, with a limit of 0.97 and a larger percentage, the text is
                // ">97.0%".
                if (this.Percentage > this._limitation)
                {
                    return this._limitation.ToString(">##.0%");
                }
                else if (this.Percentage < this._limitation)
                {
                    return this._limitation.ToString("<##.0%");
                }
            }

            // Failed results, and out-of-range results equal to the limit or with a NaN limit,
            // show as empty text.
            return string.Empty;
        }
    }
}
