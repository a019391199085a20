/*
 * Holds one symbol's ticker snapshot and offers two wire encodings that must be used in pairs.
 * Serialize and Deserialize use a compact form, in which eventTime goes through the Write7BEInt64
 * and Read7BEInt64 extensions and each price or volume is narrowed to a four-byte float.
 * SerializeStrict and DeserializeStrict keep eventTime as a plain long and every value as a
 * double. Both forms start with the length-prefixed symbol and list the fields in the same order,
 * but bytes from one cannot be read by the other. TickerListData carries entries in the compact
 * form.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class TickerUpdateData : NetworkData
    {
        // symbol data
        public string symbol;
        public long eventTime;
        public double priceChange;
        public double priceChangePercent;
        public double weightedAvgPrice;
        public double lastPrice;
        public double lastQty;
        public double openPrice;
        public double highPrice;
        public double lowPrice;
        public double tradedBaseAsset;
        public double tradedQuoteAsset;
        public double tradesCount;
        public long lastTradeId;

        /// <summary>
        /// Evaluates to 90 bytes and is the minimum length DeserializeStrict accepts.
        /// </summary>
        public const int dataLength = 11 * 8 + 2; // без учета имени символа

        public TickerUpdateData()
        {
            // Serialize and SerializeStrict write symbol without a null fallback, so this default
            // keeps a new instance serializable. Assigning null later makes Write throw, which is
            // logged and yields null.
            symbol = "";
        }

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write(symbol);
                        _writer.Write7BEInt64(eventTime);
                        // The cast to float keeps about seven significant digits, so values change
                        // across a round trip: 123456.789 comes back as 123456.7890625. Doubles
                        // beyond the float range become infinity.
                        _writer.Write((float)priceChange);
                        _writer.Write((float)priceChangePercent);
                        _writer.Write((float)weightedAvgPrice);
                        _writer.Write((float)lastPrice);
                        _writer.Write((float)lastQty);
                        _writer.Write((float)openPrice);
                        _writer.Write((float)highPrice);
                        _writer.Write((float)lowPrice);
                        _writer.Write((float)tradedBaseAsset);
                        _writer.Write((float)tradedQuoteAsset);
                        // tradesCount is a double and goes through the same float cast, so counts
                        // above 16,777,216 may lose their last digits.
                        _writer.Write((float)tradesCount);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                return _out.ToArray();
            }
        }

        public byte[] SerializeStrict()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        // Uses the same field order as Serialize, but eventTime takes a full eight
                        // bytes and each value keeps double precision, 96 bytes after the symbol.
                        _writer.Write(symbol);
                        _writer.Write(eventTime);
                        _writer.Write(priceChange);
                        _writer.Write(priceChangePercent);
                        _writer.Write(weightedAvgPrice);
                        _writer.Write(lastPrice);
                        _writer.Write(lastQty);
                        _writer.Write(openPrice);
                        _writer.Write(highPrice);
                        _writer.Write(lowPrice);
                        _writer.Write(tradedBaseAsset);
                        _writer.Write(tradedQuoteAsset);
                        _writer.Write(tradesCount);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                return _out.ToArray();
            }
        }

        // минимум 46 байт
        public override bool Deserialize(byte[] data)
        {
            // The eleven four-byte floats alone take 44 of the 46 bytes; shorter input is rejected
            // before any field changes.
            if (data.Length < 46) return false;
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        symbol = _reader.ReadString();
                        eventTime = _reader.Read7BEInt64();
                        // Each value is read as a four-byte float and widened back to double; the
                        // precision lost in Serialize is not recovered.
                        priceChange = _reader.ReadSingle();
                        priceChangePercent = _reader.ReadSingle();
                        weightedAvgPrice = _reader.ReadSingle();
                        lastPrice = _reader.ReadSingle();
                        lastQty = _reader.ReadSingle();
                        openPrice = _reader.ReadSingle();
                        highPrice = _reader.ReadSingle();
                        lowPrice = _reader.ReadSingle();
                        tradedBaseAsset = _reader.ReadSingle();
                        tradedQuoteAsset = _reader.ReadSingle();
                        tradesCount = _reader.ReadSingle();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return false;
                    }
                }
            }
            return true;
        }

        // как минимум 88 байт нужно, для double
        public bool DeserializeStrict(byte[] data)
        {
            // Input shorter than 90 bytes fails here. Longer input whose symbol leaves too few
            // bytes for the 96 bytes of numbers fails inside the try when a read passes the end.
            if (data.Length < dataLength) return false; // 11 * 8 + 2
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        symbol = _reader.ReadString();
                        eventTime = _reader.ReadInt64();
                        priceChange = _reader.ReadDouble();
                        priceChangePercent = _reader.ReadDouble();
                        weightedAvgPrice = _reader.ReadDouble();
                        lastPrice = _reader.ReadDouble();
                        lastQty = _reader.ReadDouble();
                        openPrice = _reader.ReadDouble();
                        highPrice = _reader.ReadDouble();
                        lowPrice = _reader.ReadDouble();
                        tradedBaseAsset = _reader.ReadDouble();
                        tradedQuoteAsset = _reader.ReadDouble();
                        tradesCount = _reader.ReadDouble();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // As in Deserialize, fields read before the failure keep their new values.
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
