using System;
using System.Collections.Concurrent;

namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// The registry of message tags: only registered message types are read off the wire.
    /// A type's tag is its full name.
    /// </summary>
    public static class MessageTags
    {
        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Registers a message type under its tag.
        /// </summary>
        public static void Register<T>() where T : Message, new()
        {
            _types[GetTag(typeof(T))] = typeof(T);
        }

        /// <summary>
        /// The tag of a message type.
        /// </summary>
        public static string GetTag(Type messageType)
        {
            return messageType.FullName;
        }

        /// <summary>
        /// The registered type of a tag, or null when the tag is unknown.
        /// </summary>
        public static Type GetMessageType(string tag)
        {
            return tag != null && _types.TryGetValue(tag, out var type) ? type : null;
        }
    }
}
