/*
 * Requests an action on performance records. The message is an exchange byte, an action byte, a
 * new start time, an Int32 key count, and then each key written as market type, symbol and
 * algorithm id.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	public class TradingPerformanceRequestData : NetworkData
	{
		/// <summary>
		/// Byte-backed so the action fits the single byte it is written as; reordering members
		/// changes what existing values mean.
		/// </summary>
		public enum ActionType: byte
		{
			UNKNOWN,
			REFRESH,
			RESET,
		}

		public ExchangeType exchangeType;
		public ActionType actionType;
		public long newStartTime;
		public List<TradingPerformanceKey> keys;

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					exchangeType = (ExchangeType)br.ReadByte();
					actionType = (ActionType)br.ReadByte();
					newStartTime = br.ReadInt64();

					int count = br.ReadInt32();
					// The smallest key is 10 bytes: a 1-byte market type, a 1-byte length prefix
					// for an empty symbol and an 8-byte id. That size bounds the capacity against
					// a large count.
					keys = new List<TradingPerformanceKey>((int)Math.Min(count, (ms.Length - ms.Position) / (sizeof(byte) + sizeof(byte) + sizeof(long))));

					for(int i = 0; i < count; ++i)
					{
						// C# evaluates arguments left to right, so the reads follow the writer's
						// order.
						keys.Add(TradingPerformanceKey.GetKey(br.ReadByte(), br.ReadString(), br.ReadInt64()));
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
					bw.Write((byte)exchangeType);
					bw.Write((byte)actionType);
					bw.Write(newStartTime);

					// keys must be non-null here; a null list throws, which is logged and ends in
					// null.
					bw.Write(keys.Count);
					for(int i = 0; i < keys.Count; ++i)
					{
						bw.Write(keys[i].marketType);
						bw.Write(keys[i].symbol ?? string.Empty);
						bw.Write(keys[i].algorithmId);
					}

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
				}

				// Reached only after a logged exception.
				return null;
			}
		}
	}
}
