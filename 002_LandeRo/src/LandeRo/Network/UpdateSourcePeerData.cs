/*
 * Carries a connection-id change as a fixed 17-byte record: the exchange type, the old and new
 * connection ids, and a server start time. Serialize and Deserialize use the same field order and
 * BinaryWriter's little-endian encoding. Deserialize checks the length against dataLength before
 * it reads anything.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class UpdateSourcePeerData : NetworkData
    {
        public ExchangeType exchangeType;
        public int oldConnectionId;
        public int connectionId;
        public long serverStartTime;

        /// <summary>
        /// The sizes are 1 byte for the exchange type, two 4-byte ints and one 8-byte long, so 1 +
        /// 4 + 4 + 8 = 17, which is what Serialize produces.
        /// </summary>
        public const int dataLength = 1 + 4 + 4 + 8;

        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        // The order here must match the reads in Deserialize, because the record
                        // carries no tags or field markers.
                        writer.Write((byte)exchangeType);
                        writer.Write(oldConnectionId);
                        writer.Write(connectionId);
                        writer.Write(serverStartTime);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message, "Serialize");
                        return null;
                    }
                }

                return memory.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // A short buffer such as 16 bytes is rejected up front, so the reads below can only
            // fail on stream errors. Longer buffers are accepted and any bytes past the 17th are
            // ignored.
            if (data.Length < dataLength)
            {
                return false;
            }

            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        exchangeType = (ExchangeType)reader.ReadByte();
                        oldConnectionId = reader.ReadInt32();
                        connectionId = reader.ReadInt32();
                        serverStartTime = reader.ReadInt64();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message, "Deserialize");
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
