/*
 * Carries one trading signal as a fixed-order binary record that Deserialize reads in exactly the
 * order Serialize writes it; both methods catch exceptions, log the message and report failure,
 * Deserialize with false and Serialize with null.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class SignalData : NetworkData
    {
        public string channelId;
        public ExchangeType exchangeType;
        public MarketType marketType;
        public OrderSideType orderSide;
        public string symbol;
        /// <summary>
        /// A decimal is written and read as 16 bytes by BinaryWriter and BinaryReader.
        /// </summary>
        public decimal price;
        public bool useTakeProfit;
        public bool useStopLoss;
        public float takeProfitPercentage;
        public float stopLossPersentage;
        public int date;

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        channelId = _reader.ReadString();
                        exchangeType = (ExchangeType)_reader.ReadByte();
                        marketType = (MarketType)_reader.ReadByte();
                        // The order side is two bytes on the wire, read with ReadInt16 to match
                        // the short cast in Serialize.
                        orderSide = (OrderSideType)_reader.ReadInt16();
                        symbol = _reader.ReadString();
                        price = _reader.ReadDecimal();
                        // On the wire each flag is followed directly by its percentage:
                        // take-profit flag, take-profit value, stop-loss flag, stop-loss value.
                        // This differs from the order in which the fields are declared.
                        useTakeProfit = _reader.ReadBoolean();
                        takeProfitPercentage = _reader.ReadSingle();
                        useStopLoss = _reader.ReadBoolean();
                        stopLossPersentage = _reader.ReadSingle();
                        date = _reader.ReadInt32();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // Fields read before the failure keep their new values.
                        return false;
                    }
                }
            }
            return true;
        }

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        // Null strings are written as empty strings and therefore come back as
                        // empty rather than null.
                        _writer.Write(channelId ?? string.Empty);
                        _writer.Write((byte)exchangeType);
                        _writer.Write((byte)marketType);
                        _writer.Write((short)orderSide);
                        _writer.Write(symbol ?? string.Empty);
                        _writer.Write(price);
                        _writer.Write(useTakeProfit);
                        _writer.Write(takeProfitPercentage);
                        _writer.Write(useStopLoss);
                        _writer.Write(stopLossPersentage);
                        _writer.Write(date);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                // ToArray is valid even though disposing the writer has closed the stream.
                return _out.ToArray();
            }
        }
    }
}
