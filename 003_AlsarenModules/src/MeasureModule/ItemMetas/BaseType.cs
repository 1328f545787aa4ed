/*
 * Describes one measurement base type and how it behaves. It holds a string Id, the output and
 * formular names it offers, the modes it supports, a multi-method flag and a delegate that builds
 * its MeasureMetaSection. Equality and hashing use only Id, so two separate instances with the
 * same Id compare equal and hash alike. The constructor fills in the supported modes so that B
 * always brings BM with it.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    #region using

    using System;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Models.Base.Modes;
    #endregion
    
    public sealed class BaseType : IEquatable<BaseType>, INamedObject<string>
    {
        /// <summary>
        /// Mode set used when the constructor is given null modes; it already holds both B and BM.
        /// </summary>
        private static readonly ModeTypeEnum[] AllModes = new[] { ModeTypeEnum.B, ModeTypeEnum.BM, ModeTypeEnum.M, ModeTypeEnum.PW };
        private readonly Func<BaseType, MeasureMetaSection> _metaCreator;
        public string Id { get; private set; }
        string INamedObject<string>.Name
        {
            get { return Id; }
        }
        public string[] AvaiableOutputs { get; private set; }
        public IReadableList<ModeTypeEnum> SupportedModes { get; private set; }
        public bool IsMultiMethod { get; private set; }
        public string[] AvaiableFormulars { get; private set; }
        internal BaseType(string id, string[] outputs = null, string[] formulars = null, ModeTypeEnum[] modes = null, bool isMultiMethod = false, Func<BaseType, MeasureMetaSection> metaCreator = null)
        {
            Id = id;
            AvaiableOutputs = outputs ?? new string[0];
            // Unlike AvaiableOutputs, this is stored as given and stays null when no formulars are
            // passed, so readers must handle null.
            AvaiableFormulars = formulars;
            
            var modeList = new System.Collections.Generic.List<ModeTypeEnum>(modes ?? AllModes);
            // B implies BM. For example, modes {B, M} become {B, M, BM}, while {M, PW} stay as
            // they are.
            if (modeList.Contains(ModeTypeEnum.B) && !modeList.Contains(ModeTypeEnum.BM))
            {
                modeList.Add(ModeTypeEnum.BM);
            }

            SupportedModes = new NotificationList<ModeTypeEnum>(modeList);

            IsMultiMethod = isMultiMethod;
            _metaCreator = metaCreator;
        }

        public bool Equals(BaseType other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match; with the class sealed, this rejects only objects of other types.
            if (obj.GetType() != typeof(BaseType))
            {
                return false;
            }

            return Equals((BaseType)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(BaseType left, BaseType right)
        {
            // Static object.Equals returns true when both sides are null and false when one is,
            // and otherwise calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(BaseType left, BaseType right)
        {
            return !Equals(left, right);
        }
        
        public override string ToString()
        {
            return Id;
        }
        internal MeasureMetaSection CreateMetaSection()
        {
            // Requires a metaCreator from construction; with null, this call throws
            // NullReferenceException.
            return _metaCreator(this);
        }
    }
}
