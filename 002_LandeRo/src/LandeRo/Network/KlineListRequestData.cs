using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class KlineListRequestData : NetworkData
    {
        public ExchangeType exchangeType;
        public MarketType marketType;
        public string symbol;
        public KlineInterval interval;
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
                        writer.Write(symbol ?? "");
                        writer.Write((byte)interval);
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
            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        exchangeType = (ExchangeType)reader.ReadByte();
                        marketType = (MarketType)reader.ReadByte();
                        symbol = reader.ReadString();
                        interval = (KlineInterval)reader.ReadByte();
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
