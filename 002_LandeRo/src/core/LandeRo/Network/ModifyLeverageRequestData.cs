/*
 * Encodes a leverage change for one asset, together with how the change is to be applied: straight
 * to a new value, to the maximum, or from a notional amount. Serialize and Deserialize walk the
 * same fixed field order. Enums travel as single bytes and notionalValue as an 8-byte double.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class ModifyLeverageRequestData : NetworkData
	{
		/// <summary>
		/// Sent as one byte. UNKNOWN is the zero value, so a new request carries it until
		/// actionType is set.
		/// </summary>
		public enum ActionType : byte
		{
			UNKNOWN,
			MODIFY_TO_MAX,
			MODIFY_USING_NOTIONAL,
			MODIFY_TO_NEW,
		}

		public ExchangeType exchangeType;
		public MarketType marketType;
		public string asset;
		public short newLeverage;
		public ActionType actionType;
		public LeverageType leverageType;
		public double notionalValue;

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					// Size example with asset "BTC": 1 + 1 + (1 length byte + 3) + 2 + 1 + 1 + 8 =
					// 18 bytes.
					writer.Write((byte)exchangeType);
					writer.Write((byte)marketType);
					// A null asset is written as "", so Deserialize always produces a non-null
					// string.
					writer.Write(asset ?? "");
					writer.Write(newLeverage);
					writer.Write((byte)actionType);
					writer.Write((byte)leverageType);
					writer.Write(notionalValue);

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
					newLeverage = reader.ReadInt16();
					actionType = (ActionType)reader.ReadByte();
					leverageType = (LeverageType)reader.ReadByte();
					notionalValue = reader.ReadDouble();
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
