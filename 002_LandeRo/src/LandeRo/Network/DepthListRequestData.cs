/*
 * Requests an order-book depth list for one symbol on a given exchange and market, limited to a
 * number of rows. The message is packed as an exchange byte, a market byte, a length-prefixed
 * symbol and a 16-bit limit. Deserialize first rejects input shorter than _dataLength without
 * logging, then reads the fields in the same order. Errors while writing or reading are logged and
 * reported as null or false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class DepthListRequestData : NetworkData
    {
        private const int _dataLength = 2 + 2 + 2;

        public ExchangeType exchangeType;
        public MarketType marketType;
        public string symbol;
        public short limit;

        public override byte[] Serialize()
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        writer.Write((byte)exchangeType);
                        writer.Write((byte)marketType);
                        // A null symbol is sent as an empty string, so the reader always finds a
                        // length prefix at this position.
                        writer.Write(symbol ?? "");
                        // limit is a short, so it occupies two bytes and cannot exceed 32767.
                        writer.Write(limit);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                        return null;
                    }
                }

                return mStream.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // data.Length is read outside the try block, so a null array throws here instead of
            // returning false.
            if (data.Length < _dataLength)
            {
                return false;
            }

            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        exchangeType = (ExchangeType)reader.ReadByte();
                        marketType = (MarketType)reader.ReadByte();
                        symbol = reader.ReadString();
                        // The limit is read as Int16 to match the short written by Serialize.
                        limit = reader.ReadInt16();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
