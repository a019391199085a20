using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LandeRo.Utils
{
    public static class ListPool<T>
    {
        private static readonly ConcurrentBag<List<T>> _pool = new();

        public static List<T> Claim()
        {
            return _pool.TryTake(out var list) ? list : new List<T>();
        }

        public static void Release(List<T> list)
        {
            list.Clear();
            _pool.Add(list);
        }
    }
}
