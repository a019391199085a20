/*
 * Filters a dictionary into a new Dictionary that holds only the pairs the predicate accepts, and
 * leaves the source unchanged.
 */
using System;
using System.Collections.Generic;

namespace LandeRo.Extensions
{
    public static class DictionaryExtensions
    {
        public static IDictionary<TKey, TValue> Where<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));
            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));

            // Capacity is the source count, which is the most the result can hold. Source keys are
            // unique, so the indexer never overwrites an entry.
            var results = new Dictionary<TKey, TValue>(dictionary.Count);
            foreach (var keyValuePair in dictionary)
            {
                if (predicate(keyValuePair))
                    results[keyValuePair.Key] = keyValuePair.Value;
            }
            return results;
        }
    }
}
