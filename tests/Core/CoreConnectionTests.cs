using System.Diagnostics;
using System.Net;
using System.Text;
using Core;
using LandeRo;
using LandeRo.Network;
using LandeRo.Types;
using LiteNetLib;
using Xunit;

namespace TorviNex.Tests.Core
{
    public class CoreConnectionTests
    {
        private static string Seed(ExchangeType exchange, string token)
        {
            return new ProfileRecord { clientExchange = exchange, clientToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(token)) }.GetConnectionKeySeed();
        }

        private static bool WaitFor(Func<bool> condition, UDPClient client, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                client.ProcessEventData();
                Thread.Sleep(20);
            }
            return condition();
        }

        [Fact]
        public void ClientGetsConnectionIdAndCoreStatusOnlyWithItsToken()
        {
            var server = new CoreServer("alpha", 0, ExchangeType.BYBIT, "secret-1");
            server.Start();
            var client = new UDPClient("127.0.0.1", server.Port, Seed(ExchangeType.BYBIT, "secret-1"));
            var stranger = new UDPClient("127.0.0.1", server.Port, Seed(ExchangeType.BYBIT, "secret-2"));
            // a plain LiteNetLib server that reads the connection key a client sends
            string sentKey = null;
            var observer = new EventBasedNetListener();
            observer.ConnectionRequestEvent += request => { sentKey = request.Data.GetString(); request.Reject(); };
            var observerManager = new NetManager(observer) { UnsyncedEvents = true };
            observerManager.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, 0);
            var observed = new UDPClient("127.0.0.1", observerManager.LocalPort, Seed(ExchangeType.BYBIT, "secret-1"));
            try
            {
                client.Run();
                Assert.True(WaitFor(() => client.HasConnectionId, client));

                CoreStatusData status = null;
                client.SendCoreStatusSubscribe(ExchangeType.BYBIT, (type, data) => status = (CoreStatusData)data);
                Assert.True(WaitFor(() => status != null, client));
                Assert.Equal("alpha", status.licenseUserComment);
                Assert.Equal(nameof(ExchangeType.BYBIT), status.licenseName);
                Assert.Equal(server.State.StartTime, status.startingTime);

                stranger.Run();
                Assert.False(WaitFor(() => stranger.IsConnected, stranger, 1500));

                // The seed the encryption key is made from does not travel in the connect request.
                Assert.True(WaitFor(() => sentKey != null, observed));
                Assert.NotEqual(Seed(ExchangeType.BYBIT, "secret-1"), sentKey);
            }
            finally
            {
                observed.Stop();
                observerManager.Stop();
                client.Stop();
                stranger.Stop();
                server.Stop();
            }
        }
    }
}
