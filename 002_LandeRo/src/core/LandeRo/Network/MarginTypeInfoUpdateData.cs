/*
 * Carries a map from market keys to margin types and converts it to and from bytes. The layout is
 * an Int32 count, then for each entry the key's market type, its symbol string and the margin type
 * as one byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Structs;
using LandeRo.Types;

namespace LandeRo.Network
{
    public class MarginTypeInfoUpdateData : NetworkData
    {
        /// <summary>
        /// Deserialize adds to this map without clearing it. Reading into an existing instance
        /// therefore merges entries, and a later entry replaces an earlier one with the same key.
        /// </summary>
        public Dictionary<MarketDataKey, MarginType> marginTypes = new Dictionary<MarketDataKey, MarginType>();

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    memWriter.Write(marginTypes.Count);
                    foreach (KeyValuePair<MarketDataKey, MarginType> markPrice in marginTypes)
                    {
                        var markerKey = markPrice.Key;
                        memWriter.Write(markerKey.marketType);
                        // BinaryWriter rejects a null string, so a missing symbol is written as
                        // empty and comes back as an empty symbol, not null.
                        memWriter.Write(markerKey.symbol ?? "");
                        memWriter.Write((byte)markPrice.Value);
                    }

                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    // On failure the error is logged, but the bytes written so far are still
                    // returned instead of null.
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
                        // Read back as a single byte, so the market type written by Serialize must
                        // take exactly one byte for the stream to stay aligned.
                        byte marketType = memReader.ReadByte();
                        string symbol = memReader.ReadString();
                        MarginType marginType = (MarginType)memReader.ReadByte();
                        MarketDataKey markerKey = MarketDataKey.GetKey(marketType, symbol);
                        marginTypes[markerKey] = marginType;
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
