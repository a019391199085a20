/*
 * Base event payload with a network message type, request id and data; ToString shows only the
 * type and id.
 */
using LandeRo.Network;

namespace LandeRo.EventDatas
{
    public class EventData
    {
        public NetworkMessageType messageType;
        public int requestID;
        public NetworkData data;

        public override string ToString()
        {
            return $"EventData: {messageType} | {requestID}";
        }
    }
}
