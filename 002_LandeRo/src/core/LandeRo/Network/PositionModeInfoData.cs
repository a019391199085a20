/*
 * Carries one symbol's position mode for a market as bytes. The symbol is written as a
 * length-prefixed string, then market and mode as one byte each, and they are read back in the
 * same order.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class PositionModeInfoData : NetworkData
    {
        public string symbol;
        public MarketType marketType;
        public PositionModeType positionModeType;

        public override bool Deserialize(byte[] data)
        {
            using MemoryStream m = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(m);

            try
            {
                symbol = reader.ReadString();
                marketType = (MarketType)reader.ReadByte();
                positionModeType = (PositionModeType)reader.ReadByte();
            }
            catch (Exception e)
            {
                MTLogger.Error(e, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Errors are logged and whatever was written is returned. BinaryWriter throws on a null
        /// string, so a null symbol yields an empty array.
        /// </summary>
        public override byte[] Serialize()
        {
            using MemoryStream m = new MemoryStream();
            using BinaryWriter writer = new BinaryWriter(m);
            try
            {
                writer.Write(symbol);
                writer.Write((byte)marketType);
                writer.Write((byte)positionModeType);

                writer.Flush();
            }
            catch (Exception e)
            {
                MTLogger.Error(e, e.Message);
            }
            return m.ToArray();
        }
    }
}
