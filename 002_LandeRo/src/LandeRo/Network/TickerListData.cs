/*
 * Bundles 24-hour ticker updates for one market, keyed by symbol. Serialize writes a flag, the
 * market byte and an entry count, then each TickerUpdateData's own compact serialization behind a
 * four-byte length. Deserialize reverses this by handing each length-delimited slice to
 * TickerUpdateData.Deserialize and keying the result by the symbol it reads. ToString gives a
 * short preview for logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class TickerListData : NetworkData
    {
        public bool isInitial;
        public MarketType marketType; // market type

        // tickers 24hr list
        public Dictionary<string, TickerUpdateData> tickers;

        // for deserialize
        public TickerListData(MarketType mType)
        {
            marketType = mType;
            // The dictionary is created here so that AddTicker, Serialize and ToString work on a
            // new instance; Deserialize replaces both values.
            tickers = new Dictionary<string, TickerUpdateData>();
        }

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write(isInitial);
                        _writer.Write((byte)marketType);
                        _writer.Write(tickers.Count);
                        foreach (var _ticker in tickers)
                        {
                            // If an entry's Serialize returns null, reading Length throws; the
                            // catch logs it and the bytes written so far are still returned.
                            byte[] _byte = _ticker.Value.Serialize();
                            _writer.Write(_byte.Length);
                            _writer.Write(_byte);
                        }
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
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        isInitial = _reader.ReadBoolean();
                        marketType = (MarketType)_reader.ReadByte();
                        int _count = _reader.ReadInt32();
                        // Capacity is capped at the remaining bytes divided by four, since every
                        // entry needs at least its four-byte length prefix.
                        tickers = new Dictionary<string, TickerUpdateData>((int)Math.Min(_count, (_in.Length - _in.Position) / sizeof(int)));
                        for (var i = 0; i < _count; i++)
                        {
                            TickerUpdateData _data = new TickerUpdateData();
                            int _len = _reader.ReadInt32();
                            // The nested result is not checked, so an entry that fails to parse is
                            // still added with whatever fields it holds. Either way, the length
                            // prefix keeps the reader aligned for the next entry.
                            _data.Deserialize(_reader.ReadBytes(_len));
                            // A repeated symbol makes Dictionary.Add throw, which ends the read
                            // with false.
                            tickers.Add(_data.symbol, _data);
                        }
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

        public void AddTicker(TickerUpdateData tickerUpdate)
        {
            // Throws if the symbol is already present or is null, as Dictionary.Add does.
            tickers.Add(tickerUpdate.symbol, tickerUpdate);
        }

        public override string ToString()
        {
            int _count = tickers.Count;
            StringBuilder _sb = new StringBuilder();
            _sb.Append("{tickers(").Append(_count).Append(')');
            if (_count > 0)
            {
                _sb.Append(": [");
                int i = 0;
                foreach ((string key, TickerUpdateData value) in tickers)
                {
                    string _sym = key;
                    TickerUpdateData _update = value;
                    if (i > 0) _sb.Append(", ");
                    _sb.Append(_sym).Append(": ").Append(_update.lastPrice);
                    // Output stops after two entries when there are more. Five tickers print as
                    // {tickers(5): [A: 1, B: 2, ...]}, while exactly two tickers print both with
                    // no ellipsis.
                    if (++i == 2 && _count > 2)
                    {
                        _sb.Append(", ...");
                        break;
                    }
                }
                _sb.Append(']');
            }
            _sb.Append('}');
            return _sb.ToString();
        }
    }
}
