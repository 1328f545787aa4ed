using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A name that binds template elements to a value of the report. Built-in tags have their
    /// name as id; tags a user adds get a new id. Two tags are equal when their ids are.
    /// </summary>
    [DataContract]
    public class ElementTag : IEquatable<ElementTag>
    {
        /// <summary>
        /// The built-in tag AIIndexFlag.
        /// </summary>
        public static readonly ElementTag AIIndexFlag = Default("AIIndexFlag");

        /// <summary>
        /// The built-in tag BSA.
        /// </summary>
        public static readonly ElementTag BSA = Default("BSA");

        /// <summary>
        /// The built-in tag Breed.
        /// </summary>
        public static readonly ElementTag Breed = Default("Breed");

        /// <summary>
        /// The built-in tag Conclusion.
        /// </summary>
        public static readonly ElementTag Conclusion = Default("Conclusion", ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag CreateUserFirstName.
        /// </summary>
        public static readonly ElementTag CreateUserFirstName = Default("CreateUserFirstName");

        /// <summary>
        /// The built-in tag CreateUserId.
        /// </summary>
        public static readonly ElementTag CreateUserId = Default("CreateUserId");

        /// <summary>
        /// The built-in tag CreateUserLastName.
        /// </summary>
        public static readonly ElementTag CreateUserLastName = Default("CreateUserLastName");

        /// <summary>
        /// The built-in tag CreateUserName.
        /// </summary>
        public static readonly ElementTag CreateUserName = Default("CreateUserName");

        /// <summary>
        /// The built-in tag CreateUserNickName.
        /// </summary>
        public static readonly ElementTag CreateUserNickName = Default("CreateUserNickName");

        /// <summary>
        /// The built-in tag DescriptionOfRemoteConsultationPatients.
        /// </summary>
        public static readonly ElementTag DescriptionOfRemoteConsultationPatients = Default("DescriptionOfRemoteConsultationPatients");

        /// <summary>
        /// The built-in tag DigitalSignature.
        /// </summary>
        public static readonly ElementTag DigitalSignature = Default("DigitalSignature");

        /// <summary>
        /// The built-in tag DiseaseName.
        /// </summary>
        public static readonly ElementTag DiseaseName = Default("DiseaseName", ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag GestationalAgeOriginDescription.
        /// </summary>
        public static readonly ElementTag GestationalAgeOriginDescription = Default("GestationalAgeOriginDescription");

        /// <summary>
        /// The built-in tag GestationalAgeOriginValue.
        /// </summary>
        public static readonly ElementTag GestationalAgeOriginValue = Default("GestationalAgeOriginValue");

        /// <summary>
        /// The built-in tag HR.
        /// </summary>
        public static readonly ElementTag HR = Default("HR");

        /// <summary>
        /// The built-in tag HospitalAddress.
        /// </summary>
        public static readonly ElementTag HospitalAddress = Default("HospitalAddress");

        /// <summary>
        /// The built-in tag HospitalDepartment.
        /// </summary>
        public static readonly ElementTag HospitalDepartment = Default("HospitalDepartment");

        /// <summary>
        /// The built-in tag HospitalName.
        /// </summary>
        public static readonly ElementTag HospitalName = Default("HospitalName");

        /// <summary>
        /// The built-in tag InspectionPhysician.
        /// </summary>
        public static readonly ElementTag InspectionPhysician = Default("InspectionPhysician");

        /// <summary>
        /// The built-in tag Operator.
        /// </summary>
        public static readonly ElementTag Operator = Default("Operator");

        /// <summary>
        /// The built-in tag Owner.
        /// </summary>
        public static readonly ElementTag Owner = Default("Owner");

        /// <summary>
        /// The built-in tag PPSACoefficient.
        /// </summary>
        public static readonly ElementTag PPSACoefficient = Default("PPSACoefficient");

        /// <summary>
        /// The built-in tag PSA.
        /// </summary>
        public static readonly ElementTag PSA = Default("PSA");

        /// <summary>
        /// The built-in tag PatientAge.
        /// </summary>
        public static readonly ElementTag PatientAge = Default("PatientAge");

        /// <summary>
        /// The built-in tag PatientApplicationDepartment.
        /// </summary>
        public static readonly ElementTag PatientApplicationDepartment = Default("PatientApplicationDepartment");

        /// <summary>
        /// The built-in tag PatientBirthday.
        /// </summary>
        public static readonly ElementTag PatientBirthday = Default("PatientBirthday");

        /// <summary>
        /// The built-in tag PatientCheckNumber.
        /// </summary>
        public static readonly ElementTag PatientCheckNumber = Default("PatientCheckNumber");

        /// <summary>
        /// The built-in tag PatientDeviceNumber.
        /// </summary>
        public static readonly ElementTag PatientDeviceNumber = Default("PatientDeviceNumber");

        /// <summary>
        /// The built-in tag PatientEDD.
        /// </summary>
        public static readonly ElementTag PatientEDD = Default("PatientEDD");

        /// <summary>
        /// The built-in tag PatientExamDate.
        /// </summary>
        public static readonly ElementTag PatientExamDate = Default("PatientExamDate");

        /// <summary>
        /// The built-in tag PatientExaminationWay.
        /// </summary>
        public static readonly ElementTag PatientExaminationWay = Default("PatientExaminationWay");

        /// <summary>
        /// The built-in tag PatientGA.
        /// </summary>
        public static readonly ElementTag PatientGA = Default("PatientGA");

        /// <summary>
        /// The built-in tag PatientGender.
        /// </summary>
        public static readonly ElementTag PatientGender = Default("PatientGender");

        /// <summary>
        /// The built-in tag PatientHeight.
        /// </summary>
        public static readonly ElementTag PatientHeight = Default("PatientHeight");

        /// <summary>
        /// The built-in tag PatientId.
        /// </summary>
        public static readonly ElementTag PatientId = Default("PatientId");

        /// <summary>
        /// The built-in tag PatientInspectionItems.
        /// </summary>
        public static readonly ElementTag PatientInspectionItems = Default("PatientInspectionItems");

        /// <summary>
        /// The built-in tag PatientInspectionSite.
        /// </summary>
        public static readonly ElementTag PatientInspectionSite = Default("PatientInspectionSite");

        /// <summary>
        /// The built-in tag PatientLMP.
        /// </summary>
        public static readonly ElementTag PatientLMP = Default("PatientLMP");

        /// <summary>
        /// The built-in tag PatientName.
        /// </summary>
        public static readonly ElementTag PatientName = Default("PatientName");

        /// <summary>
        /// The built-in tag PatientOutpatientNumber.
        /// </summary>
        public static readonly ElementTag PatientOutpatientNumber = Default("PatientOutpatientNumber");

        /// <summary>
        /// The built-in tag PatientPerfPhysician.
        /// </summary>
        public static readonly ElementTag PatientPerfPhysician = Default("PatientPerfPhysician");

        /// <summary>
        /// The built-in tag PatientPhoneNumber.
        /// </summary>
        public static readonly ElementTag PatientPhoneNumber = Default("PatientPhoneNumber");

        /// <summary>
        /// The built-in tag PatientTable.
        /// </summary>
        public static readonly ElementTag PatientTable = Default("PatientTable");

        /// <summary>
        /// The built-in tag PatientUltrasonicNumber.
        /// </summary>
        public static readonly ElementTag PatientUltrasonicNumber = Default("PatientUltrasonicNumber");

        /// <summary>
        /// The built-in tag PatientWeight.
        /// </summary>
        public static readonly ElementTag PatientWeight = Default("PatientWeight");

        /// <summary>
        /// The built-in tag PerformingPhysician.
        /// </summary>
        public static readonly ElementTag PerformingPhysician = Default("PerformingPhysician");

        /// <summary>
        /// The built-in tag ReferringPhysician.
        /// </summary>
        public static readonly ElementTag ReferringPhysician = Default("ReferringPhysician");

        /// <summary>
        /// The built-in tag ReportDescription.
        /// </summary>
        public static readonly ElementTag ReportDescription = Default("ReportDescription", ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag ReportImages.
        /// </summary>
        public static readonly ElementTag ReportImages = Default("ReportImages");

        /// <summary>
        /// The built-in tag ReportPhysician.
        /// </summary>
        public static readonly ElementTag ReportPhysician = Default("ReportPhysician");

        /// <summary>
        /// The built-in tag ReportSummary.
        /// </summary>
        public static readonly ElementTag ReportSummary = Default("ReportSummary", ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag ReportTime.
        /// </summary>
        public static readonly ElementTag ReportTime = Default("ReportTime");

        /// <summary>
        /// The built-in tag ReportType.
        /// </summary>
        public static readonly ElementTag ReportType = Default("ReportType");

        /// <summary>
        /// The built-in tag ScanPhysician.
        /// </summary>
        public static readonly ElementTag ScanPhysician = Default("ScanPhysician");

        /// <summary>
        /// The built-in tag Species.
        /// </summary>
        public static readonly ElementTag Species = Default("Species");

        /// <summary>
        /// The built-in tag UpdateTime.
        /// </summary>
        public static readonly ElementTag UpdateTime = Default("UpdateTime");

        /// <summary>
        /// Every built-in tag.
        /// </summary>
        public static readonly IReadOnlyList<ElementTag> DefaultTags = new List<ElementTag>
        {
            AIIndexFlag,
            BSA,
            Breed,
            Conclusion,
            CreateUserFirstName,
            CreateUserId,
            CreateUserLastName,
            CreateUserName,
            CreateUserNickName,
            DescriptionOfRemoteConsultationPatients,
            DigitalSignature,
            DiseaseName,
            GestationalAgeOriginDescription,
            GestationalAgeOriginValue,
            HR,
            HospitalAddress,
            HospitalDepartment,
            HospitalName,
            InspectionPhysician,
            Operator,
            Owner,
            PPSACoefficient,
            PSA,
            PatientAge,
            PatientApplicationDepartment,
            PatientBirthday,
            PatientCheckNumber,
            PatientDeviceNumber,
            PatientEDD,
            PatientExamDate,
            PatientExaminationWay,
            PatientGA,
            PatientGender,
            PatientHeight,
            PatientId,
            PatientInspectionItems,
            PatientInspectionSite,
            PatientLMP,
            PatientName,
            PatientOutpatientNumber,
            PatientPerfPhysician,
            PatientPhoneNumber,
            PatientTable,
            PatientUltrasonicNumber,
            PatientWeight,
            PerformingPhysician,
            ReferringPhysician,
            ReportDescription,
            ReportImages,
            ReportPhysician,
            ReportSummary,
            ReportTime,
            ReportType,
            ScanPhysician,
            Species,
            UpdateTime
        };

        /// <summary>
        /// The built-in tags that bind whole tables.
        /// </summary>
        public static readonly IReadOnlyList<ElementTag> DefaultTableTags = new List<ElementTag> { PatientTable };

        /// <summary>
        /// For serializers.
        /// </summary>
        public ElementTag()
        {
        }

        /// <summary>
        /// A tag with its id, name, whether it is built in, and its kind.
        /// </summary>
        public ElementTag(string id, string name, bool isDefault, ElementTagType elementTagType)
        {
            Id = id;
            Name = name;
            IsDefault = isDefault;
            ElementTagType = elementTagType;
        }

        /// <summary>
        /// Unique id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Name shown and used as the translation key.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Name in the user's language, set by the designer; not written.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Whether the tag is built in.
        /// </summary>
        [DataMember]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Kind of data bound.
        /// </summary>
        [DataMember]
        public ElementTagType ElementTagType { get; set; }

        private static ElementTag Default(string name, ElementTagType type = ElementTagType.GeneralContent)
        {
            return new ElementTag(name, name, true, type);
        }

        /// <summary>
        /// Equal when the ids are.
        /// </summary>
        public bool Equals(ElementTag other)
        {
            return other != null && string.Equals(Id, other.Id);
        }

        /// <summary>
        /// Equal when the other is a tag with the same id.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ElementTag);
        }

        /// <summary>
        /// Hash of the id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }

        /// <summary>
        /// The name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
