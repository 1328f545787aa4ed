/*
 * Two background loops built on one ClientLeaf. ConnectionKeeper waits 5 seconds after Start, then
 * echoes the server about every 10 seconds; a failed echo closes the connection and raises
 * Offlined. HeartRateKeeper sends a heartbeat request carrying the session id every heartRate
 * minutes. Each class pairs a volatile _stopped flag with a ManualResetEvent: Stop sets the flag
 * and signals the event, so a sleeping loop wakes at once. Start clears both, so a stopped keeper
 * can be started again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace miviVel.Video.Management.Managers
{
    /// <summary> 连接维持 </summary>
    internal class ConnectionKeeper
    {
        /// <summary>
        /// Stop sets this event to cut the 10-second wait short. It stays set until the next Start
        /// resets it.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        private ClientLeaf _clientLeaf;
        private volatile bool _stopped;

        public ConnectionKeeper(ClientLeaf clientLeaf)
        {
            _clientLeaf = clientLeaf;
        }

        public void Start()
        {
            _stopped = false;
            _waitEvent.Reset();

            Task.Run(async () =>
            { 
                await Task.Delay(1000 * 5);
                DoCheck();
            });
        }

        public void Stop()
        {
            _stopped = true;
            _waitEvent.Set();
        }

        private void ExecuteDoCheck()
        {
            try
            {
             
                // Only a false Echo counts as offline. An exception from Echo is logged by the
                // catch below, and checking simply continues on the next round.
                if (!_clientLeaf.Echo())
                {
                    if (_clientLeaf.Online)
                    {
                        _clientLeaf.Close();
                    }

                    // After Stop has been called, Offlined is not raised, so a deliberate shutdown
                    // does not report a disconnect.
                    if (!_stopped)
                    {
                        OnOfflined();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Connect to server error:{0}", ex));
            }

            if (!_stopped)
            {
                // Each round schedules the next as a fresh thread-pool task instead of looping. If
                // Stop signals during the wait, the second _stopped check ends the chain.
                _waitEvent.WaitOne(TimeSpan.FromSeconds(10));
                if (!_stopped)
                {
                    DoCheck();
                }
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread, so handlers that touch WPF elements have to marshal back
        /// to the dispatcher.
        /// </summary>
        public event EventHandler Offlined;

        /// <summary> 执行检查 </summary>
        private void DoCheck()
        {
            Task.Run(new Action(ExecuteDoCheck));
        }

        private void OnOfflined()
        {
            Offlined?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary> 心跳 </summary>
    internal class HeartRateKeeper
    {
        private readonly string _sessionId;
        private readonly ClientLeaf _clientLeaf;
        private volatile bool _stopped;
        /// <summary>
        /// Interval between heartbeats in minutes, applied through TimeSpan.FromMinutes.
        /// </summary>
        private readonly int _heartRate;

        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);

        public HeartRateKeeper(string sessionId, ClientLeaf clientLeaf, int heartRate)
        {
            _sessionId = sessionId;
            _clientLeaf = clientLeaf;
            _heartRate = heartRate;
        }

        public void Start()
        {
            _stopped = false;
            _waitEvent.Reset();
            DoHeartRate();
        }

        public void Stop()
        {
            _stopped = true;
            _waitEvent.Set();
        }

        private void DoHeartRate()
        {
            Task.Run(() =>
            {
                while (!_stopped)
                {
                    try
                    {
                        using (var request = MessagePool.GetMessage<Alsaren.miviVel.Protocol.Messages.Client.Login.HeartRateRequest>())
                        {
                            request.AccountSessionId = _sessionId;
                            var result = ResultMessage.Convert(_clientLeaf.Send(request));
                            // A non-OK result code is turned into an exception so it goes through
                            // the same catch as a send failure.
                            if (CCR.OK != result)
                            {
                                throw new System.IO.InvalidDataException();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The loop ends itself only when the client has gone offline; any other
                        // failure is retried after the normal interval.
                        if (!_clientLeaf.Online)
                        {
                            Stop();
                        }

                        // Only SendException is logged, and only its inner exception; other
                        // failures, including a non-OK result, pass silently.
                        if (ex is SendException)
                        {
                            Logger.WriteLineError(string.Format("DoHeartRate error:{0}", ex.InnerException));
                        }
                    }

                    // After Stop the event stays set, so this wait returns at once and the while
                    // condition ends the loop.
                    _waitEvent.WaitOne(TimeSpan.FromMinutes(_heartRate));
                }
            });
        }
    }
}
