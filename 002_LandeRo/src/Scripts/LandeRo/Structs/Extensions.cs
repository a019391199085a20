/*
 * Sorts expiring filter entries by ToTimeStamp, in ascending order, into new lists. It handles a
 * flat list, a dictionary, and a dictionary of dictionaries. The nested overload runs the
 * dictionary overload on each inner dictionary, then orders the outer groups by their earliest
 * entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LandeRo.Network;
using LandeRo.Types;
using Newtonsoft.Json;

namespace LandeRo.Structs
{
    public static class FilterInfoExtensions
    {
        public static List<T> SortByExpirationTime<T>(this List<T> filters) where T : FilterTimeStamp
        {
            // The list is copied first, so the caller's list keeps its order. List.Sort is not
            // stable, so entries with equal timestamps may come out in any order.
            List<T> sorted = new List<T>(filters);
            
            sorted.Sort((x, y) => x.ToTimeStamp.CompareTo(y.ToTimeStamp));
            
            return sorted;
        }

        public static List<KeyValuePair<T1, T2>> SortByExpirationTime<T1, T2>(this ConcurrentDictionary<T1, T2> dictionary) where T2 : FilterTimeStamp
        {
            List<KeyValuePair<T1, T2>> sorted = new List<KeyValuePair<T1, T2>>(dictionary);
            
            sorted.Sort((x, y) => x.Value.ToTimeStamp.CompareTo(y.Value.ToTimeStamp));
            
            return sorted;
        }

        public static List<KeyValuePair<T1, List<KeyValuePair<T2, T3>>>> SortByExpirationTime<T1, T2, T3>(
            this ConcurrentDictionary<T1, ConcurrentDictionary<T2, T3>> dictionary) where T3 : FilterTimeStamp
        {
            List<KeyValuePair<T1, List<KeyValuePair<T2, T3>>>> sorted =
                new List<KeyValuePair<T1, List<KeyValuePair<T2, T3>>>>(dictionary.Count);

            foreach (var keyValue in dictionary)
            {
                // Each inner list is sorted before the outer sort, because the outer comparer
                // treats index 0 as the earliest entry of a group.
                var s = SortByExpirationTime(keyValue.Value);
                sorted.Add(new KeyValuePair<T1, List<KeyValuePair<T2, T3>>>(keyValue.Key, s));
            }

            sorted.Sort((x, y) =>
            {
                // Empty groups sort before non-empty ones. When x is empty and y is not, the
                // comparer returns -1, so the empty group lands first.
                if (x.Value.Count > 0 && y.Value.Count > 0)
                {
                    return x.Value[0].Value.ToTimeStamp.CompareTo(y.Value[0].Value.ToTimeStamp);
                }

                if (x.Value.Count > 0)
                {
                    return 1;
                }

                if (y.Value.Count > 0)
                {
                    return -1;
                }

                return 0;
            });

            return sorted;
        }
    }
}
