/*
 * Encodes a trade-list request (exchange, market, symbol and a limit) as two enum bytes, a
 * length-prefixed string and an Int16, and decodes it in the same order.
 */
using System;
using System.IO;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    public class TradeListRequestData : NetworkData
    {
		/// <summary>
		/// The smallest byte count Deserialize accepts before it starts reading.
		/// </summary>
		private const int _dataLength = 6;

        public LandeRo.Types.ExchangeType exchangeType;
		public LandeRo.Types.MarketType   marketType;
        public string symbol;
		/// <summary>
		/// Int16, so the largest limit the format can carry is 32767.
		/// </summary>
		public Int16 limit;

        public override byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                try
                {
	                bw.Write((byte)exchangeType);
					bw.Write((byte)marketType);
					// A null symbol is sent as an empty string, so the decoded request holds ""
					// rather than null.
					bw.Write( symbol ?? "");
					bw.Write(limit);
                    
                    bw.Flush();
                }
                catch (Exception e)
                {
	                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return null;
                }

                return ms.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // Short input is refused without logging; longer but malformed input fails inside the
            // try block, is logged and also returns false.
            if (data.Length < _dataLength)
                return false;

            using (var ms = new MemoryStream(data))
            using (var br = new BinaryReader(ms))
            {
                try
                {
	                exchangeType = (LandeRo.Types.ExchangeType)br.ReadByte();
                    marketType   = (LandeRo.Types.MarketType)br.ReadByte();
                    symbol       = br.ReadString();
                    limit        = br.ReadInt16();
                }
                catch (Exception e)
                {
	                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return false;
                }

                return true;
            }
        }
    }
}
