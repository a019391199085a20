/*
 * Same layout as the account transfer but with MarketType endpoints. It has an early length check:
 * arrays shorter than dataLength are refused without logging before any read.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace LandeRo.Network
{
	public class TransferFundsRequestData : NetworkData
	{
		// Do not change value
		// exchangeType (1) + transferFrom (1) + transferTo (1) + asset length (1) + amount (8)
		public const int dataLength = 12;

		/// <summary>
		/// Sent as a single byte, as are both transfer endpoints below.
		/// </summary>
		public ExchangeType exchangeType;
		public MarketType transferFrom;
		public MarketType transferTo;
		public string asset;
		public double amount;

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					bw.Write((byte)exchangeType);
					bw.Write((byte)transferFrom);
					bw.Write((byte)transferTo);
					// A null asset is written as the 1-byte empty-string prefix, which keeps the
					// message at the 12-byte minimum.
					bw.Write(asset ?? "");
					bw.Write(amount);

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
			// 12 bytes is the size with an empty asset. The check is only a minimum, since a
			// longer asset name adds bytes.
			if(data.Length < dataLength) return false;

			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					exchangeType = (ExchangeType)br.ReadByte();
					transferFrom = (MarketType)br.ReadByte();
					transferTo = (MarketType)br.ReadByte();
					asset = br.ReadString();
					amount = br.ReadDouble();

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
