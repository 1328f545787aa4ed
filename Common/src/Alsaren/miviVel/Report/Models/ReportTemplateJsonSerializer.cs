using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Writes templates as indented JSON. Elements held under an interface carry their class in
    /// "$type" by short name ("Paragraph", "RTTable" ...), enums by name; table cells are written
    /// as a list of
    /// Key (position) and Value (cell) pairs.
    /// </summary>
    public class ReportTemplateJsonSerializer : IReportTemplateSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            SerializationBinder = new ModelBinder(),
            ContractResolver = new ModelContractResolver(),
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        /// <summary>
        /// Writes the document to the file.
        /// </summary>
        public void Serialize(string filePath, IReportTemplateDocument document)
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(document, typeof(ReportTemplateDocument), Settings));
        }

        /// <summary>
        /// Reads the document from the file; null when it is missing or is no template.
        /// </summary>
        public IReportTemplateDocument DeSerialize(string filePath)
        {
            try
            {
                return File.Exists(filePath) ? JsonConvert.DeserializeObject<ReportTemplateDocument>(File.ReadAllText(filePath), Settings) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Deep copy of a template or element through its JSON form.
        /// </summary>
        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, typeof(T), Settings), Settings);
        }

        /// <summary>
        /// Names the model's classes by their short names.
        /// </summary>
        private class ModelBinder : DefaultSerializationBinder
        {
            private static readonly Dictionary<string, Type> Types = typeof(ReportTemplateDocument).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(ReportTemplateDocument).Namespace && !t.IsNested)
                .ToDictionary(t => t.Name);

            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                if (Types.TryGetValue(serializedType.Name, out var type) && type == serializedType)
                {
                    assemblyName = null;
                    typeName = serializedType.Name;
                    return;
                }

                base.BindToName(serializedType, out assemblyName, out typeName);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                return assemblyName == null && Types.TryGetValue(typeName, out var type) ? type : base.BindToType(assemblyName, typeName);
            }
        }

        /// <summary>
        /// Writes the cell dictionary, whose keys are no strings, as a list of pairs.
        /// </summary>
        private class ModelContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                return objectType == typeof(Dictionary<CellPostion, ICell>) ? CreateArrayContract(objectType) : base.CreateContract(objectType);
            }
        }
    }
}
