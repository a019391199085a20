/*
 * Holds the trade pairs of one market keyed by symbol, in a concurrent dictionary, and converts
 * the whole set to and from one binary message. Each pair is stored as a short length followed by
 * its own TradePairData bytes. Deserialize adds into the existing dictionary without clearing it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    ///<summary>
    /// MarketType	byte
    /// SymbolCount	short
    /// 
    /// [LOOP]
    /// DataLength	short
    /// DataBytes	byte[]TradePairData.Serialize()
    ///</summary>
    public class TradePairListData : NetworkData
    {
        public MarketType marketType;

        /// <summary>
        /// The dictionary count cast to short, which is the width written on the wire.
        /// </summary>
        public short Count => (short)_tradePairs.Count;
        public bool IsEmpty => _tradePairs.IsEmpty;
        /// <summary>
        /// Returns the live dictionary, so changes made through it affect this list directly.
        /// </summary>
        public ConcurrentDictionary<string, TradePairData> TradePairs => _tradePairs;

        private readonly ConcurrentDictionary<string, TradePairData> _tradePairs = new ConcurrentDictionary<string, TradePairData>();

        public void Add(TradePairData tp)
        {
            // Keyed by symbol. A second pair with the same symbol replaces the first.
            _tradePairs[tp.symbol] = tp;
        }

        public bool Remove(string tp)
        {
            // Returns false when no pair with that symbol is present.
            return _tradePairs.TryRemove(tp, out _);
        }

        public override byte[] Serialize()
        {
            using var ms = new MemoryStream();
            using var writer = new BinaryWriter(ms);


            try
            {
                writer.Write((byte)marketType);
                // Written as Int16 to match the ReadInt16 in Deserialize.
                writer.Write(Count);

                // Enumerating a ConcurrentDictionary does not throw when other threads change it.
                // The written count and the pairs written can therefore differ if it changes
                // meanwhile.
                foreach (var (_, value) in _tradePairs)
                {
                    byte[] bytes = value.Serialize();
                    // The length prefix lets the reader slice out exactly one pair's bytes before
                    // handing them to TradePairData.Deserialize.
                    writer.Write((short)bytes.Length);
                    writer.Write(bytes);
                }

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }

            return ms.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var reader = new BinaryReader(ms);
            
            try
            {
                marketType = (MarketType)reader.ReadByte();
                var pairsCount = reader.ReadInt16();
                
                for (var i = 0; i < pairsCount; i++)
                {
                    var pairLength = reader.ReadInt16();
                    var pair = new TradePairData();
                    // Each pair gets exactly pairLength bytes, so one pair's layout cannot spill
                    // into the next.
                    pair.Deserialize(reader.ReadBytes(pairLength));
                    // Keyed by the symbol just read. Pairs already held under other symbols stay,
                    // so the result is a merge.
                    _tradePairs[pair.symbol] = pair;
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }
    }
}
