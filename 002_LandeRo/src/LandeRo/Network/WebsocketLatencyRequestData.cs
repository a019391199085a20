/*
 * Encodes a latency request: three one-byte enums, a 16-bit argument and a symbol string.
 * Serialize and Deserialize use the same field order. Deserialize first rejects buffers below the
 * fixed minimum size, then reads each field with BinaryReader.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class WebsocketLatencyRequestData : NetworkData
    {
        /// <summary>
        /// The minimum is three enum bytes, 2 bytes for the short and 1 byte for the string's
        /// length prefix, so 1 + 1 + 1 + 2 + 1 = 6 bytes; an empty symbol gives exactly this size.
        /// </summary>
        private const int _dataLength = 1 + 1 + 1 + 2 + 1;
        public ExchangeType exchangeType;
        public MarketType marketType;

        public NetworkMessageType dataSourceType;

        public short arg;
        public string symbol;
        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        writer.Write((byte)exchangeType);
                        writer.Write((byte)marketType);
                        writer.Write((byte)dataSourceType);
                        writer.Write(arg);
                        // BinaryWriter puts a 7-bit-encoded byte-length prefix before the UTF-8
                        // text. A null symbol throws here, which the catch logs before Serialize
                        // returns null.
                        writer.Write(symbol);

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
            // Passing this check does not ensure the string is complete. A prefix that claims more
            // bytes than remain makes ReadString throw, and the catch turns that into false.
            if (data.Length < _dataLength)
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
                        marketType = (MarketType)reader.ReadByte();
                        dataSourceType = (NetworkMessageType)reader.ReadByte();
                        arg = reader.ReadInt16();
                        symbol = reader.ReadString();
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
