// Stand-in for the trading Core service: answers each request of a client from the profile's CoreState.
using System.Collections.Concurrent;
using System.Diagnostics;
using LandeRo;
using LandeRo.EventDatas;
using LandeRo.Network;
using LandeRo.Utils;
using LiteNetLib;

namespace Core
{
    public class CoreMessageProcessor : IMessageProcessor
    {
        private readonly byte[] _cryptoKey;
        private readonly CoreState _state;
        private int _lastConnectionId;

        public NetPeer NetPeer { get; set; }
        public NetManager NetManager { get; set; }
        public ConcurrentQueue<EventData> EventDataQueue { get; set; }
        public ConcurrentQueue<EventData> ImportantEventDataQueue { get; set; }

        public CoreMessageProcessor(byte[] cryptoKey, CoreState state)
        {
            _cryptoKey = cryptoKey;
            _state = state;
        }

        public void ProcessData(NetworkMessageType msgType, byte[] messageData, NetPeer netPeer = null)
        {
            var msg = new NetworkMessage();
            if (!LandeRoUtils.TryDecrypt(msgType, messageData, _cryptoKey, out var decrypted) || !msg.Unpack(decrypted))
            {
                return;
            }

            Console.WriteLine($"[{_state.ProfileName}] {msg.messageType} #{msg.requestID} ({msg.messageBody.Length} bytes)");
            switch (msg.messageType)
            {
                case NetworkMessageType.CONNECTION_INFO_REQUEST:
                    Reply(netPeer, NetworkMessageType.CONNECTION_INFO_RESULT, msg.requestID, new ConnectionInfoData
                    {
                        connectionId = Interlocked.Increment(ref _lastConnectionId),
                        serverStartTime = _state.StartTime,
                        peerKey = netPeer.ToString()
                    });
                    break;
                case NetworkMessageType.CORE_STATUS_SUBSCRIBE:
                    Reply(netPeer, NetworkMessageType.CORE_STATUS_RESULT, msg.requestID, CoreStatus());
                    break;
            }
        }

        private CoreStatusData CoreStatus()
        {
            using var process = Process.GetCurrentProcess();
            var memory = GC.GetGCMemoryInfo();
            return new CoreStatusData(true)
            {
                avgCPU = (int)(process.TotalProcessorTime.TotalMilliseconds * 100 / Math.Max(1, (DateTime.Now - process.StartTime).TotalMilliseconds) / Environment.ProcessorCount),
                avgMemory = (int)((memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes) >> 20),
                coreUsedMB = (int)(process.WorkingSet64 >> 20),
                freeMB = (int)(new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory)).AvailableFreeSpace >> 20),
                coreThreads = process.Threads.Count,
                licenseName = _state.Exchange.ToString(),
                buildVersion = BuildInfo.BuildVersion,
                coreNameOS = Environment.OSVersion.ToString(),
                startingTime = _state.StartTime,
                licenseUserComment = _state.ProfileName
            };
        }

        private void Reply(NetPeer peer, NetworkMessageType type, int requestID, NetworkData data)
        {
            var msg = new NetworkMessage { messageType = type, requestID = requestID, messageBody = data.Serialize() };
            if (LandeRoUtils.TryEncrypt(type, msg.Pack(), _cryptoKey, out var encrypted))
            {
                peer.Send(encrypted, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            }
        }
    }
}
