using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class KlineSubscribeData : NetworkData
	{
		public ExchangeType exchangeType;
		public MarketType marketType;
		public string symbol;
		public KlineInterval klineInterval;

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					bw.Write((byte)exchangeType);
					bw.Write((byte)marketType);
					bw.Write(symbol ?? "");
					bw.Write((byte)klineInterval);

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
					exchangeType = (ExchangeType)br.ReadByte();
					marketType = (MarketType)br.ReadByte();
					symbol = br.ReadString();
					klineInterval = (KlineInterval)br.ReadByte();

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
