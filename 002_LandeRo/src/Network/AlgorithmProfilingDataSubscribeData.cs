/*
 * Carries a request naming an algorithm, an exchange, a market and a symbol, written in that order
 * as an Int64, a byte, a byte and a length-prefixed string.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class AlgorithmProfilingDataSubscribeData: NetworkData
    {
        /// <summary>
        /// Inputs under this many bytes are rejected without reading. A full record needs at least
        /// 11 bytes (8 + 1 + 1 + one length byte for an empty symbol), so inputs between the two
        /// sizes fail inside the try and return false.
        /// </summary>
        private const int _dataLength = 4;

        public long algorithmID;
        public ExchangeType exchangeType;
        public MarketType marketType;
        public string symbol;

        public override byte [] Serialize()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter (stream);

            try
            {
                writer.Write(algorithmID);
                
                writer.Write((byte)exchangeType);
                writer.Write((byte)marketType);
                // A null symbol is sent as empty, which takes one length byte.
                writer.Write(symbol ?? "");

                writer.Flush ();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }

            return stream.ToArray();
        }

        public override bool Deserialize(byte [] data)
        {
            if (data.Length < _dataLength)
            {
                return false;
            }
            
            using var stream = new MemoryStream(data);
            using var reader = new BinaryReader (stream);

            try
            {
                algorithmID = reader.ReadInt64();
                
                exchangeType = (ExchangeType)reader.ReadByte();
                marketType = (MarketType)reader.ReadByte();
                symbol = reader.ReadString();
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
