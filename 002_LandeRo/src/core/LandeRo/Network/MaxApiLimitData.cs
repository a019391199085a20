/*
 * Carries a per-market table of request limits as a little-endian binary record: a 16-bit entry
 * count, then one byte of market type and a 16-bit limit for each entry. Serialize and Deserialize
 * share this layout. Errors are logged and come back as null or false instead of being thrown.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	/// <summary>
	/// Информация о лимите запросов.
	/// </summary>
	public class MaxApiLimitData : NetworkData
	{
		/// <summary>
		/// Smallest input accepted, which is just the two-byte count. An empty table encodes to
		/// exactly these 2 bytes.
		/// </summary>
		public const int dataLength = 2;
		public Dictionary<MarketType, short> maxApiLimit; // key: marketType, value: limit

		public MaxApiLimitData()
		{
			maxApiLimit = new Dictionary<MarketType, short>();
		}

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((short)maxApiLimit.Count);
					foreach (var limitData in maxApiLimit)
					{
						writer.Write((byte)limitData.Key);       // key
						writer.Write(limitData.Value);           // value
					}

					writer.Flush();
					return m.ToArray();
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return null;
				}
			}
		}

		public override bool Deserialize(byte[] data)
		{
			if (data.Length < dataLength)
			{
				return false;
			}

			using (MemoryStream m = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(m))
			{
				try
				{
					// A zero or negative count runs no iterations, so the table is left as it was.
					short count = reader.ReadInt16();
					for (int i = 0; i < count; i++)
					{
						MarketType key = (MarketType)reader.ReadByte();      // key
						short value = reader.ReadInt16();                    // value
						// Indexer assignment instead of Add means a repeated market keeps its last
						// value without throwing. Entries already in the dictionary are not
						// cleared.
						maxApiLimit[key] = value;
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
	}
}
