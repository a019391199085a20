/*
 * Groups auto-stop filter entries under one enable flag, with list-style access, JSON loading and
 * an ordering that compares the flag first and then the entries through CollectionComparer.
 */
using System;
using System.Collections.Generic;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class AutoStopFilterList: IComparable, IComparable<AutoStopFilterList>
    {
        public bool isEnabled;
        public List<AutoStopFilterValue> Values = new List<AutoStopFilterValue>();

        public int Count => Values.Count;

        public AutoStopFilterValue this[int index] => Values[index];

        public void Add(AutoStopFilterValue item)
        {
            Values.Add(item);
        }

        public void Remove(AutoStopFilterValue item)
        {
            Values.Remove(item);
        }

        public static AutoStopFilterList FromJson(string json)
        {
            return JsonConvert.DeserializeObject<AutoStopFilterList>(json);
        }

        #region IComparable implementation
        public int CompareTo(object obj)
        {
            var other = obj as AutoStopFilterList;
            // Null, or an object of another type, sorts before this list.
            return other == null ? 1 : CompareTo(other);
        }
        public int CompareTo(AutoStopFilterList other)
        {
            var result = isEnabled.CompareTo(other.isEnabled);
            // A disabled list sorts before an enabled one because false orders before true; equal
            // flags fall through to the entry comparison.
            return result != 0 ? result : CollectionComparer.CompareLists(Values, other.Values);
        }
        #endregion
    }
}
