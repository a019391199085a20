/*
 * Carries a report request as one flat binary record. Serialize writes every field in a fixed
 * order and width with a BinaryWriter, and Deserialize reads them back in exactly the same order
 * and widths, so any change to one method must be mirrored in the other. Null lists and strings
 * are written as a zero count or an empty string, so after a round trip they come back as empty
 * lists and empty strings rather than null. Both methods catch any exception and log its message;
 * Serialize then returns null and Deserialize returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class ReportRequestData : NetworkData
    {
        // Action type
        public enum ActionType : byte
        {
            UNKNOWN = 0,
            CLEAR_DB = 1,
            REPORT_FILTER_TOTALS = 2,
            LAST_DEAL_TOTALS = 3,
        }

        // Common filter params
        public ExchangeType exchangeType;
        public List<MarketType> marketTypes;
        public int timeframe;
        public long unixTimeFrom;
        public long unixTimeTo;
        public bool notSymbols;
        public string symbolsFilter;
        public bool notAlgoNames;
        public string algoNamesFilter;

        // Algo filter params
        public List<ReportClosedByType> closedBy;
        public List<OrderSideType> orderSideTypes;
        public List<string> signaturesFilter;
        public TradeModeType tradeModeType;

        // Report filter params
        public ReportOpenedByType openedBy;

        // Delete filter params
        public bool includeDeleted;
        /// <summary>
        /// Ids use a four-byte count, unlike the one-byte counts of the other lists, so this list
        /// can hold more than 255 entries.
        /// </summary>
        public List<long> toDelete;

        // Action type
        public ActionType actionType;
        public long lastRequestTime;

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write((byte)exchangeType);
                        if (marketTypes == null)
                        {
                            _writer.Write((byte)0);
                        }
                        else
                        {
                            // The count is a single byte, so the list must hold at most 255
                            // entries: 300 entries would be written as a count of 44 while all 300
                            // values still follow, and the reader would take the extra values as
                            // the next fields.
                            _writer.Write((byte)marketTypes.Count);
                            for (int i = 0; i < marketTypes.Count; i++)
                            {
                                _writer.Write((byte)marketTypes[i]);
                            }
                        }
                        _writer.Write(timeframe);
                        _writer.Write(unixTimeFrom);
                        _writer.Write(unixTimeTo);
                        _writer.Write(notSymbols);
                        // BinaryWriter prefixes each string with its UTF-8 byte length in 7-bit
                        // encoded form, so the empty-string fallback writes a single zero byte.
                        _writer.Write(symbolsFilter ?? string.Empty);
                        _writer.Write(notAlgoNames);
                        _writer.Write(algoNamesFilter ?? string.Empty);
                        if (closedBy == null)
                        {
                            _writer.Write((byte)0);
                        }
                        else
                        {
                            _writer.Write((byte)closedBy.Count);
                            foreach (ReportClosedByType _type in closedBy)
                            {
                                _writer.Write((byte)_type);
                            }
                        }
                        if (orderSideTypes == null)
                        {
                            _writer.Write((byte)0);
                        }
                        else
                        {
                            _writer.Write((byte)orderSideTypes.Count);
                            foreach (OrderSideType _type in orderSideTypes)
                            {
                                // OrderSideType values go out as two-byte shorts, unlike the
                                // one-byte enums around them, and Deserialize reads them with
                                // ReadInt16 to match.
                                _writer.Write((short)_type);
                            }
                        }
                        if (signaturesFilter == null)
                        {
                            _writer.Write((byte)0);
                        }
                        else
                        {
                            _writer.Write((byte)signaturesFilter.Count);
                            foreach (string _signature in signaturesFilter)
                            {
                                // A null entry inside the list is written as an empty string, so
                                // the entry count still matches the number of strings that follow.
                                _writer.Write(_signature ?? string.Empty);
                            }
                        }
                        _writer.Write((byte)tradeModeType);
                        _writer.Write((byte)openedBy);
                        _writer.Write(includeDeleted);
                        _writer.Write((byte)actionType);
                        if (toDelete == null)
                        {
                            // The cast keeps this a four-byte zero, matching the four-byte count
                            // written for a non-null list.
                            _writer.Write((int)0);
                        }
                        else
                        {
                            _writer.Write(toDelete.Count);
                            for (var i = 0; i < toDelete.Count; i++)
                            {
                                _writer.Write(toDelete[i]);
                            }
                        }
                        _writer.Write(lastRequestTime);
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                // ToArray runs after disposing the writer has closed the stream, and MemoryStream
                // still returns its contents once closed.
                return _out.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // A null data array makes the MemoryStream constructor throw before the try block, so
            // that exception reaches the caller instead of producing false.
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        exchangeType = (ExchangeType)_reader.ReadByte();
                        // Each list count comes from one byte, so it ranges from 0 to 255, and
                        // each list is recreated so that no entries from a previous call survive.
                        int _count = _reader.ReadByte();
                        marketTypes = new List<MarketType>();
                        for (int i = 0; i < _count; i++)
                        {
                            MarketType _market = (MarketType)_reader.ReadByte();
                            marketTypes.Add(_market);
                        }
                        timeframe = _reader.ReadInt32();
                        unixTimeFrom = _reader.ReadInt64();
                        unixTimeTo = _reader.ReadInt64();
                        notSymbols = _reader.ReadBoolean();
                        symbolsFilter = _reader.ReadString();
                        notAlgoNames = _reader.ReadBoolean();
                        algoNamesFilter = _reader.ReadString();
                        _count = _reader.ReadByte();
                        closedBy = new List<ReportClosedByType>();
                        for (int i = 0; i < _count; i++)
                        {
                            closedBy.Add((ReportClosedByType)_reader.ReadByte());
                        }
                        _count = _reader.ReadByte();
                        orderSideTypes = new List<OrderSideType>();
                        for (int i = 0; i < _count; i++)
                        {
                            orderSideTypes.Add((OrderSideType)_reader.ReadInt16());
                        }
                        _count = _reader.ReadByte();
                        signaturesFilter = new List<string>();
                        for (int i = 0; i < _count; i++)
                        {
                            signaturesFilter.Add(_reader.ReadString());
                        }
                        tradeModeType = (TradeModeType)_reader.ReadByte();
                        openedBy = (ReportOpenedByType)_reader.ReadByte();
                        includeDeleted = _reader.ReadBoolean();
                        actionType = (ActionType)_reader.ReadByte();
                        // A zero or negative count leaves toDelete untouched, so it keeps whatever
                        // it held before this call, possibly null.
                        _count = _reader.ReadInt32();
                        if (_count > 0)
                        {
                            // The initial capacity is clamped to the number of eight-byte ids the
                            // remaining bytes can hold. For example, a count of 1,000,000 with 80
                            // bytes left reserves room for 10. The loop still runs the full count,
                            // and a ReadInt64 past the end throws, which is caught below.
                            toDelete = new List<long>((int)Math.Min(_count, (_in.Length - _in.Position) / sizeof(long)));
                            for (var i = 0; i < _count; i++)
                            {
                                long _id = _reader.ReadInt64();
                                toDelete.Add(_id);
                            }
                        }
                        lastRequestTime = _reader.ReadInt64();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // Fields already read keep their new values when a later read fails, so
                        // the object is left partly updated.
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
