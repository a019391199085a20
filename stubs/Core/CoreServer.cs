// Stand-in for the trading Core service: the LiteNetLib server of one profile.
using System.Net;
using LandeRo;
using LandeRo.Types;
using LandeRo.Utils;
using LiteNetLib;

namespace Core
{
    public class CoreServer
    {
        private readonly string _connectionKeySeed;
        private NetManager _netManager;

        public CoreState State { get; }
        public int Port { get; private set; }

        public CoreServer(string profileName, int port, ExchangeType exchange, string token)
        {
            State = new CoreState(profileName, exchange);
            Port = port;
            var profile = new ProfileRecord(profileName)
            {
                clientExchange = exchange,
                clientToken = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token))
            };
            _connectionKeySeed = profile.GetConnectionKeySeed();
        }

        /// <param name="spec">name:port:exchange:token</param>
        public static CoreServer Parse(string spec)
        {
            var parts = spec.Split(':', 4);
            return new CoreServer(parts[0], int.Parse(parts[1]), Enum.Parse<ExchangeType>(parts[2], true), parts[3]);
        }

        public void Start()
        {
            var cryptoKey = AES256EncryptorPool.GenerateCryptoKey(_connectionKeySeed, out var connectionKey);
            var processor = new CoreMessageProcessor(cryptoKey, State);
            var listener = new UDPListener(connectionKey) { MsgProcessor = processor };
            listener.OnPeerDisconnected += (peer, _) => processor.RemovePeer(peer);
            _netManager = new NetManager(listener)
            {
                DisconnectTimeout = 60000,
                UnsyncedEvents = true,
                ChannelsCount = (byte)DeliveryChannel.NumberOfChannels
            };
            listener.NetManager = _netManager;
            processor.NetManager = _netManager;
            _netManager.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, Port);
            Port = _netManager.LocalPort;
            State.IsRunning = true;
        }

        public void Stop()
        {
            _netManager?.Stop();
            State.IsRunning = false;
        }
    }
}
