/*
 * Bundles mark-price updates, keyed by string, together with a flag, a symbol and an event time.
 * Serialize writes those header fields and an Int32 count. Then, for each entry, it writes the
 * key, an Int16 length and the bytes from that entry's own MarkPriceUpdateData.Serialize.
 * Deserialize reverses this, rebuilding each entry from its length-prefixed slice.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class MarkPriceListData : NetworkData
    {
        public bool isInitial;
        public string symbol;
        public long eventTime;
        /// <summary>
        /// Deserialize swaps in a new dictionary instead of clearing this one, so code holding the
        /// old reference keeps the old entries.
        /// </summary>
        public ConcurrentDictionary<string, MarkPriceUpdateData> prices;

        public MarkPriceListData()
        {
            prices = new ConcurrentDictionary<string, MarkPriceUpdateData>();
        }

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    memWriter.Write(isInitial);
                    // BinaryWriter throws on a null string, so symbol must be set; otherwise the
                    // catch logs the error and a truncated buffer is returned.
                    memWriter.Write(symbol);
                    memWriter.Write(eventTime);

                    memWriter.Write(prices.Count);
                    foreach (var kv in prices)
                    {
                        byte[] data = kv.Value.Serialize();
                        memWriter.Write(kv.Key);
                        // The length prefix is an Int16, and a MarkPriceUpdateData serializes to
                        // 32 bytes, well within that range.
                        memWriter.Write((short)data.Length);
                        memWriter.Write(data);
                    }

                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, exception.Message);
                }

                return ms.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    isInitial = dataReader.ReadBoolean();
                    symbol = dataReader.ReadString();
                    eventTime = dataReader.ReadInt64();

                    var prCount = dataReader.ReadInt32();
                    prices = new ConcurrentDictionary<string, MarkPriceUpdateData>();
                    for (int i = 0; i < prCount; i++)
                    {
                        MarkPriceUpdateData priceData = new MarkPriceUpdateData();
                        string key = dataReader.ReadString();
                        int length = dataReader.ReadInt16();
                        // ReadBytes consumes exactly the prefixed slice, so the stream stays
                        // aligned for the next key whatever the nested Deserialize returns; that
                        // result is not checked.
                        priceData.Deserialize(dataReader.ReadBytes(length));
                        // TryAdd keeps the first entry when a key repeats.
                        prices.TryAdd(key, priceData);
                    }
                }
                catch (Exception e)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// TryAdd leaves an existing entry for the same symbol unchanged, and the new data is
        /// dropped.
        /// </summary>
        public void AddPrice(string symbol, MarkPriceUpdateData data)
        {
            prices.TryAdd(symbol, data);
        }
    }
}
