/*
 * Top-of-book snapshot for one symbol: best bid and ask price and quantity, average bid and ask
 * prices, time and update id. Serialize writes time, updateId, the length-prefixed symbol and then
 * six doubles. Deserialize rejects buffers shorter than dataLength and then reads fields in that
 * same order.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Utils;

    public class BookTickerData : NetworkData
    {
        /// <summary>
        /// 8 + 8 + 1 + 6 × 8 = 65 bytes, the smallest possible message. The single byte is the
        /// length prefix of an empty symbol.
        /// </summary>
        public const int dataLength = sizeof(long) + sizeof(ulong) + sizeof(byte) + (sizeof(double) * 6);

        public long   time;
        public ulong  updateId;
        public string symbol;
        public double bidPrice;
        public double bidQty;
        public double askPrice;
        public double askQty;
        public double bidAvgPrice;
        public double askAvgPrice;

        public BookTickerData()
        {
            symbol = "";
        }

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write(time);
                writer.Write(updateId);
                // A null symbol goes out as empty, so a reader always finds a length prefix.
                writer.Write(symbol ?? "");
                writer.Write(bidPrice);
                writer.Write(bidQty);
                writer.Write(askPrice);
                writer.Write(askQty);
                writer.Write(bidAvgPrice);
                writer.Write(askAvgPrice);
                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }

            return memoryStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            // This is only a size check. A buffer of 65 bytes or more can still fail if the
            // symbol's length prefix claims more bytes than remain, and the catch below returns
            // false in that case.
            if (data.Length < BookTickerData.dataLength)
                return false;
            using var  memoryStream = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                time        = reader.ReadInt64();
                updateId    = reader.ReadUInt64();
                symbol      = reader.ReadString();
                bidPrice    = reader.ReadDouble();
                bidQty      = reader.ReadDouble();
                askPrice    = reader.ReadDouble();
                askQty      = reader.ReadDouble();
                bidAvgPrice = reader.ReadDouble();
                askAvgPrice = reader.ReadDouble();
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
