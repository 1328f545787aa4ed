using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Storage;
using Alsaren.miviVel.Common.Storage.Upload;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// Moves files to the storage server over HTTP (<see cref="UploadHelper"/>); a stored file's
    /// token is the address it can be fetched from.
    /// </summary>
    public class MessageCenter : IMessageCenter
    {
        /// <summary>The size of the pieces a large file is uploaded in.</summary>
        public const int PieceSize = 4 * 1024 * 1024;

        private readonly StorageInfo _storage;
        private readonly Func<string, string> _authorization;

        /// <summary>
        /// Creates the file transfer to the storage server at the address; each upload is
        /// authorized by <paramref name="authorization"/> (file name to authorization header).
        /// </summary>
        public MessageCenter(string storageUrl, Func<string, string> authorization)
        {
            _storage = new StorageInfo { Url = storageUrl };
            _authorization = authorization;
        }

        /// <inheritdoc />
        public string UploadFile(string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var tokens = Upload(filePath, int.MaxValue, progress, cancelTokenSource);
            return tokens.Count == 1 ? tokens[0] : null;
        }

        /// <inheritdoc />
        public List<string> UploadLargeFile(string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            return Upload(filePath, PieceSize, progress, cancelTokenSource);
        }

        private List<string> Upload(string filePath, int pieceSize, Action<double> progress, CancellationTokenSource cancelTokenSource)
        {
            var tokens = new List<string>();
            try
            {
                UploadHelper.GetAuthorization = _authorization;
                var bytes = File.ReadAllBytes(filePath);
                var name = Path.GetFileName(filePath);
                for (long offset = 0; offset < bytes.Length || tokens.Count == 0; offset += pieceSize)
                {
                    if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                    {
                        return new List<string>();
                    }
                    var piece = new byte[Math.Min(pieceSize, bytes.Length - offset)];
                    Array.Copy(bytes, offset, piece, 0, piece.Length);
                    tokens.Add(UploadHelper.UploadFileAsync(_storage, piece, name).Result);
                    progress?.Invoke(bytes.Length == 0 ? 1 : Math.Min(1.0, (double)(offset + piece.Length) / bytes.Length));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is AggregateException || ex is UnauthorizedAccessException)
            {
                Logger.WriteLineError($"Upload {filePath} failed: {ex}");
                tokens.Clear();
            }
            return tokens;
        }
    }
}
