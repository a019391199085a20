using System;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LandeRo.Network;
using LandeRo.Utils;

namespace LandeRo
{
    /// <summary>
    /// LiteNetLib events of one side of a Core connection. Each packet is [message type][encrypted NetworkMessage];
    /// the type travels in clear so that the message processor can pick the data class before decrypting.
    /// </summary>
    public class UDPListener : INetEventListener
    {
        private readonly string _connectionKey;

        public IMessageProcessor MsgProcessor { get; set; }
        public NetManager NetManager { get; set; }

        public event Action<NetPeer> OnPeerConnected;
        public event Action<NetPeer, DisconnectInfo> OnPeerDisconnected;

        public UDPListener(string connectionKey)
        {
            _connectionKey = connectionKey;
        }

        void INetEventListener.OnPeerConnected(NetPeer peer)
        {
            OnPeerConnected?.Invoke(peer);
        }

        void INetEventListener.OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            OnPeerDisconnected?.Invoke(peer, disconnectInfo);
        }

        public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            LandeRoUtils.MTLog(MTLogLevel.ERROR, $"UDPListener: network error {socketError} at {endPoint}");
        }

        public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
        {
            if (reader.AvailableBytes > 1)
            {
                var msgType = (NetworkMessageType)reader.GetByte();
                MsgProcessor?.ProcessData(msgType, reader.GetRemainingBytes(), peer);
            }

            reader.Recycle();
        }

        public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
        {
            reader.Recycle();
        }

        public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
        }

        public void OnConnectionRequest(ConnectionRequest request)
        {
            request.AcceptIfKey(_connectionKey);
        }
    }
}
