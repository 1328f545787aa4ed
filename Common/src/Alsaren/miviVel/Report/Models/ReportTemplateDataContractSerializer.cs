using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Writes templates as DataContract XML, knowing every element class of the model.
    /// </summary>
    public class ReportTemplateDataContractSerializer : IReportTemplateSerializer
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(
            typeof(ReportTemplateDocument),
            typeof(ReportTemplateDocument).Assembly.GetTypes().Where(t => t.Namespace == typeof(ReportTemplateDocument).Namespace
                && !t.IsAbstract && t.IsDefined(typeof(DataContractAttribute), false)));

        /// <summary>
        /// Writes the document to the file.
        /// </summary>
        public void Serialize(string filePath, IReportTemplateDocument document)
        {
            using (var writer = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true }))
            {
                Serializer.WriteObject(writer, document);
            }
        }

        /// <summary>
        /// Reads the document from the file; null when it is missing or is no template.
        /// </summary>
        public IReportTemplateDocument DeSerialize(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                using (var reader = XmlReader.Create(filePath))
                {
                    return Serializer.ReadObject(reader) as IReportTemplateDocument;
                }
            }
            catch (Exception ex) when (ex is SerializationException || ex is XmlException)
            {
                return null;
            }
        }
    }
}
