/*
 * Wraps BlockingCollection calls so that the exceptions raised once adding is complete, or after
 * disposal, turn into a false result instead of propagating.
 */
using System;
using System.Collections.Concurrent;

namespace LandeRo.Utils {
    public static class BlockingCollectionExtensions {

        public static bool AddSafe<T>(this BlockingCollection<T> collection, in T item) {
            try {
                collection.Add(item);
                return true;
            } catch (InvalidOperationException) { }
            return false;
        }

        /// <summary>
        /// Take blocks until an item arrives, and throws InvalidOperationException once the
        /// collection is marked complete and empty, so a consumer loop ends on false.
        /// </summary>
        public static bool TakeSafe<T>(this BlockingCollection<T> collection, out T item) {
            try {
                item = collection.Take();
                return true;
            } catch (InvalidOperationException) { }
            item = default;
            return false;
        }

        public static bool CompleteAddingSafe<T>(this BlockingCollection<T> collection) {
            try {
                collection.CompleteAdding();
                return true;
            } catch (ObjectDisposedException) { }
            return false;
        }

        public static bool IsAddingCompletedSafe<T>(this BlockingCollection<T> collection) {
            try {
                return collection.IsAddingCompleted;
            } catch (ObjectDisposedException) { }
            // A disposed collection reports true, so callers treat it as closed to further adds.
            return true;
        }
    }
}
