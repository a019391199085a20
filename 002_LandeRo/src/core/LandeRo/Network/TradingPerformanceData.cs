/*
 * Holds performance totals for one key of market type, symbol and algorithm id, plus a start time
 * and comment. The binary form is the key fields, start time, comment, an Int32 count, then one
 * double per total.
 */
using LandeRo.Extensions;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	public class TradingPerformanceData : NetworkData
	{
		public TradingPerformanceKey key;
		public long startTime;
		public string comment;
		public List<double> totals = new List<double>();

		public TradingPerformanceData() { }

		public TradingPerformanceData(TradingPerformanceKey newKey)
		{
			key = newKey;
			startTime = 0;
			comment = string.Empty;

			// Filling from an array gives Count equal to the number of timeFrameValues, each set
			// to zero, rather than just reserving capacity.
			totals = new List<double>(new double[TradingPerformanceExtensions.timeFrameValues.Count]);
		}

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					byte marketType = br.ReadByte();
					string symbol = br.ReadString();
					long algorithmId = br.ReadInt64();
					// The key is obtained through GetKey instead of being constructed here.
					key = TradingPerformanceKey.GetKey(marketType, symbol, algorithmId);

					startTime = br.ReadInt64();
					comment = br.ReadString();

					int totalCount = br.ReadInt32();
					// Capacity is capped by the remaining bytes divided by 8 so a large count
					// cannot pre-allocate a huge list. The loop still runs totalCount times and
					// fails at end of stream, and a negative count makes the List constructor
					// throw, giving false.
					totals = new List<double>((int)Math.Min(totalCount, (ms.Length - ms.Position) / sizeof(double)));

					for(int i = 0; i < totalCount; ++i)
					{
						totals.Add(br.ReadDouble());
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
					bw.Write(key.marketType);
					bw.Write(key.symbol);
					bw.Write(key.algorithmId);
					
					bw.Write(startTime);
					bw.Write(comment ?? string.Empty);

					bw.Write(totals.Count);
					for (int i = 0; i < totals.Count; ++i)
					{
						bw.Write(totals[i]);
					}

					bw.Flush();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
				}

				// After a logged exception, the bytes written so far are still returned.
				return ms.ToArray();
			}
		}
	}
}
