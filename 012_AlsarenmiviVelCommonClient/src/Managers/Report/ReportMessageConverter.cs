using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.Report;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Alsaren.miviVel.Common.Client.Managers.Report
{
    /// <summary>
    /// Turns reports into the server's report messages and back: the values go as JSON, each value
    /// naming its report model class; the template goes by name and is found again among the
    /// client's templates.
    /// </summary>
    internal static class ReportMessageConverter
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ValueBinder(),
        });

        /// <summary>
        /// The signed-in account a request is sent for.
        /// </summary>
        internal static ClientAccountMessage AccountData(IvCloudClientManager cloud)
        {
            var account = cloud?.Account;
            return account == null ? null : new ClientAccountMessage { AccountId = account.AccountId, AccountName = account.AccountName, SessionId = account.SessionId };
        }

        /// <summary>
        /// The report as a message; image values are left out unless <paramref name="withImages"/>.
        /// </summary>
        internal static ReportMessage ToMessage(ReportInfo reportInfo, IEnumerable<string> tagCodes, bool withImages, bool isCommitted)
        {
            bool Keep(IElementValue value) => withImages || !(value is IImageElementValue || value is ImageListElementValue);
            var values = new JObject
            {
                ["Elements"] = JToken.FromObject(reportInfo.ElementValues.Where(v => Keep(v.Value)).ToList(), Serializer),
                ["Measures"] = JToken.FromObject(reportInfo.MeasureElementValues.ToDictionary(m => m.Key, m => m.Value.ToList()), Serializer),
            };
            return new ReportMessage
            {
                Id = reportInfo.Id,
                TemplateName = reportInfo.Template?.Name,
                Values = values.ToString(Formatting.None),
                CustomTags = tagCodes.ToList(),
                Organs = (int)reportInfo.EnumOrgansMirror,
                QualifiedState = reportInfo.QualifiedState,
                IsCommitted = isCommitted,
            };
        }

        /// <summary>
        /// The report of a message, on the template of its name (the first template when the client
        /// has none of that name).
        /// </summary>
        internal static ReportInfo ToReportInfo(ReportMessage message, IEnumerable<IReportTemplateDocument> templates)
        {
            var values = JObject.Parse(message.Values ?? "{}");
            var templateList = templates?.ToList() ?? new List<IReportTemplateDocument>();
            var reportInfo = new ReportInfo
            {
                Id = message.Id,
                Template = templateList.FirstOrDefault(t => t.Name == message.TemplateName) ?? templateList.FirstOrDefault(),
                CustomTagList = message.CustomTags ?? new List<string>(),
                EnumOrgansMirror = (EnumOrgansMirror)message.Organs,
                QualifiedState = message.QualifiedState,
            };
            foreach (var value in values["Elements"]?.ToObject<List<KeyValuePair<ElementTag, IElementValue>>>(Serializer) ?? new List<KeyValuePair<ElementTag, IElementValue>>())
            {
                reportInfo.ElementValues[value.Key] = value.Value;
            }
            var measures = values["Measures"]?.ToObject<Dictionary<string, List<KeyValuePair<MeasureTag, IElementValue>>>>(Serializer);
            foreach (var fetus in measures ?? new Dictionary<string, List<KeyValuePair<MeasureTag, IElementValue>>>())
            {
                reportInfo.MeasureElementValues[fetus.Key] = fetus.Value.ToDictionary(v => v.Key, v => v.Value);
            }
            return reportInfo;
        }

        /// <summary>
        /// Reads only the report model's classes from a value's type name.
        /// </summary>
        private class ValueBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (type.Namespace != typeof(ReportInfo).Namespace && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    throw new JsonSerializationException("Not a report value: " + typeName);
                }
                return type;
            }
        }
    }
}
