using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;

namespace LandeRo.Network
{
    public class LeverageInfoUpdateData : NetworkData
    {
        public Dictionary<MarketDataKey, int> maxLeverages = new Dictionary<MarketDataKey, int>();
        public Dictionary<LeverageDataKey, int> leverages = new Dictionary<LeverageDataKey, int>();
        public Dictionary<LeverageDataKey, double> riskLimits = new Dictionary<LeverageDataKey, double>();

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    memWriter.Write(maxLeverages.Count);
                    foreach (KeyValuePair<MarketDataKey, int> maxLeverage in maxLeverages)
                    {
                        memWriter.Write(maxLeverage.Key.marketType);
                        memWriter.Write(maxLeverage.Key.symbol ?? "");
                        memWriter.Write(maxLeverage.Value);
                    }

                    memWriter.Write(leverages.Count);
                    foreach (KeyValuePair<LeverageDataKey, int> leverage in leverages)
                    {
                        memWriter.Write(leverage.Key.marketType);
                        memWriter.Write(leverage.Key.symbol ?? "");
                        memWriter.Write(leverage.Key.leverageType);
                        memWriter.Write(leverage.Value);
                    }

                    memWriter.Write(riskLimits.Count);
                    foreach (KeyValuePair<LeverageDataKey, double> riskLimit in riskLimits)
                    {
                        memWriter.Write(riskLimit.Key.marketType);
                        memWriter.Write(riskLimit.Key.symbol ?? "");
                        memWriter.Write(riskLimit.Key.leverageType);
                        memWriter.Write(riskLimit.Value);
                    }

                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    MTLogger.Error(exception, exception.Message);
                }

                return ms.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader memReader = new BinaryReader(ms))
            {
                try
                {
                    int count = memReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte marketType = memReader.ReadByte();
                        string symbol = memReader.ReadString();
                        maxLeverages[MarketDataKey.GetKey(marketType, symbol)] = memReader.ReadInt32();
                    }

                    count = memReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte marketType = memReader.ReadByte();
                        string symbol = memReader.ReadString();
                        byte leverageType = memReader.ReadByte();
                        leverages[LeverageDataKey.GetKey(marketType, symbol, leverageType)] = memReader.ReadInt32();
                    }

                    count = memReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte marketType = memReader.ReadByte();
                        string symbol = memReader.ReadString();
                        byte leverageType = memReader.ReadByte();
                        riskLimits[LeverageDataKey.GetKey(marketType, symbol, leverageType)] = memReader.ReadDouble();
                    }
                }
                catch (Exception exception)
                {
                    MTLogger.Error(exception, exception.Message);
                    return false;
                }
            }

            return true;
        }
    }
}
