using System.Collections.Generic;

namespace LandeRo.Utils
{
    public static class CollectionComparer
    {
        // Element by element, then the shorter list first.
        public static int CompareLists<T>(IList<T> x, IList<T> y)
        {
            var comparer = Comparer<T>.Default;
            var count = x.Count < y.Count ? x.Count : y.Count;

            for (var i = 0; i < count; i++)
            {
                var result = comparer.Compare(x[i], y[i]);
                if (result != 0) return result;
            }

            return x.Count.CompareTo(y.Count);
        }

        // The smaller dictionary first; then key by key in key order, comparing the lists with CompareLists.
        public static int CompareDictionaries<TKey, TValue>(IDictionary<TKey, List<TValue>> x, IDictionary<TKey, List<TValue>> y)
        {
            var result = x.Count.CompareTo(y.Count);
            if (result != 0) return result;

            var keys = new List<TKey>(x.Keys);
            keys.Sort();

            foreach (var key in keys)
            {
                if (!y.TryGetValue(key, out var yValue)) return 1;

                result = CompareLists(x[key], yValue);
                if (result != 0) return result;
            }

            return 0;
        }
    }
}
