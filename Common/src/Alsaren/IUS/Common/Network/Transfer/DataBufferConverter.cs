/*
 * Lets Json.NET carry data buffers inside message fields. Every DataBuffer-derived field is
 * claimed: a composite goes out as a JSON array of base64 strings and any other buffer as one
 * base64 string, and on reading the shape of the token decides which buffer comes back.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.IO;
using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// Writes a <see cref="ByteBuffer"/> field as one base64 string and a <see cref="CompositBuffer"/>
    /// as an array of them, and reads them back as the same kinds.
    /// </summary>
    internal class DataBufferConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(DataBuffer).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is CompositBuffer composit)
            {
                writer.WriteStartArray();
                foreach (var part in composit.Buffers)
                {
                    // Each part is flattened to its own bytes, which the writer emits as a base64
                    // string, so a composite of two buffers becomes a two-string array.
                    writer.WriteValue(part.GetBytes());
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteValue(((DataBuffer)value).GetBytes());
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.StartArray:
                    var parts = new List<DataBuffer>();
                    // Reading stops at the closing bracket; each string inside becomes a
                    // ByteBuffer, whatever buffer kind was written.
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        parts.Add(new ByteBuffer(Convert.FromBase64String((string)reader.Value)));
                    }
                    return new CompositBuffer(parts);
                default:
                    // A lone string comes back as a ByteBuffer; a token that is neither null, an
                    // array nor a string fails on the string cast.
                    return new ByteBuffer(Convert.FromBase64String((string)reader.Value));
            }
        }
    }
}
