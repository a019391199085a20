/*
 * Request to add to or reduce the margin of a position, identified by exchange, market, position
 * side and symbol. Serialize writes four one-byte enums, the lowercased symbol and a decimal
 * amount. Deserialize reads them in the same order, returning false on failure, while Serialize
 * returns null on failure.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Types;
    using LandeRo.Utils;
    using Newtonsoft.Json;

    public class ChangePositionMarginRequest : NetworkData
    {
        public ExchangeType  exchangeType;
        public MarketType    marketType;
        public PositionSide  positionSide;
        public ActionType    actionType;
        public string        symbol;
        public decimal       amount;

        /// <summary>
        /// Byte-backed so it fits the single byte written for it. UNKNOWN is 0, the value of an
        /// unset field.
        /// </summary>
        public enum ActionType : byte
        {
            UNKNOWN = 0,
            ADD     = 1,
            REDUCE  = 2
        }

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write((byte)exchangeType);
                writer.Write((byte)marketType);
                writer.Write((byte)positionSide);
                writer.Write((byte)actionType);
                // Lowercasing happens on write, so a round trip gives a lowercase symbol, and null
                // becomes "".
                writer.Write(symbol?.ToLower() ?? "");
                // BinaryWriter writes a decimal as 16 bytes, which ReadDecimal reads back below.
                writer.Write(amount);
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex.Message);
                return null;
            }

            return memoryStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var  memoryStream  = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                exchangeType = (ExchangeType)reader.ReadByte();
                marketType   = (MarketType)reader.ReadByte();
                positionSide = (PositionSide)reader.ReadByte();
                actionType   = (ActionType)reader.ReadByte();
                symbol       = reader.ReadString();
                amount       = reader.ReadDecimal();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }
    }
}
