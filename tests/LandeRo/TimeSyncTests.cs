using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using LandeRo.Utils;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    [Collection("TimeOffset")]
    public class TimeSyncTests
    {
        // Stands in for an NTP server on 127.0.0.1: answers each request with its clock moved by offsetMs.
        private static UdpClient NtpServer(long offsetMs)
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    UdpReceiveResult request;
                    try { request = await udp.ReceiveAsync(); } catch { return; }
                    var ticks = (DateTime.UtcNow.AddMilliseconds(offsetMs) - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
                    var stamp = ((ulong)(ticks / TimeSpan.TicksPerSecond) << 32) | (ulong)(ticks % TimeSpan.TicksPerSecond * 0x100000000L / TimeSpan.TicksPerSecond);
                    var reply = new byte[48];
                    reply[0] = 0x24; // no leap warning, version 4, server
                    reply[1] = 1;
                    Array.Copy(request.Buffer, 40, reply, 24, 8); // origin = the client's transmit time
                    for (var i = 0; i < 8; i++)
                        reply[23 - i] = reply[39 - i] = reply[47 - i] = (byte)(stamp >> (8 * i)); // reference, receive, transmit
                    await udp.SendAsync(reply, request.RemoteEndPoint);
                }
            });
            return udp;
        }

        private static void Sync(string servers, Func<bool> done)
        {
            Environment.SetEnvironmentVariable("LANDERO_NTP_SERVERS", servers);
            try
            {
                TimeOffset.Start();
                var watch = Stopwatch.StartNew();
                while (!done() && watch.ElapsedMilliseconds < 30000)
                    Thread.Sleep(20);
                Assert.True(done());
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANDERO_NTP_SERVERS", null);
            }
        }

        [Fact]
        public void TakesTheOffsetOfTheFirstServerThatAnswers()
        {
            using var ahead = NtpServer(2000);
            using var exact = NtpServer(0);
            using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            try
            {
                // The silent server times out after 10 s, then the next one in the list is asked.
                var watch = Stopwatch.StartNew();
                Sync($"{silent.Client.LocalEndPoint},{ahead.Client.LocalEndPoint}", () => TimeOffset.IsInitialized.Value && TimeOffset.CorrectionOffset > 1000);
                Assert.InRange(watch.ElapsedMilliseconds, 9000, 30000);
                Assert.InRange(TimeOffset.CorrectionOffset, 1800, 2200);
                Assert.InRange(TimeOffset.UtcNow - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 1800, 2200);

                // Started again with another list, it syncs anew and the clock is back to the local one.
                Sync($"{exact.Client.LocalEndPoint}", () => Math.Abs(TimeOffset.CorrectionOffset) < 200);
            }
            finally
            {
                TimeOffset.Stop();
            }
        }
    }
}
