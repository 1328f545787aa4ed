using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// The leaf wire format, one frame per message: a 4-byte little-endian length of the rest,
    /// the 4-byte token id, the message tag (length-prefixed UTF-8), then the message's fields
    /// as UTF-8 JSON.
    /// </summary>
    public static class MessageCodec
    {
        /// <summary>
        /// The largest frame read; a longer length means the stream is not speaking this format.
        /// </summary>
        public const int MaxFrameLength = 512 * 1024 * 1024;

        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            Converters = { new DataBufferConverter() }
        };

        /// <summary>
        /// Encodes one message and its token id as a whole frame.
        /// </summary>
        public static byte[] Encode(int tokenId, Message message)
        {
            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms, Encoding.UTF8))
            {
                writer.Write(0);
                writer.Write(tokenId);
                writer.Write(message.Tag);
                writer.Write(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message, _settings)));
                writer.Flush();
                var frame = ms.ToArray();
                BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
                return frame;
            }
        }

        /// <summary>
        /// Reads one frame. Returns false at the end of the stream; the message is null when its
        /// tag is not registered.
        /// </summary>
        public static bool TryRead(Stream stream, out int tokenId, out Message message)
        {
            tokenId = 0;
            message = null;
            var head = new byte[4];
            if (!ReadFully(stream, head, true))
            {
                return false;
            }
            var length = BitConverter.ToInt32(head, 0);
            if (length < 4 || length > MaxFrameLength)
            {
                throw new InvalidDataException("Bad frame length " + length);
            }
            var body = new byte[length];
            ReadFully(stream, body, false);
            using (var reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
            {
                tokenId = reader.ReadInt32();
                var type = MessageTags.GetMessageType(reader.ReadString());
                if (type != null)
                {
                    var position = (int)reader.BaseStream.Position;
                    var json = Encoding.UTF8.GetString(body, position, body.Length - position);
                    message = (Message)JsonConvert.DeserializeObject(json, type, _settings);
                }
            }
            return true;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    if (read == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("Connection closed inside a frame");
                }
                read += n;
            }
            return true;
        }
    }
}
