/*
 * Batches TradingPerformanceData items as an initial flag, an Int32 item count, then each item's
 * own serialized bytes behind an Int16 length. Deserialize reads exactly that many bytes per item
 * and passes them to the item's Deserialize.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	public class TradingPerformanceListData : NetworkData
	{
		public bool isInitial;
		public List<TradingPerformanceData> tradingPerformances = new List<TradingPerformanceData>();

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					isInitial = br.ReadBoolean();
					var count = br.ReadInt32();

					// Every item needs at least its 2-byte length prefix, so the remaining bytes
					// divided by 2 bound the capacity.
					tradingPerformances = new List<TradingPerformanceData>((int)Math.Min(count, (ms.Length - ms.Position) / sizeof(short)));

					for(int i = 0; i < count; ++i)
					{
						var item = new TradingPerformanceData();

						var itemLength = br.ReadInt16();
						// ReadBytes returns fewer bytes than requested only when the stream ends
						// early.
						item.Deserialize(br.ReadBytes(itemLength));

						tradingPerformances.Add(item);
					}

					return true;
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return false;
				}
			}
		}

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					bw.Write(isInitial);
					bw.Write(tradingPerformances.Count);

					for(int i = 0; i < tradingPerformances.Count; ++i)
					{
						var newTrading = tradingPerformances[i].Serialize();

						// The checked cast throws OverflowException for an item over 32767 bytes.
						// That exception is caught, logged and the bytes written so far are
						// returned.
						var newLength = checked((short)newTrading.Length);
						bw.Write(newLength);
						bw.Write(newTrading);
					}

					bw.Flush();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
				}

				return ms.ToArray();
			}
		}
	}
}
