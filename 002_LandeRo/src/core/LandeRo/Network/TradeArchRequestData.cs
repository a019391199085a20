/*
 * Encodes a trade-archive request (exchange, market, symbol and a fromTime/toTime pair) as two
 * enum bytes, a length-prefixed string and two Int64 values, and decodes it in the same order.
 */
using System;
using System.IO;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    public class TradeArchRequestData : NetworkData
    {
	    public LandeRo.Types.ExchangeType exchangeType;
	    public LandeRo.Types.MarketType marketType;
	    public string symbol;
	    public long fromTime;
	    public long toTime;


		public override byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
				try
				{
					bw.Write((byte)exchangeType);
					bw.Write((byte)marketType);
					// BinaryWriter rejects a null string, so a null symbol lands in the catch
					// block and Serialize returns null.
					bw.Write(symbol);
					bw.Write(fromTime);
					bw.Write(toTime);

					bw.Flush();
				}
                catch (Exception e)
                {
                    MTLogger.Error(e, e.Message);
					return null;
				}

				return ms.ToArray();
            }
        }

        /// <summary>
        /// Any read past the end of data is caught and reported as false; fields already read keep
        /// their new values.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            using (var br = new BinaryReader(ms))
            {
                try
                {
	                exchangeType = (LandeRo.Types.ExchangeType)br.ReadByte();
                    marketType   = (LandeRo.Types.MarketType)br.ReadByte();
                    symbol       = br.ReadString();
					fromTime     = br.ReadInt64();
					toTime       = br.ReadInt64();
                }
                catch (Exception e)
                {
                    MTLogger.Error(e, e.Message);
                    return false;
                }

                return true;
            }
        }
    }
}
