// Stand-in for the Recorder audio library (not served by any registry). There is no microphone
// here: the recorder plays the raw PCM file named by SourceFile (default: the RECORDER_PCM_FILE
// environment variable) at capture speed, in 40 ms pieces, and falls silent at its end.
using System;
using System.IO;
using System.Threading;

namespace Recorder
{
    /// <summary>
    /// Captures PCM from an input device and hands it on in pieces.
    /// </summary>
    public class AudioRecorder
    {
        private const int PieceMilliseconds = 40;
        private volatile bool _stopped;
        private Thread _thread;

        /// <summary>
        /// Opens a recorder on the given device (the stand-in has one: the PCM file).
        /// </summary>
        public AudioRecorder(InputDevice device)
        {
        }

        /// <summary>
        /// The raw PCM file every recorder plays in place of a microphone.
        /// </summary>
        public static string SourceFile { get; set; } = Environment.GetEnvironmentVariable("RECORDER_PCM_FILE");

        /// <summary>
        /// 1 saves the captured audio to RootDirectory\FileName.pcm.
        /// </summary>
        public int IsSaveVoice { get; set; }

        /// <summary>
        /// The folder recordings are kept in.
        /// </summary>
        public string SaveVoiceRootDic { get; set; }

        /// <summary>
        /// The folder a saved recording is written to.
        /// </summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// The saved recording's name, without extension.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Raised for each captured piece.
        /// </summary>
        public event EventHandler<PcmDataBufferAvailableEventArgs> PcmDataBufferAvailable;

        /// <summary>
        /// Starts capturing in the given format; fails when there is no source file.
        /// </summary>
        public void StartMonitoring(PcmFormat format)
        {
            if (string.IsNullOrEmpty(SourceFile) || !File.Exists(SourceFile))
            {
                throw new FileNotFoundException("No PCM source file for the capture device (set RECORDER_PCM_FILE).", SourceFile);
            }
            var source = File.ReadAllBytes(SourceFile);
            var pieceSize = format.BytesPerSecond * PieceMilliseconds / 1000;
            _stopped = false;
            _thread = new Thread(() => Play(source, pieceSize)) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// Stops capturing; no piece is raised after it returns.
        /// </summary>
        public void StopRecording()
        {
            _stopped = true;
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
        }

        private void Play(byte[] source, int pieceSize)
        {
            var save = IsSaveVoice == 1 ? Path.Combine(RootDirectory, FileName + ".pcm") : null;
            if (save != null)
            {
                Directory.CreateDirectory(RootDirectory);
            }
            for (var offset = 0; offset < source.Length && !_stopped; offset += pieceSize)
            {
                var piece = new byte[Math.Min(pieceSize, source.Length - offset)];
                Array.Copy(source, offset, piece, 0, piece.Length);
                PcmDataBufferAvailable?.Invoke(this, new PcmDataBufferAvailableEventArgs(piece));
                if (save != null)
                {
                    using (var file = new FileStream(save, FileMode.Append))
                    {
                        file.Write(piece, 0, piece.Length);
                    }
                }
                Thread.Sleep(PieceMilliseconds);
            }
        }
    }
}
