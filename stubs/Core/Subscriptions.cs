// Stand-in for the trading Core service: the subscriptions of each connected client, by request id.
using LandeRo.Network;
using LiteNetLib;

namespace Core
{
    public class Subscriptions
    {
        private readonly Dictionary<NetPeer, Dictionary<int, NetworkMessageType>> _byPeer = new();

        public void Add(NetPeer peer, int requestID, NetworkMessageType type)
        {
            if (!_byPeer.TryGetValue(peer, out var subscriptions))
            {
                _byPeer[peer] = subscriptions = new Dictionary<int, NetworkMessageType>();
            }
            subscriptions[requestID] = type;
        }

        public void Remove(NetPeer peer, int requestID)
        {
            if (_byPeer.TryGetValue(peer, out var subscriptions))
            {
                subscriptions.Remove(requestID);
            }
        }

        public void RemovePeer(NetPeer peer)
        {
            _byPeer.Remove(peer);
        }

        public List<(NetPeer peer, int requestID)> Of(NetworkMessageType type)
        {
            return _byPeer.SelectMany(x => x.Value.Where(s => s.Value == type).Select(s => (x.Key, s.Key))).ToList();
        }
    }
}
