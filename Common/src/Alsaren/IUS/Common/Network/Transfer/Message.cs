using System;
using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// A message sent over a leaf. Its public read-write properties are its fields on the wire;
    /// its type must be registered in <see cref="MessageTags"/> by a tags initializer.
    /// </summary>
    public abstract class Message : IDisposable
    {
        /// <summary>
        /// The tag the message's type travels under.
        /// </summary>
        [JsonIgnore]
        public string Tag => MessageTags.GetTag(GetType());

        /// <summary>
        /// Releases what the message holds; plain messages hold nothing.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
