/*
 * Disposes an object and swallows any exception it raises, returning false instead of propagating
 * it.
 */
using System;

namespace LandeRo.Utils {
    public static class DisposableExtensions {
        public static bool DisposeSafe(this IDisposable disposable) {
            try {
                disposable.Dispose();
                return true;
            } catch { }
            return false;
        }
    }
}
