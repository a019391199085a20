/*
 * Defines one auto-stop filter entry: its type, market, symbol and quote lists, target algorithm,
 * a check range or single check value, a time frame and pause behaviour. CompareTo walks the
 * fields in a fixed order and returns the first non-zero result. It yields zero only when every
 * compared field matches.
 */
using System;
using LandeRo.Network;
using LandeRo.Types;

namespace LandeRo.Algorithms
{
    public class AutoStopFilterValue: IComparable, IComparable<AutoStopFilterValue>
    {
        public AutoStopFilterType filterType;
        public bool isEnabled = true;
        public MarketType marketType;
        public string symbolList;
        public long algorithmId;
        /// <summary>
        /// lastAlgoName is not compared in CompareTo, so entries that differ only in this name
        /// compare as equal.
        /// </summary>
        public string lastAlgoName;
        public bool checkByRange;
        /// <summary>
        /// Defaults to the span -100 to 100, and checkValue starts at the lower bound of that span.
        /// </summary>
        public MinMaxValue<double> checkRange = new MinMaxValue<double>(-100, 100);
        public double checkValue = -100;
        public string quoteList;
        public long timeframe = 3600000L;
        public bool pauseAlgo = true;
        public float sleepTime = 300;

        #region IComparable implementation
        public int CompareTo(object obj)
        {
            var other = obj as AutoStopFilterValue;
            return other == null ? 1 : CompareTo(other);
        }

        public int CompareTo(AutoStopFilterValue other)
        {
            // The enabled flag comes first, so disabled entries sort before enabled ones
            // regardless of the other fields.
            var result = isEnabled.CompareTo(other.isEnabled);
            if (result != 0)
                return result;

            result = filterType.CompareTo(other.filterType);
            if (result != 0)
                return result;

            result = marketType.CompareTo(other.marketType);
            if (result != 0)
                return result;

            // string.Compare is culture-sensitive and places null before any non-null string, so a
            // missing symbol list sorts first.
            result = string.Compare(symbolList, other.symbolList);
            if (result != 0)
                return result;

            result = string.Compare(quoteList, other.quoteList);
            if (result != 0)
                return result;

            result = algorithmId.CompareTo(other.algorithmId);
            if (result != 0)
                return result;

            result = checkByRange.CompareTo(other.checkByRange);
            if (result != 0)
                return result;

            // Delegates to MinMaxValue's own CompareTo for the range.
            result = checkRange.CompareTo(other.checkRange);
            if (result != 0)
                return result;

            result = checkValue.CompareTo(other.checkValue);
            if (result != 0)
                return result;

            result = timeframe.CompareTo(other.timeframe);
            if (result != 0)
                return result;

            result = pauseAlgo.CompareTo(other.pauseAlgo);
            if (result != 0)
                return result;

            return sleepTime.CompareTo(other.sleepTime);
        }
        #endregion
    }
}
