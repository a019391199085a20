/*
 * Carries a connection id, a server start time and a peer key string. Serialize writes an int, a
 * long and a length-prefixed string. Deserialize rejects buffers shorter than dataLength and then
 * reads the three fields back in order.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Utils;

    public class ConnectionInfoData : NetworkData
    {
        /// <summary>
        /// 4 + 8 + 1 = 13 bytes, the smallest message. The 1 is the length prefix of an empty
        /// peerKey.
        /// </summary>
        public const int dataLength = sizeof(int) + sizeof(long) + sizeof(byte);

        public int    connectionId;
        public long   serverStartTime;
        public string peerKey;

        public ConnectionInfoData()
        {
            peerKey = "";
        }

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write(connectionId);
                writer.Write(serverStartTime);
                // A null peerKey is written as "", so it comes back as an empty string.
                writer.Write(peerKey ?? "");
                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }

            return memoryStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            // Passing the size check does not guarantee success. A peerKey prefix longer than the
            // remaining bytes throws, and the catch returns false.
            if (data.Length < ConnectionInfoData.dataLength)
                return false;

            using var  memoryStream = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                connectionId     = reader.ReadInt32();
                serverStartTime  = reader.ReadInt64();
                peerKey          = reader.ReadString();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }
    }
}
