using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorviNex.Utils
{
    public static class EnumerableExtensions
    {
        public static string Join<T>(this IEnumerable<T> values, string separator = ", ")
        {
            return string.Join(separator, values);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        public static List<List<T>> ChunkBy<T>(this List<T> values, int size)
        {
            return values.Chunk(size).Select(chunk => chunk.ToList()).ToList();
        }

        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> values)
        {
            set.UnionWith(values);
        }

        public static ConcurrentDictionary<TKey, TValue> ToConcurrentDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> values)
        {
            return new ConcurrentDictionary<TKey, TValue>(values);
        }
    }
}
