/*
 * Keeps an NTP-measured clock correction and applies it in UtcNow and DateTimeNow. Start launches
 * a background thread that sends one NTP request per round. It pumps a manually driven LiteNetLib
 * NetManager until a reply arrives or 10 seconds pass. It then sleeps a minute after a completed
 * round or 64 ms after a failure. Each failure rotates to the next server in the list, and an
 * environment variable can replace that list with a comma-separated set. CorrectionOffset stays 0
 * until the first reply, which also sets IsInitialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using LandeRo.Types;

namespace LandeRo.Utils
{
    public static class TimeOffset
    {
        public static AtomicBool IsInitialized { get; private set; } = new AtomicBool(false);
        public static long CorrectionOffset { get; private set; }
        /// <summary>
        /// Adds the latest correction to local time: with an offset of 250, a local reading of
        /// 1000000 gives 1000250.
        /// </summary>
        public static long UtcNow => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + CorrectionOffset;
        public static DateTimeOffset DateTimeNow => (DateTimeOffset.UtcNow.AddMilliseconds(CorrectionOffset));

        private const int SPLEEP_TIME = 64; // ms

        private static readonly List<string> _ntpServersAddress = new()
        {
            "pool.ntp.org", "time.nist.gov", "time.google.com", "time.windows.com", "time.apple.com", "time.cloudflare.com"
        };
        /// <summary>
        /// Re-read on every access, so a changed variable applies at the next request or server
        /// switch.
        /// </summary>
        private static List<string> NtpServersAddress => Environment.GetEnvironmentVariable("LANDERO_NTP_SERVERS") is { Length: > 0 } servers ? new List<string>(servers.Split(',')) : _ntpServersAddress;
        private static int _currentNTPServerId = 0;

        private const int WAIT_TIME = 1000 * 60;                      // 1 minute between NTP syncs
        private const long TIMEOUT_THRESHOLD = 1000 * 10;             // 10 seconds
        private static AtomicBool _isRunning;
        private static Stopwatch _sw;

        public static void Start()
        {
            LandeRoUtils.MTLog(MTLogLevel.DEBUG, "Starting TimeOffset NTP time offset");
            // A running loop is stopped by clearing its flag. A fresh flag object is then created,
            // so the old thread, which holds its own reference, still sees false and exits.
            if (_isRunning is {Value: true})
                Stop();

            _isRunning = new AtomicBool(true);
            _sw = new Stopwatch();

            var thread = new Thread(JobRunner)
            {
                Name = "TimeOffset.JobRunner",
                Priority = ThreadPriority.BelowNormal
            };

            thread.Start();
        }

        private static void JobRunner()
        {
            // Captured once, so Start replacing _isRunning cannot keep this thread looping.
            var isRunning = _isRunning;
            while(isRunning.Value)
            {
                var error = false;
                NetManager netManager = null;

                try
                {
                    var ntpComplete = false;
                    var listener = new EventBasedNetListener();
                    listener.NtpResponseEvent += ntpPacket =>
                                                 {
                                                     if (ntpPacket != null)
                                                     {
                                                         CorrectionOffset = (long)ntpPacket.CorrectionOffset.TotalMilliseconds;
                                                         LandeRoUtils.MTLog(MTLogLevel.WARN, $"{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()} NTP time offset: {(long)ntpPacket.CorrectionOffset.TotalMilliseconds}");
                                                         IsInitialized.Value = true;
                                                     }
                                                     else
                                                     {
                                                         LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"NTP time offset error (ntpPacket is NULL)");
                                                     }

                                                     // A null packet also ends the wait without setting
                                                     // error, so the next attempt comes after the full
                                                     // minute.
                                                     ntpComplete = true;
                                                 };

                    netManager = new NetManager(listener);
                    netManager.StartInManualMode(0);
                    var server = NtpServersAddress[_currentNTPServerId];
                    // An address with an explicit port is sent to that endpoint; any other string
                    // goes to the host-name overload.
                    if (IPEndPoint.TryParse(server, out var endPoint) && endPoint.Port > 0) netManager.CreateNtpRequest(endPoint);
                    else netManager.CreateNtpRequest(server);

                    var s = new Stopwatch();
                    s.Start();
                    _sw.Restart();
                    while (!ntpComplete)
                    {
                        // Passes the real time since the previous update, with 1 ms as the floor
                        // so ManualUpdate always advances.
                        var dt = (int) s.ElapsedMilliseconds;
                        dt = dt <= 0 ? 1 : dt;
                        s.Restart();
                        netManager.ManualUpdate(dt);
                        netManager.PollEvents();
                        Thread.Sleep(SPLEEP_TIME);

                        // The 10-second limit counts from the request. Once it passes, the next
                        // server is chosen and only the short sleep follows.
                        if (_sw.ElapsedMilliseconds <= TIMEOUT_THRESHOLD)
                            continue;
                        
                        SwitchNTPServer();
                        error = true;
                        break;
                    }

                    _sw.Stop();
                    s.Stop();

                }
                catch (Exception e)
                {
                    SwitchNTPServer();
                    error = true;
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, "CreateNtpRequest: " + e.Message);
                }
                finally
                {
                    try
                    {
                        // Runs on every path, including timeouts and exceptions, so each round's
                        // manager is stopped before the next one is created.
                        netManager?.Stop();
                        netManager = null;
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, "netManager.Stop: " + e.Message);
                    }
                }

                Thread.Sleep(error ? SPLEEP_TIME : WAIT_TIME);
            }
        }

        public static void Stop()
        {
            if (_isRunning == null)
                return;

            // Only signals the loop; the thread exits after finishing its current attempt and
            // sleep, which can take up to a minute.
            _isRunning.Value = false;
        }

        private static void SwitchNTPServer()
        {
            // Wraps around: with six servers, index 5 moves to 0.
            _currentNTPServerId = _currentNTPServerId < NtpServersAddress.Count - 1 ? _currentNTPServerId + 1 : 0;
            MTLogger.Info($"Switched NTP Server to: {NtpServersAddress[_currentNTPServerId]}");
        }
    }
}
