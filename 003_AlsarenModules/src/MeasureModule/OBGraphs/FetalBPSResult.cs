/*
 * Represents a result holding a point value, a description and an optional condition made of an
 * item name and a point, identified by a Key built from the point and the condition. Equality and
 * hash codes depend only on that Key, so two results with different descriptions but the same
 * point and condition are equal. Static ToXml and ToObject convert results to and from a BPSResult
 * XML element. Initailize rebuilds the Key after reading the attributes, using defaults for any
 * that are missing.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;
using System.Xml;
using System.Globalization;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public class FetalBPSResult : IFetalBPSResult, ISerializableData, IEquatable<IFetalBPSResult>, INamedObject<string>, IEquatable<FetalBPSResult>
    {
        /// <summary>
        /// Written as the TypeName attribute on serialization; Initailize does not read it back.
        /// </summary>
        private const string TypeName = "Measure.FetalBPSResult";
        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        #region IFetalBPSResult

        public string Key { get; private set; }

        string INamedObject<string>.Name
        {
            get { return Key; }
        }

        public Int32 Point { get; private set; }
        public string Description { get; private set; }
        public string ConditionItem { get; private set; }

        public Int32 ConditionPoint { get; private set; }
        public FetalBPSResult(Int32 point, string des, string conditionItem, Int32 condition)
        {
            Point = point;
            Description = des;
            ConditionItem = conditionItem;
            ConditionPoint = condition;
            // Key is computed after the four values are set because ParseKey checks the
            // ConditionItem and ConditionPoint properties rather than its parameters.
            Key = ParseKey(Point, ConditionItem, ConditionPoint);
        }

        private string ParseKey(Int32 point, string conditionItem, Int32 conditionPoint)
        {
            // The condition is part of the key only when the item name is non-empty and the point
            // is zero or more: point 2 with item "X" and point 1 gives "2(X:1)", while point 2
            // with no item gives "2". Invariant culture keeps the number format independent of the
            // current culture.
            if (!string.IsNullOrEmpty(ConditionItem) && ConditionPoint >= 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}({1}:{2})", point, conditionItem, conditionPoint);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}", point);

        }
        #endregion

        /// <summary>
        /// Used by ToObject, which fills the object through Initailize.
        /// </summary>
        private FetalBPSResult()
        {
        }

        public FetalBPSResult Clone()
        {
            return new FetalBPSResult(Point, Description, ConditionItem, ConditionPoint);
        }

        #region IEquatable Members

        public bool Equals(FetalBPSResult other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if((object)this == (object)other)
                return true;
            return other.Key == this.Key;
        }

        #endregion

        #region IEquatable<IFetalBPSResult> Members

        public bool Equals(IFetalBPSResult other)
        {
            return this.Equals(other as FetalBPSResult);
        }

        #endregion

        #region Object override

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            if((object)this == obj)
                return true;
            // Requires the exact runtime type, so an instance of a derived class or of another
            // IFetalBPSResult implementation is never equal through this overload.
            if(obj.GetType() != typeof(FetalBPSResult))
            {
                return false;
            }
            return this.Equals((FetalBPSResult)obj);
        }

        public override int GetHashCode()
        {
            return this.Key.GetHashCode();
        }

        #endregion

        #region Operators

        public static bool operator ==(FetalBPSResult left, FetalBPSResult right)
        {
            // object.Equals handles null on either side and then calls the virtual Equals(object)
            // of left.
            return object.Equals(left, right);
        }

        public static bool operator !=(FetalBPSResult left, FetalBPSResult right)
        {
            return !object.Equals(left, right);
        }

        public static bool operator ==(IFetalBPSResult left, FetalBPSResult right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(IFetalBPSResult left, FetalBPSResult right)
        {
            return !object.Equals(left, right);
        }

        public static bool operator ==(FetalBPSResult left, IFetalBPSResult right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(FetalBPSResult left, IFetalBPSResult right)
        {
            return !object.Equals(left, right);
        }
        #endregion

        #region  Serialize
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            FetalBPSResult bpsResult = obj as FetalBPSResult;
            if ((object)bpsResult != null)
            {
                return bpsResult.Serialize(xmlDoc);
            }

            return null;
        }

        public static ISerializableData ToObject(object context, System.Xml.XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                FetalBPSResult bpsResult = new FetalBPSResult();
                bpsResult.Initailize(xmlElement, null);
                return bpsResult;
            }

            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("BPSResult");

            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Point", Point));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", Description));
            // The condition attributes are left out when the item name is empty or the point is
            // negative, and Initailize restores them as an empty string and -1, so the rebuilt Key
            // matches the one written.
            if(!string.IsNullOrEmpty(ConditionItem))
            {
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc,"ConditionItem",ConditionItem));
            }
            if(ConditionPoint >= 0)
            {
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ConditionPoint", ConditionPoint));
            }
            return xmlElement;
        }

        public void Initailize(System.Xml.XmlElement xmlElement, object context)
        {
            // Missing attributes default to 0, an empty description, no condition item and -1, so
            // a bare element yields Key "0".
            Point = SerializeHelper.ParseAttributeValue(xmlElement, "Point", 0);
            Description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
            ConditionItem = SerializeHelper.ParseAttributeValue(xmlElement, "ConditionItem", string.Empty);
            ConditionPoint = SerializeHelper.ParseAttributeValue(xmlElement, "ConditionPoint", -1);
            Key = ParseKey(Point, ConditionItem, ConditionPoint);
        }
        #endregion
    }
}
