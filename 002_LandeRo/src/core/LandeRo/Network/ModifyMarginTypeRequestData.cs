/*
 * Encodes a request to switch the margin type of one symbol on a given exchange and market. The
 * exchange, market and margin type are each one byte, and the symbol is a length-prefixed string
 * in between. Deserialize reads the fields in the same order.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class ModifyMarginTypeRequestData : NetworkData
	{
		public ExchangeType exchangeType;
		public MarketType marketType;
		public string symbol;
		public MarginType marginType;

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((byte)exchangeType);
					writer.Write((byte)marketType);
					// A null symbol becomes "". For symbol "ETHUSDT" the payload is 1 + 1 + (1 +
					// 7) + 1 = 11 bytes.
					writer.Write(symbol ?? "");
					writer.Write((byte)marginType);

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
					symbol = reader.ReadString();
					marginType = (MarginType)reader.ReadByte();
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
