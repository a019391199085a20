/*
 * Names an exchange and a market as a two-byte record, one byte each, written and read in that
 * order.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class TickerSourceRequestData : NetworkData
    {
        // vars
        public ExchangeType exchangeType;
        public MarketType marketType; // market type
        private const int _dataLength = 1;

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write((byte)exchangeType);
                        // The market byte must follow the exchange byte, because that is the order
                        // Deserialize reads them in.
                        _writer.Write((byte) marketType);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // Null, rather than a partial array, tells the caller the write failed.
                        return null;
                    }
                }
                return _out.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // A one-byte input passes this check, but the second ReadByte then hits the end of the
            // stream. That exception is caught and the call returns false, with exchangeType
            // already updated.
            if (data.Length < _dataLength) return false;
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        exchangeType = (ExchangeType)_reader.ReadByte();
                        marketType = (MarketType) _reader.ReadByte();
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
    }
}
