using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class LiveMarketListData : NetworkData
    {
        public MarketType marketType;
        public Dictionary<string, LiveMarketUpdate> markets;

        public LiveMarketListData()
        {
            markets = new Dictionary<string, LiveMarketUpdate>();
        }

        public override byte[] Serialize()
        {
            using var mStream = new MemoryStream();
            using var writer = new BinaryWriter(mStream);

            try
            {
                writer.Write((byte)marketType);
                writer.Write(markets.Count);

                foreach (var (symbol, update) in markets)
                {
                    var updateData = update.Serialize();
                    writer.Write(symbol ?? "");
                    writer.Write((short)updateData.Length);
                    writer.Write(updateData);
                }

                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }

            return mStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var mStream = new MemoryStream(data);
            using var reader = new BinaryReader(mStream);

            try
            {
                marketType = (MarketType)reader.ReadByte();
                int count = reader.ReadInt32();
                markets = new Dictionary<string, LiveMarketUpdate>(count);

                for (int i = 0; i < count; i++)
                {
                    var symbol = reader.ReadString();
                    var update = new LiveMarketUpdate();
                    if (!update.Deserialize(reader.ReadBytes(reader.ReadInt16())))
                    {
                        return false;
                    }

                    markets[symbol] = update;
                }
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
