/*
 * Encodes a query or update of multi-asset mode for an exchange and market. Two one-byte enums are
 * followed by two booleans, so the payload is always 4 bytes. getMultiAssetMode and setEnabled
 * travel side by side as flags.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class MultiAssetModeRequestData : NetworkData
	{
		public ExchangeType exchangeType;
		public MarketType marketType;
		public bool getMultiAssetMode;
		public bool setEnabled;

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((byte)exchangeType);
					writer.Write((byte)marketType);
					writer.Write(getMultiAssetMode);
					writer.Write(setEnabled);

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
					// Input shorter than 4 bytes makes ReadBoolean throw, which is caught and
					// reported as false.
					getMultiAssetMode = reader.ReadBoolean();
					setEnabled = reader.ReadBoolean();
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
