/*
 * Event payload for connection changes, adding the peer and disconnect details.
 */
using LiteNetLib;

namespace LandeRo.EventDatas
{
    public class ConnectionEventData : EventData
    {
        public NetPeer peer;
        public DisconnectInfo disconnectInfo;
    }
}
