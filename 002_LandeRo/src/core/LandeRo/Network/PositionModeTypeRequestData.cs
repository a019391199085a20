/*
 * Packs a request naming exchange, market, position mode and symbol into bytes and unpacks it in
 * the same order. The layout is three single-byte enum values followed by the symbol as a
 * length-prefixed string.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class PositionModeTypeRequestData : NetworkData
    {
        private const int _dataLength = 3;

        public ExchangeType exchangeType;
        public MarketType marketType;
        public PositionModeType positionModeType;
        public string symbol;

        /// <summary>
        /// Unlike PositionModeInfoData, the symbol comes last here, so the two layouts cannot be
        /// swapped. A failure, such as a null symbol, is logged and returns null.
        /// </summary>
        public override byte[] Serialize()
        {
            using MemoryStream m = new MemoryStream();
            using BinaryWriter writer = new BinaryWriter(m);
            try
            {
                writer.Write((byte)exchangeType);
                writer.Write((byte)marketType);
                writer.Write((byte)positionModeType);
                writer.Write(symbol);

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }
            return m.ToArray();
        }

        /// <summary>
        /// Returns false if the input is too short for the three bytes and the string. Fields read
        /// before the failure keep their new values.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using MemoryStream m = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(m);
            try
            {
                exchangeType = (ExchangeType)reader.ReadByte();
                marketType = (MarketType)reader.ReadByte();
                positionModeType = (PositionModeType)reader.ReadByte();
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
