/*
 * Encodes one price update for a symbol on a market: a length-prefixed string, a byte and a
 * double, in that order. Deserialize rejects arrays shorter than dataLength before reading, and
 * returns false on any read failure.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    ///<summary>
    /// Symbol	String
    /// MarketType byte
    /// Price	Double
    ///</summary>
    public class TradePairPriceUpdateData : NetworkData
    {
        /// <summary>
        /// Minimum byte count accepted by Deserialize. Shorter arrays return false without being
        /// read.
        /// </summary>
        public const int dataLength = 10;

        public string symbol;
        public MarketType marketType;
        public double price;

        public override byte[] Serialize()
        {
            using var ms = new MemoryStream();
            using var writer = new BinaryWriter(ms);

            try
            {
                // A null symbol makes BinaryWriter.Write throw. The exception is caught, logged,
                // and null is returned.
                writer.Write(symbol);
                writer.Write((byte)marketType);
                writer.Write(price);

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }

            return ms.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            // Checked before any stream is opened, so short input fails fast and without a log
            // entry.
            if (data.Length < dataLength)
                return false;

            using var ms = new MemoryStream(data);
            using var reader = new BinaryReader(ms);
            
            try
            {
                // The order of these three reads must match Serialize.
                symbol = reader.ReadString();
                marketType = (MarketType)reader.ReadByte();
                price = reader.ReadDouble();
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
