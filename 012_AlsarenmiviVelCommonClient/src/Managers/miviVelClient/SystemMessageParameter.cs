using Newtonsoft.Json.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// Reads the content of a chat system message: a JSON object whose "Text" is the message.
    /// </summary>
    public static class SystemMessageParameter
    {
        /// <summary>
        /// The message's text; false when the content is not a system message.
        /// </summary>
        public static bool TryParseContent(string content, out string text)
        {
            text = null;
            try
            {
                text = (string)JObject.Parse(content ?? string.Empty)["Text"];
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
            return text != null;
        }
    }
}
