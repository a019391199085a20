/*
 * Encodes a batch of trade updates with an aggregate flag and the lowest trade id seen, writing
 * each TradeUpdateData's own serialized bytes behind a 16-bit length. Deserialize checks the
 * declared count against the bytes left before it allocates, then rebuilds the list entry by
 * entry. AddTrade keeps minTradeId current as the batch grows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    public class TradeListData : NetworkData
    {
        public bool  isAggregate;
        public Int64 minTradeId;
		public List<TradeUpdateData> trades;


		public TradeListData()
        {
            this.trades = new List<TradeUpdateData>();
        }

        /// <summary>
        /// Copies the array's elements into a new list, so later changes to the array do not reach
        /// trades; minTradeId starts at 0.
        /// </summary>
        public TradeListData(TradeUpdateData[] trades, bool isAggregate = false)
        {
            this.isAggregate = isAggregate;
            this.trades = new List<TradeUpdateData>(trades);
        }

		public override byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                try
                {
                    bw.Write(this.isAggregate);
                    bw.Write(this.minTradeId);
                    
					bw.Write(trades.Count);

                    for (int i = 0; i < trades.Count; i++)
                    {
                        byte[] curData = trades[i].Serialize();
                        // The checked cast makes an entry over 32767 bytes throw rather than write
                        // a wrapped length.
                        bw.Write( checked((short)curData.Length) );
                        bw.Write( curData );
                    }

					bw.Flush();
                }
                catch (Exception e)
                {
	                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
				}

				return ms.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
		{
			using ( var ms = new MemoryStream( data ) )
			using ( var br = new BinaryReader( ms ) )
            {
                try
                {
                    this.isAggregate = br.ReadBoolean();
                    this.minTradeId  = br.ReadInt64();

					int totalLength = br.ReadInt32();

					// every entry carries at least its Int16 length prefix
					long maxEntries = (ms.Length - ms.Position) / sizeof(Int16);
					// Example: with 10 bytes left, at most 5 entries fit, so a count of 6 or a
					// negative count is rejected before the list is sized with it.
					if (totalLength < 0 || totalLength > maxEntries)
					{
						throw new InvalidDataException("Invalid trade count: " + totalLength);
					}

					// This replaces any existing list rather than appending to it.
					this.trades = new List<TradeUpdateData>(totalLength);

                    for (int i = 0; i < totalLength; i++)
                    {
                        var curData = new TradeUpdateData();

                        Int16 dataLength = br.ReadInt16();
                        byte[] unitData = br.ReadBytes(dataLength);
                        curData.Deserialize( unitData );

						this.trades.Add( curData );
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

		
        
        
        /// <summary>
        /// minTradeId holds the smallest positive id, with 0 meaning none yet: starting from 0,
        /// adding ids 50 then 30 gives 50 then 30, and an id of 0 or below leaves it unchanged.
        /// </summary>
        public void AddTrade(TradeUpdateData tradeUpdate, Int64 tradeId = 0)
        {
            if (tradeId > 0)
            {
                this.minTradeId = this.minTradeId > 0 ? Math.Min(this.minTradeId, tradeId) : tradeId;
            }

            this.trades.Add(tradeUpdate);
        }
    }
}
