/*
 * Reports an algorithm's running state together with the set of markets it covers, each market
 * given as a market-type byte plus a symbol string. Serialize writes the id, the flag, the key
 * count and then each key. Deserialize reads the same shape and rebuilds the keys through
 * MarketDataKey.GetKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class AlgorithmSymbolStatusData : NetworkData
    {
        public long id;
        public bool isRunning;

        /// <summary>
        /// A set, so keys that compare equal collapse into one; Deserialize adds to it without
        /// clearing, keeping keys from earlier calls.
        /// </summary>
        public HashSet<MarketDataKey> marketKeys = new HashSet<MarketDataKey>();

        public override bool Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            using var reader = new BinaryReader(stream);

            try
            {
                id = reader.ReadInt64();
                isRunning = reader.ReadBoolean();

                int length = reader.ReadInt32();

                for (int i = 0; i < length; ++i)
                {
	                // The market type is read as one byte, so Serialize must write
	                // value.marketType as a single byte for the two sides to line up.
	                byte marketType = reader.ReadByte();
	                
	                string symbol = reader.ReadString();
	                
	                var key = MarketDataKey.GetKey(marketType, symbol);
	                
	                marketKeys.Add(key);
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }
        
        public override byte[] Serialize()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);

            try
            {
                writer.Write(id);
                writer.Write(isRunning);
                
                // The count is the set size after duplicates have already collapsed, which matches
                // the number of pairs written below.
                writer.Write(marketKeys.Count);

                foreach (var value in marketKeys)
                {
                    writer.Write(value.marketType);
                    writer.Write(value.symbol ?? "");
                }

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }

            return stream.ToArray();
        }
    }
}
