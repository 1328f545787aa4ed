namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// The patient and exam fields the patient information section can show; each name is also
    /// the translation key of its label.
    /// </summary>
    public enum PatientInfoType
    {
        PatientName,
        PatientGender,
        PatientAge,
        PatientBirthday,
        PatientId,
        PatientCheckNumber,
        PatientMedicalRecordsNumber,
        PatientOutpatientNumber,
        PatientUltrasonicNumber,
        PatientPhoneNumber,
        PatientDeviceNumber,
        PatientExamDate,
        PatientExaminationWay,
        PatientInspectionItems,
        PatientInspectionSite,
        PatientApplicationDepartment,
        PatientLMP,
        PatientGA,
        PatientEDD,
        HospitalName,
        ReferringPhysician,
        PerformingPhysician,
        PaitentPerfPhysician,
        InspectionPhysician,
        ScanPhysician,
        ReportPhysician,
        Operator,
        Owner,
        Species,
        Breed,
        DescriptionOfRemoteConsultationPatients
    }
}
