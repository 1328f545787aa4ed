using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// JSON reading and writing of settings files.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Reads a <typeparamref name="T"/> from JSON.
        /// </summary>
        public static T DeserializerJsonResult<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Writes an object as JSON, indented when asked.
        /// </summary>
        public static string SerializerToJsonString(object value, bool indented = false)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }
    }
}
