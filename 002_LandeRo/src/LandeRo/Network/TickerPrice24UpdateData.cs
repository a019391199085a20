/*
 * Holds one symbol's 24-hour statistics and encodes them at full precision: the length-prefixed
 * symbol, eleven doubles, four longs and an int, which Deserialize reads back in the same order.
 * Apart from the symbol, the layout has a fixed size, which dataLength records so that Deserialize
 * can reject short input before reading. On an exception both methods log the message; Serialize
 * still returns the bytes written so far and Deserialize returns false.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class TickerPrice24UpdateData : NetworkData
    {
        // symbol data
        public string symbol;          // симовл
        public double priceChange;     // дельта цены за 24 часа в котируемом активе
        public double priceChangePercent;// дельта цены за 24 часа в процентах
        public double weightedAvgPrice;// средневзвешенная цена за 24 часа
        public double prevClosePrice;  // цена открытия 24 часов назад
        public double lastPrice;       // последняя цена
        public double lastQty;         // последний объем
        public double openPrice;       // цена открытия 24 часов назад
        public double highPrice;       // максимальная цена за 24 часа
        public double lowPrice;        // минимальная цена за 24 часа
        public double volume;          // объем в торгуемом активе
        public double quoteVolume;     // объем в костируемом активе
        public long openTime;         // момент отсчета статистики
        public long closeTime;        // текущий момент
        public long firstId;          // идентификатор первой сделки
        public long lastId;           // идентификатор последней сделки
        public int count;             // количество сделок

        /// <summary>
        /// 125 bytes is the record with an empty symbol: 11 doubles take 88 bytes, the four longs
        /// 32 and the int 4, making 124, plus one byte for the empty symbol's length prefix.
        /// </summary>
        public const int dataLength = 125; // без учета имени символа

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        // The symbol goes first, so its variable length shifts every later field,
                        // and readers must parse it with ReadString before the numbers.
                        _writer.Write(symbol ?? "");
                        _writer.Write(priceChange);
                        _writer.Write(priceChangePercent);
                        _writer.Write(weightedAvgPrice);
                        _writer.Write(prevClosePrice);
                        _writer.Write(lastPrice);
                        _writer.Write(lastQty);
                        _writer.Write(openPrice);
                        _writer.Write(highPrice);
                        _writer.Write(lowPrice);
                        _writer.Write(volume);
                        _writer.Write(quoteVolume);
                        _writer.Write(openTime);
                        _writer.Write(closeTime);
                        _writer.Write(firstId);
                        _writer.Write(lastId);
                        _writer.Write(count);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                    }
                }
                return _out.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // Input under 125 bytes returns false before any field is touched, so the instance
            // keeps its previous values.
            if (data.Length < dataLength) return false;
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        // A long symbol can pass the size check yet leave too few bytes for the
                        // numbers. For example, a 10-character ASCII symbol needs 135 bytes, so a
                        // 125-byte input fails partway with an end-of-stream exception that is
                        // caught below.
                        symbol = _reader.ReadString();
                        priceChange = _reader.ReadDouble();
                        priceChangePercent = _reader.ReadDouble();
                        weightedAvgPrice = _reader.ReadDouble();
                        prevClosePrice = _reader.ReadDouble();
                        lastPrice = _reader.ReadDouble();
                        lastQty = _reader.ReadDouble();
                        openPrice = _reader.ReadDouble();
                        highPrice = _reader.ReadDouble();
                        lowPrice = _reader.ReadDouble();
                        volume = _reader.ReadDouble();
                        quoteVolume = _reader.ReadDouble();
                        openTime = _reader.ReadInt64();
                        closeTime = _reader.ReadInt64();
                        firstId = _reader.ReadInt64();
                        lastId = _reader.ReadInt64();
                        count = _reader.ReadInt32();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // Fields read before the failure, such as the symbol, keep their new
                        // values.
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
