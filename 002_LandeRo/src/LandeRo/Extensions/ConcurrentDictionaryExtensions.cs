using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LandeRo.Extensions
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Adds new items to hashset by given or new key. Returns a new hashset that contains only new items.
        /// </summary>
        public static HashSet<TItem> AddHashSetItems<TKey, TItem>(this ConcurrentDictionary<TKey, HashSet<TItem>> keyItems, TKey key, HashSet<TItem> itemsToAdd)
        {
            var result = new HashSet<TItem>();
            // GetOrAdd creates an empty set for an unseen key, so the key is present afterwards
            // even when none of the items turn out to be new.
            var existing = keyItems.GetOrAdd(key, _ => new HashSet<TItem>());

            //prepare new items
            result.UnionWith(itemsToAdd);
            // Removing what is already stored leaves only the new items; e.g. existing {a,b} with
            // itemsToAdd {b,c} stores and returns {c}.
            result.ExceptWith(existing);
            
            existing.UnionWith(result);
            return result;
        }
        
        /// <summary>
        /// Removes items from hashset by given key. Returns a new hashset that contains only removed items.
        /// </summary>
        public static HashSet<TItem> RemoveHashSetItems<TKey, TItem>(this ConcurrentDictionary<TKey, HashSet<TItem>> keyItems, TKey key, HashSet<TItem> itemsToRemove)
        {
            var result = new HashSet<TItem>();
            // A missing key returns an empty set and changes nothing.
            if (keyItems.TryGetValue(key, out var existing))
            {
                //prepare removing items
                result.UnionWith(itemsToRemove);
                result.IntersectWith(existing);
                
                existing.ExceptWith(result);
                // A key whose set becomes empty is dropped, so an absent key and an empty set mean
                // the same thing here.
                if (existing.Count == 0)
                    keyItems.TryRemove(key, out _);
            }
            
            return result;
        }
    }
}
