/*
 * Holds a market, a symbol and a list of 24-hour price updates. The layout is a one-byte market,
 * the length-prefixed symbol and a four-byte count, followed by each update's own serialized bytes
 * behind a two-byte length; Deserialize parses each slice with
 * TickerPrice24UpdateData.Deserialize. Both methods log any exception; Serialize then returns the
 * bytes written so far and Deserialize returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class TickerPrice24ListData : NetworkData
    {
        // vars
        public MarketType marketType; // market type
        public string symbol;
        public List<TickerPrice24UpdateData> tickerPriceList;// tickers 24hr list

        public TickerPrice24ListData()
        {
            tickerPriceList = new List<TickerPrice24UpdateData>();
        }

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write((byte) marketType);
                        _writer.Write(symbol ?? "");
                        _writer.Write(tickerPriceList.Count);
                        for (int i = 0; i < tickerPriceList.Count; i++)
                        {
                            byte[] _byte = tickerPriceList[i].Serialize();
                            // The length is cast to short, so each serialized entry must stay
                            // under 32,768 bytes. An entry is 125 bytes with an empty symbol, plus
                            // the symbol's bytes.
                            _writer.Write((short)_byte.Length);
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
                        marketType = (MarketType) _reader.ReadByte();
                        symbol = _reader.ReadString();
                        int _count = _reader.ReadInt32();
                        // Each entry needs at least its two-byte length prefix, so the capacity is
                        // capped at the remaining bytes divided by two.
                        tickerPriceList = new List<TickerPrice24UpdateData>((int)Math.Min(_count, (_in.Length - _in.Position) / sizeof(short)));
                        for (var i = 0; i < _count; i++)
                        {
                            TickerPrice24UpdateData _data = new TickerPrice24UpdateData();
                            short _len = _reader.ReadInt16();
                            // The nested Deserialize result is ignored, so an entry shorter than
                            // 125 bytes is still added, with its fields left at their defaults.
                            _data.Deserialize(_reader.ReadBytes(_len));
                            tickerPriceList.Add(_data);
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

        public void AddTickerPriceUpdate(TickerPrice24UpdateData tickerPriceUpdate)
        {
            tickerPriceList.Add(tickerPriceUpdate);
        }
    }
}
