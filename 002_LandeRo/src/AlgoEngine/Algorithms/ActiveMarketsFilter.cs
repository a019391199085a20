/*
 * Holds settings that cap and order the set of active markets: an enable flag, a market limit, a
 * count of leading entries to skip, a sort interval and a list of per-marker sort criteria. Both
 * classes define a field-by-field ordering, so two filters compare equal only when every compared
 * field matches and CollectionComparer finds their entry lists equal.
 */
using System;
using System.Collections.Generic;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class ActiveMarketsFilter: IComparable, IComparable<ActiveMarketsFilter>
    {
        public bool isEnabled;
        public int maxActiveMarkets     = 20;
        public int ignoreFirst;
        public float sortingFreaquency  = 3;
        public readonly List<ActiveMarketsFilterValue> Values = new List<ActiveMarketsFilterValue>();

        public int Count => Values.Count;
        /// <summary>
        /// Clamps to at least 1, so a stored 0.5 or a negative value reads as 1. The comparison
        /// below still uses the raw field, so 0 and 1 compare as different.
        /// </summary>
        public float SortingFrequency => Math.Max(sortingFreaquency, 1);
        /// <summary>
        /// When the filter is off, nothing is skipped. When it is on, a negative ignoreFirst such
        /// as -3 becomes 0.
        /// </summary>
        public int StartIndex => isEnabled ? Math.Max(ignoreFirst, 0) : 0;

        public ActiveMarketsFilterValue this[int index] => Values[index];
        public void Add(ActiveMarketsFilterValue item)
        {
            Values.Add(item);
        }
        public void Remove(ActiveMarketsFilterValue item)
        {
            Values.Remove(item);
        }


        public static ActiveMarketsFilter FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ActiveMarketsFilter>(json);
        }
        #region IComparable implementation
        public int CompareTo(object obj)
        {
            var other = obj as ActiveMarketsFilter;
            // Null, or any object that is not an ActiveMarketsFilter, sorts before this instance.
            return other == null ? 1 : CompareTo(other);
        }
        public int CompareTo(ActiveMarketsFilter other)
        {
            // bool ordering puts false before true, so a disabled filter sorts first. The other
            // fields break ties in the order shown, and the entry lists are compared last.
            var result = isEnabled.CompareTo(other.isEnabled);
            if (result!= 0) return result;

            result = maxActiveMarkets.CompareTo(other.maxActiveMarkets);
            if (result!= 0) return result;

            result = ignoreFirst.CompareTo(other.ignoreFirst);
            if (result != 0) return result;

            result = sortingFreaquency.CompareTo(other.sortingFreaquency);
            return result != 0 ? result : CollectionComparer.CompareLists(Values, other.Values);
        }
        #endregion
    }
    public class ActiveMarketsFilterValue: IComparable, IComparable<ActiveMarketsFilterValue>
    {
        public bool isEnabled;
        public MarkerType markerType            = MarkerType.DELTA_1MIN;
        public SortType sortType                = SortType.ASCENDING;

        #region IComparable implementation
        public int CompareTo(object obj)
        {
            var other = obj as ActiveMarketsFilterValue;
            return other == null ? 1 : CompareTo(other);
        }
        public int CompareTo(ActiveMarketsFilterValue other)
        {
            var result = isEnabled.CompareTo(other.isEnabled);
            if (result != 0)
                return result;

            result = markerType.CompareTo(other.markerType);
            return result != 0 ? result : sortType.CompareTo(other.sortType);
        }
        #endregion
    }
}
