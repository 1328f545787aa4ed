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
        public static readonly ElementTag AIIndexFlag = new ElementTag("AIIndexFlag", "AIIndexFlag", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag BSA.
        /// </summary>
        public static readonly ElementTag BSA = new ElementTag("BSA", "BSA", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag Breed.
        /// </summary>
        public static readonly ElementTag Breed = new ElementTag("Breed", "Breed", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag Conclusion.
        /// </summary>
        public static readonly ElementTag Conclusion = new ElementTag("Conclusion", "Conclusion", true, ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag CreateUserFirstName.
        /// </summary>
        public static readonly ElementTag CreateUserFirstName = new ElementTag("CreateUserFirstName", "CreateUserFirstName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag CreateUserId.
        /// </summary>
        public static readonly ElementTag CreateUserId = new ElementTag("CreateUserId", "CreateUserId", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag CreateUserLastName.
        /// </summary>
        public static readonly ElementTag CreateUserLastName = new ElementTag("CreateUserLastName", "CreateUserLastName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag CreateUserName.
        /// </summary>
        public static readonly ElementTag CreateUserName = new ElementTag("CreateUserName", "CreateUserName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag CreateUserNickName.
        /// </summary>
        public static readonly ElementTag CreateUserNickName = new ElementTag("CreateUserNickName", "CreateUserNickName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag DescriptionOfRemoteConsultationPatients.
        /// </summary>
        public static readonly ElementTag DescriptionOfRemoteConsultationPatients = new ElementTag("DescriptionOfRemoteConsultationPatients", "DescriptionOfRemoteConsultationPatients", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag DigitalSignature.
        /// </summary>
        public static readonly ElementTag DigitalSignature = new ElementTag("DigitalSignature", "DigitalSignature", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag DiseaseName.
        /// </summary>
        public static readonly ElementTag DiseaseName = new ElementTag("DiseaseName", "DiseaseName", true, ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag GestationalAgeOriginDescription.
        /// </summary>
        public static readonly ElementTag GestationalAgeOriginDescription = new ElementTag("GestationalAgeOriginDescription", "GestationalAgeOriginDescription", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag GestationalAgeOriginValue.
        /// </summary>
        public static readonly ElementTag GestationalAgeOriginValue = new ElementTag("GestationalAgeOriginValue", "GestationalAgeOriginValue", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag HR.
        /// </summary>
        public static readonly ElementTag HR = new ElementTag("HR", "HR", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag HospitalAddress.
        /// </summary>
        public static readonly ElementTag HospitalAddress = new ElementTag("HospitalAddress", "HospitalAddress", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag HospitalDepartment.
        /// </summary>
        public static readonly ElementTag HospitalDepartment = new ElementTag("HospitalDepartment", "HospitalDepartment", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag HospitalName.
        /// </summary>
        public static readonly ElementTag HospitalName = new ElementTag("HospitalName", "HospitalName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag InspectionPhysician.
        /// </summary>
        public static readonly ElementTag InspectionPhysician = new ElementTag("InspectionPhysician", "InspectionPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag Operator.
        /// </summary>
        public static readonly ElementTag Operator = new ElementTag("Operator", "Operator", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag Owner.
        /// </summary>
        public static readonly ElementTag Owner = new ElementTag("Owner", "Owner", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PPSACoefficient.
        /// </summary>
        public static readonly ElementTag PPSACoefficient = new ElementTag("PPSACoefficient", "PPSACoefficient", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PSA.
        /// </summary>
        public static readonly ElementTag PSA = new ElementTag("PSA", "PSA", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientAge.
        /// </summary>
        public static readonly ElementTag PatientAge = new ElementTag("PatientAge", "PatientAge", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientApplicationDepartment.
        /// </summary>
        public static readonly ElementTag PatientApplicationDepartment = new ElementTag("PatientApplicationDepartment", "PatientApplicationDepartment", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientBirthday.
        /// </summary>
        public static readonly ElementTag PatientBirthday = new ElementTag("PatientBirthday", "PatientBirthday", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientCheckNumber.
        /// </summary>
        public static readonly ElementTag PatientCheckNumber = new ElementTag("PatientCheckNumber", "PatientCheckNumber", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientDeviceNumber.
        /// </summary>
        public static readonly ElementTag PatientDeviceNumber = new ElementTag("PatientDeviceNumber", "PatientDeviceNumber", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientEDD.
        /// </summary>
        public static readonly ElementTag PatientEDD = new ElementTag("PatientEDD", "PatientEDD", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientExamDate.
        /// </summary>
        public static readonly ElementTag PatientExamDate = new ElementTag("PatientExamDate", "PatientExamDate", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientExaminationWay.
        /// </summary>
        public static readonly ElementTag PatientExaminationWay = new ElementTag("PatientExaminationWay", "PatientExaminationWay", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientGA.
        /// </summary>
        public static readonly ElementTag PatientGA = new ElementTag("PatientGA", "PatientGA", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientGender.
        /// </summary>
        public static readonly ElementTag PatientGender = new ElementTag("PatientGender", "PatientGender", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientHeight.
        /// </summary>
        public static readonly ElementTag PatientHeight = new ElementTag("PatientHeight", "PatientHeight", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientId.
        /// </summary>
        public static readonly ElementTag PatientId = new ElementTag("PatientId", "PatientId", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientInspectionItems.
        /// </summary>
        public static readonly ElementTag PatientInspectionItems = new ElementTag("PatientInspectionItems", "PatientInspectionItems", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientInspectionSite.
        /// </summary>
        public static readonly ElementTag PatientInspectionSite = new ElementTag("PatientInspectionSite", "PatientInspectionSite", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientLMP.
        /// </summary>
        public static readonly ElementTag PatientLMP = new ElementTag("PatientLMP", "PatientLMP", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientName.
        /// </summary>
        public static readonly ElementTag PatientName = new ElementTag("PatientName", "PatientName", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientOutpatientNumber.
        /// </summary>
        public static readonly ElementTag PatientOutpatientNumber = new ElementTag("PatientOutpatientNumber", "PatientOutpatientNumber", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientPerfPhysician.
        /// </summary>
        public static readonly ElementTag PatientPerfPhysician = new ElementTag("PatientPerfPhysician", "PatientPerfPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientPhoneNumber.
        /// </summary>
        public static readonly ElementTag PatientPhoneNumber = new ElementTag("PatientPhoneNumber", "PatientPhoneNumber", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientTable.
        /// </summary>
        public static readonly ElementTag PatientTable = new ElementTag("PatientTable", "PatientTable", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientUltrasonicNumber.
        /// </summary>
        public static readonly ElementTag PatientUltrasonicNumber = new ElementTag("PatientUltrasonicNumber", "PatientUltrasonicNumber", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PatientWeight.
        /// </summary>
        public static readonly ElementTag PatientWeight = new ElementTag("PatientWeight", "PatientWeight", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag PerformingPhysician.
        /// </summary>
        public static readonly ElementTag PerformingPhysician = new ElementTag("PerformingPhysician", "PerformingPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ReferringPhysician.
        /// </summary>
        public static readonly ElementTag ReferringPhysician = new ElementTag("ReferringPhysician", "ReferringPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ReportDescription.
        /// </summary>
        public static readonly ElementTag ReportDescription = new ElementTag("ReportDescription", "ReportDescription", true, ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag ReportImages.
        /// </summary>
        public static readonly ElementTag ReportImages = new ElementTag("ReportImages", "ReportImages", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ReportPhysician.
        /// </summary>
        public static readonly ElementTag ReportPhysician = new ElementTag("ReportPhysician", "ReportPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ReportSummary.
        /// </summary>
        public static readonly ElementTag ReportSummary = new ElementTag("ReportSummary", "ReportSummary", true, ElementTagType.DiagnosticEntryContent);

        /// <summary>
        /// The built-in tag ReportTime.
        /// </summary>
        public static readonly ElementTag ReportTime = new ElementTag("ReportTime", "ReportTime", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ReportType.
        /// </summary>
        public static readonly ElementTag ReportType = new ElementTag("ReportType", "ReportType", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag ScanPhysician.
        /// </summary>
        public static readonly ElementTag ScanPhysician = new ElementTag("ScanPhysician", "ScanPhysician", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag Species.
        /// </summary>
        public static readonly ElementTag Species = new ElementTag("Species", "Species", true, ElementTagType.GeneralContent);

        /// <summary>
        /// The built-in tag UpdateTime.
        /// </summary>
        public static readonly ElementTag UpdateTime = new ElementTag("UpdateTime", "UpdateTime", true, ElementTagType.GeneralContent);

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
