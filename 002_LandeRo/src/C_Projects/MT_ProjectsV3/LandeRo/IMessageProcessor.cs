/*
 * Contract for handlers of incoming network messages given as a type and raw bytes, exposing the
 * peer, the manager and two concurrent event queues, one of them for important events.
 */
using System.Collections.Concurrent;
using LiteNetLib;
using LandeRo.EventDatas;
using LandeRo.Network;

namespace LandeRo
{
    public interface IMessageProcessor
    {
        NetPeer NetPeer { get; set; }
        NetManager NetManager { get; set; }

        ConcurrentQueue<EventData> EventDataQueue { get; set; }

        ConcurrentQueue<EventData> ImportantEventDataQueue { get; set; }

        void ProcessData(NetworkMessageType msgType, byte[] messageData, NetPeer netPeer = null);
    }
}
