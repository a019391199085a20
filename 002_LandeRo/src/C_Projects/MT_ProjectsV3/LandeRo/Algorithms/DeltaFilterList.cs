/*
 * Delta filter settings: list-level enabled and coin-based flags over an ordered list of
 * per-symbol entries, each with a market type, a time frame and a float min/max range. The list
 * compares its flags first and then hands the entries to the shared list comparer. Each entry
 * compares its own fields in a fixed order, ending with the range.
 */
using System;
using System.Collections.Generic;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class DeltaFilterList : IComparable, IComparable<DeltaFilterList>
    {
        public bool isEnabled;
        public bool isCoinBased;
        public readonly List<DeltaFilterValue> Values = new List<DeltaFilterValue>();

        /// <summary>
        /// Indexes straight into Values, so an index outside 0..Count-1 throws just as List does.
        /// </summary>
        public DeltaFilterValue this[int index] => Values[index];
        public DeltaFilterList(bool isCoinBased = false)
        {
            this.isCoinBased = isCoinBased;
        }

        public void Add(DeltaFilterValue item)
        {
            Values.Add(item);
        }
        /// <summary>
        /// Removes only the first matching entry; an item that is not present is ignored.
        /// </summary>
        public void Remove(DeltaFilterValue item)
        {
            Values.Remove(item);
        }

        public static DeltaFilterList FromJson(string json)
        {
            return JsonConvert.DeserializeObject<DeltaFilterList>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as DeltaFilterList;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(DeltaFilterList other)
        {
            var v = this.isEnabled.CompareTo(other.isEnabled); if (v != 0) return v;
            v = this.isCoinBased.CompareTo(other.isCoinBased); if (v != 0) return v;

            return LandeRo.Utils.CollectionComparer.CompareLists(this.Values, other.Values);
        }
    }

    public class DeltaFilterValue : IComparable, IComparable<DeltaFilterValue>
    {
        public bool isEnabled;
        public string symbol = string.Empty;
        public LandeRo.Types.MarketType marketType;
        public int timeFrame = 60;
        public MinMaxValue<float> range = new MinMaxValue<float>(0.0f, 0.0f);
        public bool isDeltaRelative;
        public bool cancelIfOutOfRange;

        public int CompareTo(object obj)
        {
            var value = obj as DeltaFilterValue;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        /// <summary>
        /// Sort order: enabled flag (false first), market type, symbol, time frame, the two flags,
        /// then range min and max. Symbol uses culture-aware String.Compare, under which null sorts
        /// before any string.
        /// </summary>
        public int CompareTo(DeltaFilterValue other)
        {
            var v = this.isEnabled.CompareTo(other.isEnabled); if (v != 0) return v;
            v = this.marketType.CompareTo(other.marketType); if (v != 0) return v;
            v = String.Compare(this.symbol, other.symbol); if (v != 0) return v;
            v = this.timeFrame.CompareTo(other.timeFrame); if (v != 0) return v;
            v = this.isDeltaRelative.CompareTo(other.isDeltaRelative); if (v != 0) return v;
            v = this.cancelIfOutOfRange.CompareTo(other.cancelIfOutOfRange); if (v != 0) return v;
            return this.range.CompareTo(other.range);
        }
    }
}
