/*
 * Holds one trade (time, price, quantity and buyer-maker flag), readable from JSON through the
 * short property names and convertible to binary. Both binary layouts shift the time left by one,
 * store the flag in the freed low bit and write the result with Write7BEInt64. Serialize and
 * Deserialize carry price and quantity as 4-byte floats, while SerializeStrict and
 * DeserializeStrict keep 8-byte doubles. Each writer must therefore be paired with its own reader.
 */
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class TradeUpdateData : NetworkData, IExchangeTimestamp
	{
		[JsonProperty("T")]
		public long tradeTime;
		[JsonProperty("p")]
		public double price;
		[JsonProperty("q")]
		public double quantity;
		[JsonProperty("b")]
		public bool isBuyerMaker;
		[JsonIgnore]
		public long EventTimestampMillies => tradeTime;

		public TradeUpdateData() { }

		/// <summary>
		/// Copies all four data fields.
		/// </summary>
		public TradeUpdateData(TradeUpdateData other)
		{
			tradeTime = other.tradeTime;
			price = other.price;
			quantity = other.quantity;
			isBuyerMaker = other.isBuyerMaker;
		}

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					long isBuyerMaker = 0;
					if(this.isBuyerMaker)
						isBuyerMaker = 1;

					long time = tradeTime;
					// Example: tradeTime 1000 with the flag set becomes 2000 | 1 = 2001; the
					// reader takes bit 0 as the flag and shifts right to get 1000 back. Only times
					// that fit in 63 bits survive the shift.
					time <<= 1;
					time |= isBuyerMaker;

					bw.Write7BEInt64(time);

					// Narrowing to float keeps about seven significant digits, so a round trip
					// through this format can change price and quantity.
					bw.Write((float)price);
					bw.Write((float)quantity);

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return null;
				}
			}
		}

		public byte[] SerializeStrict()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					long isBuyerMaker = 0;
					if(this.isBuyerMaker)
						isBuyerMaker = 1;

					long time = tradeTime;
					time <<= 1;
					time |= isBuyerMaker;

					bw.Write7BEInt64(time);
					bw.Write(price);
					bw.Write(quantity);

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return null;
				}
			}
		}

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					tradeTime = br.Read7BEInt64();
					price = br.ReadSingle();
					quantity = br.ReadSingle();
					
					// The flag must be read from bit 0 before the shift below discards it.
					if((tradeTime & 1) == 1)
						isBuyerMaker = true;
					else
						isBuyerMaker = false;

					tradeTime >>= 1;
					return true;
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return false;
				}
			}
		}

		public bool DeserializeStrict(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					tradeTime = br.Read7BEInt64();
					price = br.ReadDouble();
					quantity = br.ReadDouble();

					// Same unpacking as Deserialize, but the values were read as full doubles.
					if((tradeTime & 1) == 1)
						isBuyerMaker = true;
					else
						isBuyerMaker = false;

					tradeTime >>= 1;
					return true;
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return false;
				}
			}
		}
	}
}
