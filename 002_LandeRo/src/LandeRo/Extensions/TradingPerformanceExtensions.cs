/*
 * Tests auto-stop filters against trading performance totals, and registers enabled filters in a
 * shared lookup keyed by TradingPerformanceKey. AddKeys expands an algorithm's filter list into
 * keys built from market type, symbol and algorithm id, and writes defaults and bindings back into
 * the filter objects. IsActiv checks one filter against one data record.
 */
using LandeRo.Types;
using System.Collections.Generic;
using System;
using System.Linq;
using LandeRo.Managers;
using System.Collections.Concurrent;
using LandeRo.Algorithms;
using LandeRo.Network;

namespace LandeRo.Extensions
{
    public static class TradingPerformanceExtensions
    {
        /// <summary>
        /// Holds the enum values sorted by underlying value; a value's index here is the index of
        /// its total in data.totals.
        /// </summary>
        public static List<TradingPerformanceTimeFrame> timeFrameValues = ((TradingPerformanceTimeFrame[])Enum.GetValues(typeof(TradingPerformanceTimeFrame))).ToList();
        /// <summary>
        /// Returns true when the timeframe's total breaks the filter: below checkValue, or outside
        /// checkRange in range mode. An undefined timeframe, or an index past the end of the totals
        /// list, gives false with total 0.
        /// </summary>
        public static bool IsActiv(this TradingPerformanceData data, AutoStopFilterValue filter, out double total)
        {
            total = 0;
            if (!Enum.IsDefined(typeof(TradingPerformanceTimeFrame), filter.timeframe))
                return false;

            var timeFrame = (TradingPerformanceTimeFrame)filter.timeframe;
            for (var i = 0; i < timeFrameValues.Count; i++)
            {
                if (timeFrameValues[i] == timeFrame && i < data.totals.Count)
                {
                    // BASE_LINE uses the difference from the preceding total: with totals[i-1] =
                    // 120 and totals[i] = 100 the total is 20. At index 0 the raw total is used.
                    total = timeFrame == TradingPerformanceTimeFrame.BASE_LINE && i > 0 ? data.totals[i - 1] - data.totals[i] : data.totals[i];
                    if (!filter.checkByRange && total < filter.checkValue || filter.checkByRange && (total < filter.checkRange.min || total > filter.checkRange.max))
                        return true;
                }
            }

            return false;
        }
        public static void AddKeys(this ConcurrentDictionary<TradingPerformanceKey, List<AutoStopFilterValue>> autoStopFilter, AutoStopFilterList filters, long algorithmId, MarketType marketType, List<string> symbols, TradePairManager tradePairsManager)
        {
            void TryAddItem(TradingPerformanceKey key, AutoStopFilterValue item)
            {
                // Appends to the key's existing list or starts a new one, so the same filter
                // object can end up in many lists.
                if (autoStopFilter.ContainsKey(key))
                    autoStopFilter[key].Add(item);
                else autoStopFilter.TryAdd(key, new List<AutoStopFilterValue> { item });
            }

            if (!filters.isEnabled)
                return;

            foreach (var filter in filters.Values)
            {
                if (!filter.isEnabled)
                    continue;

                // The default is written back into the filter, so a zero or negative sleepTime
                // becomes 60 everywhere that filter is shared.
                if (filter.sleepTime <= 0)
                    filter.sleepTime = 60;

                if (filter.filterType == AutoStopFilterType.BINANCE_SYMBOLS)
                {
                    foreach (var symbol in symbols)
                        TryAddItem(TradingPerformanceKey.GetKey((byte)marketType, symbol, 0), filter);
                }
                else if (filter.filterType == AutoStopFilterType.ALGO_SYMBOLS)
                {
                    foreach (var symbol in symbols)
                        TryAddItem(TradingPerformanceKey.GetKey((byte)marketType, symbol, algorithmId), filter);
                }
                else if (filter.filterType == AutoStopFilterType.ALGO_TOTAL)
                    TryAddItem(TradingPerformanceKey.GetKey(0, string.Empty, algorithmId), filter);
                else
                {
                    var customSymbols = filter.symbolList.GetSymbolList();
                    var quotePairs = filter.quoteList.GetSymbolList();
                    // A filter with algorithmId -3 is rebound to the calling algorithm and market,
                    // or to the UNKNOWN market when it has no symbols or quotes. It then no longer
                    // holds -3, so later calls keep that binding.
                    if (filter.algorithmId == -3)
                    {
                        filter.algorithmId = algorithmId;
                        filter.marketType = customSymbols.Count == 0 && quotePairs.Count == 0 ? MarketType.UNKNOWN : marketType;
                    }

                    // With no lists, the key carries the filter's market only when its algorithm
                    // id is 0, otherwise the UNKNOWN market, together with an empty symbol.
                    if (customSymbols.Count == 0 && quotePairs.Count == 0)
                        TryAddItem(TradingPerformanceKey.GetKey((byte)(filter.algorithmId == 0 ? filter.marketType : MarketType.UNKNOWN), string.Empty, filter.algorithmId), filter);
                    else
                    {
                        foreach (var symbol in customSymbols)
                            TryAddItem(TradingPerformanceKey.GetKey((byte)filter.marketType, symbol, filter.algorithmId), filter);

                        foreach (var quote in quotePairs)
                        {
                            var list = tradePairsManager.GetTradePairListByQuoteName(filter.marketType, quote);

                            foreach (var item in list.TradePairs)
                                TryAddItem(TradingPerformanceKey.GetKey((byte)filter.marketType, item.Key, filter.algorithmId), filter);
                        }
                    }
                }
            }
        }
    }
}
