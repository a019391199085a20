/*
 * Carries a batch of symbol price updates in one binary message: a flag, an Int32 count, then each
 * TradePairPriceUpdateData behind a short length prefix. Deserialize appends to prices, so one
 * instance read twice holds both batches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    ///<summary>
    /// IsInitial	Boolean
    /// SymbolCount	Int32
    /// 
    /// [LOOP]
    ///     DataLength	Int16
    ///     DataBytes	byte[]TradePairPriceUpdateData.Serialize()
    ///</summary>
    public class TradePairPriceListData : NetworkData
    {
		/// <summary>
		/// Sent first in the message. Its meaning to the receiver is not set by this class.
		/// </summary>
		public bool isInitial;
        /// <summary>
        /// Readonly only stops the list from being replaced. Its contents can still be changed.
        /// </summary>
        public readonly List<TradePairPriceUpdateData> prices;

        public TradePairPriceListData()
        {
            prices = new List<TradePairPriceUpdateData>();
        }

        public override byte[] Serialize()
        {
            using var ms = new MemoryStream();
            using var writer = new BinaryWriter(ms);

            try
            {
                writer.Write(isInitial);
                // The count is an Int32 here, unlike the Int16 count in the trade pair list.
                writer.Write(prices.Count);

                for (int i = 0; i < prices.Count; i++)
                {
                    byte[] bytes = prices[i].Serialize();
                    // Each update's byte length goes before its bytes, matching the ReadInt16 and
                    // ReadBytes in Deserialize.
                    writer.Write((short)bytes.Length);
                    writer.Write(bytes);
                }
                
                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
            }

            return ms.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var reader = new BinaryReader(ms);
            try
            {
                isInitial = reader.ReadBoolean();
                
                // Must be read as Int32 to match the writer.
                int priceSize = reader.ReadInt32();
                
                for (int i = 0; i < priceSize; i++)
                {
                    var pair = new TradePairPriceUpdateData();
                    int size = reader.ReadInt16();
                    pair.Deserialize(reader.ReadBytes(size));
                    // Appends without clearing, so updates from earlier calls remain in the list.
                    prices.Add(pair);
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
