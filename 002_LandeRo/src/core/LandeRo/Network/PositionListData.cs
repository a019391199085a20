/*
 * Holds the position table for one market, keyed by symbol and then by side, and turns it into
 * bytes and back. SetPosition, the copy constructor and Deserialize each pass every PositionData
 * through SetOpenPositions, so the private list of open symbol-and-side keys follows the table and
 * OpenPositionsCount reflects it. Serialize and Deserialize share one layout: the market byte, the
 * symbol count, and for each symbol a record count followed by length-prefixed PositionData
 * records. ToString prints only the entries that are open.
 */
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace LandeRo.Network
{
    public class PositionListData : NetworkData
    {
        // 1- symbol ; 2- positionSide
        public ConcurrentDictionary<string, ConcurrentDictionary<PositionSide, PositionData>> positions;
        /// <summary>
        /// Written as a single byte by Serialize, so its values must fit in 0–255.
        /// </summary>
        public MarketType marketType;

        /// <summary>
        /// Each key is the symbol followed by the side name. For example, symbol "ETHUSDT" with
        /// side BOTH gives "ETHUSDTBOTH". A key is added when a position arrives as open and
        /// removed when it later arrives as not open.
        /// </summary>
        private List<string> _openPositions = new List<string>();
        public int OpenPositionsCount
     => _openPositions.Count;

        public PositionListData(MarketType marketType)
        {
            this.marketType = marketType;

            positions = new ConcurrentDictionary<string, ConcurrentDictionary<PositionSide, PositionData>>();
        }

        /// <summary>
        /// Copies each entry through the PositionData copy constructor, so the clone holds new
        /// objects. It rebuilds the open-key list from those copies rather than copying the
        /// source's list.
        /// </summary>
        public PositionListData(PositionListData listToClone)
        {
            positions = new ConcurrentDictionary<string, ConcurrentDictionary<PositionSide, PositionData>>();

            foreach((string symbol,  var posList) in listToClone.positions)
            {
                ConcurrentDictionary<PositionSide, PositionData> retPosList = new ConcurrentDictionary<PositionSide, PositionData>();
                foreach((PositionSide side, var pos) in posList)
                {
                    PositionData pd = new PositionData(pos);
                    retPosList.TryAdd(side, pd);
                    SetOpenPositions(pd.symbol, pd, out _);
                }
                positions.TryAdd(symbol, retPosList);
            }

            marketType = listToClone.marketType;
        }

        public void SetPosition(string symbol, PositionData data)
        {
            // GetOrAdd creates the inner side dictionary the first time a symbol is seen. The
            // indexer then replaces any entry already stored for that side.
            positions.GetOrAdd(symbol, _ => new ConcurrentDictionary<PositionSide, PositionData>())[data.positionSide] = data;
            SetOpenPositions(symbol, data, out _);
        }

        /// <summary>
        /// Returns true only when the open list changes: OPEN when a newly open key is added,
        /// CLOSED when a tracked key is no longer open. An already tracked open position, or a
        /// closed one that was never tracked, leaves the status UNKNOWN and returns false. Any
        /// exception is logged and also returns false.
        /// </summary>
        public bool SetOpenPositions(string symbol, PositionData data, out PositionStatus positionStatus)
        {
            positionStatus = PositionStatus.UNKNOWN;
            try
            {
                var position = symbol + data.positionSide.ToString();
                if (data.IsOpen)
                {
                    if (!_openPositions.Contains(position))
                    {
                        _openPositions.Add(position);

                        positionStatus = PositionStatus.OPEN;
                        return true;
                    }
                }
                else if (_openPositions.Contains(position))
                {
                    _openPositions.Remove(position);
                    positionStatus = PositionStatus.CLOSED;
                    return true;
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"{e}");
            }
            return false;
        }

        /// <summary>
        /// The side defaults to BOTH. A missing symbol or side is logged as an error and returns
        /// null, so callers must check the result.
        /// </summary>
        public PositionData GetPosition(string symbol, PositionSide positionSide = PositionSide.BOTH)
        {
            if (positions.ContainsKey(symbol) && positions[symbol].ContainsKey(positionSide))
            {
                return positions[symbol][positionSide];
            }

            LandeRoUtils.MTLog(MTLogLevel.ERROR, $"{symbol} or {positionSide} does not exist in the dictionary");
            return null;
        }

        /// <summary>
        /// Symbol keys are not written. Each record carries its own symbol, which Deserialize uses
        /// to rebuild the grouping.
        /// </summary>
        public override byte[] Serialize()
        {
            using MemoryStream m = new MemoryStream();
            using BinaryWriter writer = new BinaryWriter(m);
            try
            {
                writer.Write((byte)marketType);
                // Counts are 32-bit, but each record length is written as a 16-bit value, so a
                // serialized PositionData must stay within 32767 bytes.
                writer.Write(positions.Count);
                foreach ((string symbol, var posList) in positions)
                {
                    writer.Write(posList.Count);
                    foreach ((PositionSide side, var pos) in posList)
                    {
                        byte[] retPos = pos.Serialize();
                        writer.Write((short)retPos.Length);
                        writer.Write(retPos);
                    }
                }

                writer.Flush();
            }
            catch (Exception e)
            {
                // On an exception the error is logged and the bytes written up to that point are
                // still returned.
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
            }

            return m.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using MemoryStream m = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(m);

            // The table and open list are reset before reading. If reading fails, only the records
            // read before the exception remain.
            positions = new ConcurrentDictionary<string, ConcurrentDictionary<PositionSide, PositionData>>();
            _openPositions.Clear();

            try
            {
                marketType = (MarketType)reader.ReadByte();
                int listCount = reader.ReadInt32();
                for (int i = 0; i < listCount; i++)
                {
                    int recCount = reader.ReadInt32();
                    for (int j = 0; j < recCount; ++j)
                    {
                        Int16 dataLength = reader.ReadInt16();
                        byte[] recData = reader.ReadBytes(dataLength);
                        PositionData pd = new PositionData();
                        pd.Deserialize(recData);

                        if (!positions.ContainsKey(pd.symbol))
                        {
                            positions.TryAdd(pd.symbol, new ConcurrentDictionary<PositionSide, PositionData>());
                        }
                        // A later record with the same symbol and side replaces an earlier one.
                        positions[pd.symbol][pd.positionSide] = pd;
                        SetOpenPositions(pd.symbol, pd, out _);
                    }
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists open positions only and skips a symbol with none open. A table with nothing open
        /// prints "{}".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('{');
            int symbolsCount = 0;

            foreach ((string symbol, var symbolPositions) in positions)
            {
                if (symbolPositions.Any(e => e.Value.IsOpen))
                {
                    if (symbolsCount > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append('\'').Append(symbol).Append("': [");
                    int posCount = 0;
                    foreach ((_, PositionData position) in symbolPositions)
                    {
                        if (position.IsOpen)
                        {
                            if (posCount > 0)
                            {
                                sb.Append(", ");
                            }
                            // Leverage is shown as " x N" only when it is not 1. For example,
                            // amount 0.5 at leverage 10 prints "0.5 x 10", while at leverage 1 it
                            // prints just "0.5".
                            sb.Append($"{{{position.positionStatus} {position.symbol} {position.positionAmount}{(position.leverage != 1 ? $" x {position.leverage}" : "")}, side: {position.positionSide}, PnL: {position.unrealizedPNL}}}");
                            ++posCount;
                        }
                    }
                    sb.Append(']');
                    ++symbolsCount;
                }
                
            }
            sb.Append('}');
            return sb.ToString();
        }
    }
}
