/*
 * Encodes a request to set separate buy and sell leverage for one asset on a given exchange and
 * market. The exchange and market are single bytes, the asset is a length-prefixed string, and
 * each leverage is a 16-bit value. Deserialize has to read them in exactly the order Serialize
 * writes them.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class ModifyLeverageBuySellRequestData : NetworkData
	{
		public ExchangeType exchangeType;
		public MarketType marketType;
		public string asset;
		public short buyLeverage;
		public short sellLeverage;

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((byte)exchangeType);
					writer.Write((byte)marketType);
					// A null asset is sent as an empty string, so after a round trip asset is ""
					// and not null.
					writer.Write(asset ?? "");
					writer.Write(buyLeverage);
					writer.Write(sellLeverage);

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
			using (MemoryStream m = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(m))
			{
				try
				{
					exchangeType = (ExchangeType)reader.ReadByte();
					marketType = (MarketType)reader.ReadByte();
					asset = reader.ReadString();
					buyLeverage = reader.ReadInt16();
					sellLeverage = reader.ReadInt16();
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
